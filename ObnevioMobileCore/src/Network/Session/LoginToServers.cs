/*
 * Logs in to several repositories and form servers in one call and merges the per-server outcomes.
 * The response returns one RepositoryDC per repository and one FormServerDC per form server.
 * ResponseParsed passes each logged-in entry to ParseRepositoryDC or ParseFormServerDC and gathers
 * the first error of each failed entry into CombinedErrorString. The call fails only when no entry
 * logged in; that merged text then becomes the service error, and the base post-parse step is
 * skipped.
 */
using Obnevio.Mobile.Core.Model;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Network.Rest;
using Obnevio.Mobile.Core.Network.Annotation;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Linq;
using WebServiceHelpers = MvvmCross.Mvx;

namespace Obnevio.Mobile.Core.Network.Session
{
    /// <summary>
    /// Carries both server lists and a single set of credentials, which is shared by every listed
    /// server.
    /// </summary>
    public class LoginToServersRequest : LoginCommonRequest
    {
        /// <summary>
        /// "FormServerURL"
        /// </summary>
        public List<String> formServers
        {
            get;
            set;
        }

        public List<String> repositories
        {
            get;
            set;
        }

        public String username
        {
            get;
            set;
        }

        public String password
        {
            get;
            set;
        }

        public bool isAutoLogin
        {
            get;
            set;
        }
    }


    public class LoginToServersResponse : LoginCommonResponse
    {

        #region repoDC
        /// <summary>
        /// One repository's login result; LoggedIn decides whether ResponseParsed parses it or
        /// reports its first error.
        /// </summary>
        public class RepositoryDC : IRepositoryDC, IHasLoggedInDC
        {
            public bool CanEditTag
            {
                get;
                set;
            }
            public bool LoggedIn
            {
                get;
                set;
            }
            public string RepoGUID
            {
                get;
                set;
            }
            public int EdocLibraryId
            {
                get;
                set;
            }
            public string ServerVersion
            {
                get;
                set;
            }
            public string Username
            {
                get;
                set;
            }
            public string UserSID
            {
                get;
                set;
            }
            public String[] FeatureArray
            {
                get;
                set;
            }
            public Dictionary<int, string> VolumeList
            {
                get;
                set;
            }
            public string DefaultTemplateName
            {
                get;
                set;
            }
            public int DefaultTemplateID
            {
                get;
                set;
            }
            public int DefaultVolumeID
            {
                get;
                set;
            }
            public int e
            {
                get;
                set;
            }
            public int GeoFieldId
            {
                get;
                set;
            }
            public bool? EnableGeoField
            {
                get;
                set;
            }
            public string Volumes
            {
                get;
                set;
            }
            public int VolumeId
            {
                get;
                set;
            }
            public bool PasswordExpired
            {
                get;
                set;
            }
            public string Features
            {
                get;
                set;
            }
            public bool ServerHasDigitalSignature
            {
                get;
                set;
            }
            public bool ListSortingDifferentForEachFolder
            {
                get;
                set;
            }
            public bool DisableRememberMe
            {
                get;
                set;
            }
            public bool IsReadOnly
            {
                get;
                set;
            }
            public string Repository
            {
                get;
                set;
            }
            public string RepoDisplayName
            {
                get; set;
            }
            public bool? PasswordWarning
            {
                get; set;
            }
            public int? PasswordExpireDays
            {
                get;
                set;
            }
            public bool? VersionTracking
            {
                get;
                set;
            }
            public bool? SaveStickyNoteHistory
            {
                get;
                set;
            }

            public List<Error> Errors
            {
                get;
                set;
            }

            public string PrivilegesFlag { get; set; }
            public bool? HideSearchStreaming { get; set; }
            public string WOPIHost { get; set; }
            public string RepoServer { get; set; }
            public int? RepoPort { get; set; }
            public bool? RepoUseTls { get; set; }
            public WebAnnotationReason[] AnnotationReasons { get; set; }
        }
        #endregion



