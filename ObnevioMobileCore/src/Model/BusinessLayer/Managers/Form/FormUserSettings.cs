namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Form
{
    /// <summary>
    /// Simple class used to store a small subset of the response from forms/server/sessions/currentUser to make it easy to get on app exit and start
    /// Not great serialization, but works for this purpose
    /// </summary>
    public class FormUserSettings
    {
        /// <summary>
        /// No serialization names are set, so stored field names follow these property names.
        /// Renaming one changes what is read back.
        /// </summary>
        public string alias { get; set; }
        public string email { get; set; }
        public string name { get; set; }
        public string sid { get; set; }
    }
}
