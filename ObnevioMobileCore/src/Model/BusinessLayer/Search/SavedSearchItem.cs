/*
 * Holds the details of one saved search as plain settable properties. Only Title is computed: it
 * appends the group name in parentheses when one is set.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Search
{
    /// <summary>
    /// Represents an object to store saved search information.
    /// </summary>
    public class SavedSearchItem
    {
        public bool Legacy { get; set; }
        public string Name { get; set; }
        public string ProfileName { get; set; }
        public ObjectOwnerType ProfileType { get; set; }
        public string ProfileGroupSid { get; set; }
        public string Data { get; set; }

        public ObjectOwnerType Type { get; set; }
        public string GroupName { get; set; }
        public string[] GroupSids { get; set; }
        /// <summary>
        /// New items count as applicable unless the caller sets otherwise.
        /// </summary>
        public bool Applicable { get; set; } = true;
        public bool IsGlobalType { get; set; }
        public bool IsLiteType { get; set; }
        public string SearchGuid { get; set; }

        public string Title
        {
            get
            {
                // For example, Name "Invoices" with GroupName "Sales" gives "Invoices (Sales)"; a
                // blank group name gives Name alone.
                return !string.IsNullOrWhiteSpace(this.GroupName) ? Name + " (" + this.GroupName + ")" : Name;
            }
        }
    }
}
