/*
 * Identifies a menu entry by its group and child index, with value equality so separately created
 * positions compare equal when matching highlights.
 */
using System;
namespace Obnevio.Mobile.Core.ViewModel
{
    public class MenuItemPosition
    {
        public int GroupId { get; set; }

        public int ChildId { get; set; }

        public MenuItemPosition(int groupId, int childId)
        {
            GroupId = groupId;
            ChildId = childId;
        }

        public override bool Equals(Object obj)
        {
            MenuItemPosition menuItemPosition = obj as MenuItemPosition;
            if (menuItemPosition == null)
            {
                return false;
            }
            return menuItemPosition.GroupId == GroupId && menuItemPosition.ChildId == ChildId;
        }

        public override int GetHashCode()
        {
            // Equal positions give equal hashes; e.g. group 2, child 3 gives 2*397+3 = 797.
            return GroupId * 397 + ChildId;
        }
    }
}
