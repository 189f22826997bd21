using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Demo
{
    /// <summary>
    /// One terms-and-conditions text shown during demo sign-up.
    /// </summary>
    public class TermsEntry
    {
        /// <summary>
        /// Title of the Terms and Conditions text
        /// </summary>
        public string Title
        {
            get;
            set;
        }
        /// <summary>
        /// Text of the Terms and conditions
        /// </summary>
        public string Body
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Returns a list, so several titled texts can come back.
    /// </summary>
    [DemoApiService]
    [IgnoreSessionTimeout]
    [RelativePath("WebAccessMobile/Demo/api/Demo/GetTerms")]
    public class GetTermsWS : BaseDemoWS<List<TermsEntry>>
    {
    }
}