        #region FormServerDC
        /// <summary>
        /// One form server's login result. FormServer names the server and is used both as the
        /// ParseFormServerDC argument and in the error text.
        /// </summary>
        public class FormServerDC : IFormServerDC, IHasLoggedInDC
        {
            public bool LoggedIn { get; set; }
            public string AuthCookie { get; set; }
            public string GroupAuthCookie { get; set; }
            public string Version { get; set; }
            public string SessionCookie { get; set; }
            public string DisplayName { get; set; }
            public string Email { get; set; }
            public string FullName { get; set; }
            public string FormServer { get; set; }
            public string Sid { get; set; }
            public List<Error> Errors { get; set; }
            public List<FormServerCookieEntry> Cookies { get; set; }

        }

        #endregion

        public List<FormServerDC> FormServers
        {
            get;
            set;
        }

        public List<RepositoryDC> Repositories
        {
            get;
            set;
        }


        /// <summary>
        /// Human readable format of errors received from the backend
        /// </summary>
        public string CombinedErrorString
        {
            get;
            set;
        }
    }

    [BaseWebService.RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/LoginToServers")]
    public class LoginToServersWS : LoginCommon<LoginToServersRequest, LoginToServersResponse>
    {
        /// <summary>
        /// Because the method is async void, its caller can continue before the awaited form server
        /// parsing and the base step have finished.
        /// </summary>
        protected async override void ResponseParsed()
        {
            // Starting from an empty string keeps CombinedErrorString at "" rather than null when
            // no entry failed.
            this.ResponseData.CombinedErrorString = "";
            if (this.ResponseData.Repositories != null)
            {
                foreach (var repositoryDC in this.ResponseData.Repositories)
                {
                    // Only logged-in repositories are parsed. A failed one adds at most its first
                    // error, and one whose Errors list is null or empty adds nothing.
                    if (repositoryDC.LoggedIn)
                    {
                        ParseRepositoryDC(repositoryDC.Repository, repositoryDC);
                    }
                    else
                    {
                        if (repositoryDC.Errors != null && repositoryDC.Errors.Count > 0)
                        {
                            // Each failure adds one formatted line plus "\n\n" as a separator; the
                            // last pair is trimmed further down.
                            this.ResponseData.CombinedErrorString += String.Format(Resources.Strings.MSG_ERROR_LOG_IN_TO_REPOSITORY_FORMATTER, repositoryDC.Repository, repositoryDC.Errors[0].Message) + "\n\n";
                        }
                    }
                }
            }

            if (this.ResponseData.FormServers != null)
            {
                foreach (LoginToServersResponse.FormServerDC dc in this.ResponseData.FormServers)
                {
                    if (dc.LoggedIn)
                    {
                        // Form servers are awaited one at a time in list order, so each parse
                        // starts only after the previous one has completed.
                        await ParseFormServerDC(dc.FormServer, dc);
                    }
                    else
                    {
                        if(dc.Errors != null && dc.Errors.Count > 0)
                        {
                            this.ResponseData.CombinedErrorString += String.Format(Resources.Strings.MSG_ERROR_LOG_IN_TO_FORM_SERVER_FORMATTER, dc.FormServer, dc.Errors[0].Message) + "\n\n";
                        }
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(this.ResponseData.CombinedErrorString))
            {
                // With failed repository R and failed form server F, the text is line(R) + "\n\n"
                // + line(F) + "\n\n". TrimEnd removes only the final newlines and leaves the blank
                // line between the two entries.
                this.ResponseData.CombinedErrorString = this.ResponseData.CombinedErrorString.TrimEnd(new char[] { '\n' });
            }

            // A single logged-in entry in either list is enough. For example, one repository in
            // and two form servers failed still counts as success, and those failures then appear
            // only in CombinedErrorString, with HasError left unset.
            bool isLogInSuccessful = (this.ResponseData.Repositories != null && this.ResponseData.Repositories.Any(dc => dc.LoggedIn))
                || (this.ResponseData.FormServers != null && this.ResponseData.FormServers.Any(dc => dc.LoggedIn));
            
            if (!isLogInSuccessful)
            {
                // When nothing logged in, the merged text becomes the error message. If no failed
                // entry supplied errors, or both lists were null, that message is empty.
                HasError = true;
                Error = new Error()
                {
                    Source = ErrorSource.AddOn,
                    Message = this.ResponseData.CombinedErrorString
                };
            }
            else {
                // The base post-parse step runs only on success, after every entry has been
                // handled.
                base.ResponseParsed();
            }
        }

    }

}
