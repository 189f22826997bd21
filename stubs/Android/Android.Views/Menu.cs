// Stands in for Mono.Android's Android.Views menus: IMenu, IMenuItem, ISubMenu, IContextMenu,
// ShowAsAction, and a plain in-memory menu the host hands to the code.
using System;
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views
{
    [Flags]
    public enum ShowAsAction
    {
        Never = 0,
        IfRoom = 1,
        Always = 2,
        WithText = 4,
        CollapseActionView = 8,
    }

    [Register ("android/view/Menu", "", "Android.Views.IMenuInvoker")]
    public interface IMenu : IJavaObject
    {
        int Size ();
        IMenuItem GetItem (int index);
        IMenuItem FindItem (int id);
        IMenuItem Add (string title);
        IMenuItem Add (int groupId, int itemId, int order, string title);
        IMenuItem Add (int groupId, int itemId, int order, Java.Lang.ICharSequence title);
        IMenuItem Add (int groupId, int itemId, int order, int titleRes);
        void RemoveItem (int id);
        void Clear ();
        bool HasVisibleItems { get; }
        void SetGroupVisible (int group, bool visible);
    }

    [Register ("android/view/ContextMenu", "", "Android.Views.IContextMenuInvoker")]
    public interface IContextMenu : IMenu
    {
    }

    [Register ("android/view/ContextMenu$ContextMenuInfo", "", "Android.Views.IContextMenuContextMenuInfoInvoker")]
    public interface IContextMenuContextMenuInfo : IJavaObject
    {
    }

    [Register ("android/view/MenuItem", "", "Android.Views.IMenuItemInvoker")]
    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        IMenuItem SetTitle (string title);
        IMenuItem SetTitle (Java.Lang.ICharSequence title);
        IMenuItem SetTitle (int title);
        IMenuItem SetVisible (bool visible);
        IMenuItem SetEnabled (bool enabled);
        IMenuItem SetIcon (int iconRes);
        IMenuItem SetIcon (Drawable icon);
        IMenuItem SetChecked (bool @checked);
        IMenuItem SetCheckable (bool checkable);
        void SetShowAsAction ([GeneratedEnum] ShowAsAction actionEnum);
        IMenuItem SetActionView (View view);
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        Drawable Icon { get; }
        View ActionView { get; }
    }

    /// <summary>A plain menu kept in memory; Changed runs when an item is added, removed or changed.</summary>
    internal sealed class PlainMenu : Java.Lang.Object, IContextMenu
    {
        readonly List<PlainMenuItem> items = new List<PlainMenuItem> ();

        public Action Changed { get; set; }

        public int Size () => items.Count;
        public IMenuItem GetItem (int index) => items [index];
        public IMenuItem FindItem (int id) => items.Find (i => i.ItemId == id);
        public IMenuItem Add (string title) => Add (0, 0, 0, title);

        public IMenuItem Add (int groupId, int itemId, int order, string title)
        {
            var item = new PlainMenuItem (groupId, itemId, order, title) { Changed = () => Changed?.Invoke () };
            // Items stay in the order they were added, whatever their order value; Android sorts
            // menu items by order, so GetItem can return a different item here.
            items.Add (item);
            Changed?.Invoke ();
            return item;
        }

        public IMenuItem Add (int groupId, int itemId, int order, Java.Lang.ICharSequence title) => Add (groupId, itemId, order, title?.ToString ());
        public IMenuItem Add (int groupId, int itemId, int order, int titleRes) => Add (groupId, itemId, order, Android.App.Application.Context.GetString (titleRes));
        public void RemoveItem (int id) { items.RemoveAll (i => i.ItemId == id); Changed?.Invoke (); }
        public void Clear () { items.Clear (); Changed?.Invoke (); }
        public bool HasVisibleItems => items.Exists (i => i.IsVisible);

        public void SetGroupVisible (int group, bool visible)
        {
            foreach (var item in items)
                if (item.GroupId == group)
                    item.SetVisible (visible);
        }
    }

    internal sealed class PlainMenuItem : Java.Lang.Object, IMenuItem
    {
        public PlainMenuItem (int groupId, int itemId, int order, string title)
        {
            GroupId = groupId;
            ItemId = itemId;
            Order = order;
            SetTitle (title);
        }

        public Action Changed { get; set; }
        public int ItemId { get; }
        public int GroupId { get; }
        public int Order { get; }
        public Java.Lang.ICharSequence TitleFormatted { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public bool IsCheckable { get; private set; }
        public Drawable Icon { get; private set; }
        public View ActionView { get; private set; }

        public IMenuItem SetTitle (string title) { TitleFormatted = title == null ? null : new Java.Lang.String (title); Changed?.Invoke (); return this; }
        public IMenuItem SetTitle (Java.Lang.ICharSequence title) { TitleFormatted = title; Changed?.Invoke (); return this; }
        public IMenuItem SetTitle (int title) => SetTitle (Android.App.Application.Context.GetString (title));
        public IMenuItem SetVisible (bool visible) { IsVisible = visible; Changed?.Invoke (); return this; }
        public IMenuItem SetEnabled (bool enabled) { IsEnabled = enabled; Changed?.Invoke (); return this; }
        /// <summary>
        /// Icon, checked and checkable changes don't raise Changed, unlike title, visibility and
        /// enabled; Android refreshes the menu for icon and check changes too.
        /// </summary>
        public IMenuItem SetIcon (int iconRes) { Icon = iconRes == 0 ? null : Android.App.Application.Context.Resources.GetDrawable (iconRes); return this; }
        public IMenuItem SetIcon (Drawable icon) { Icon = icon; return this; }
        public IMenuItem SetChecked (bool @checked) { IsChecked = @checked; return this; }
        public IMenuItem SetCheckable (bool checkable) { IsCheckable = checkable; return this; }
        /// <summary>
        /// The flags are discarded, so nothing records whether the item belongs in the action bar,
        /// which Android uses to place it.
        /// </summary>
        public void SetShowAsAction (ShowAsAction actionEnum) { }
        public IMenuItem SetActionView (View view) { ActionView = view; return this; }
    }
}
