/*
 * Fetches repository and forms server information and spreads it into app state.
 * GetRepositoryListWS sends an EmptyRequest; after parsing, it stores the whole reply as JSON in
 * the local repository settings, copies the poll period and keep-awake flag, hands the reply to
 * the server context to set the repository and organization lists, and then awaits a check on the
 * LFDS login link. GetRepoAndFormsListWS sends a sessionKey and only refreshes the two lists.
 */
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using static Obnevio.Mobile.Core.Network.BaseWebService;
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network
{
    /// <summary>
    /// UseSSO is nullable, so a value missing from the reply stays distinct from false.
    /// </summary>
    public class FormServerDC
    {
        public bool IsDefault { get; set; }
        public string Name { get; set; }
        public string ServerUrl { get; set; }
        public bool? UseSSO { get; set; }
        public bool DisableRememberMe { get; set; }
    }

    /// <summary>
    /// Repository information
    /// </summary>
    public class RepositoryDC
    {
        public bool IsDefault { get; set; }
        public string Name { get; set; }
        public bool DisableRememberMe { get; set; }
        public bool? UseSSO { get; set; }
        public bool? Domain { get; set; }
    }
    public class GetRepositoryListResponse
    {
        public List<string> RepositoryList { get; set; }
        public string DefaultRepository { get; set; }
        public string WSVersion { get; set; }
        public bool DisableAutoLogin { get; set; }
        public List<bool> DisableRememberMe { get; set; }
        public List<string> FormServers { get; set; }
        public bool HasLFDSConfigured { get; set; }
        public List<FormServerDC> FormServerObjects { get; set; }
        public List<RepositoryDC> RepositoryObjects { get; set; }
        public string SegmentAccessKey { get; set; }

        /// <summary>
        /// Whether to prevent idle timeout during long operations like import and export
        /// </summary>
        public bool KeepAwakeForLongOp { get; set; }
        public List<string> OrganizationList { get; set; } = new List<string>();
        public string Default { get; set; } = "";
        public string LFDSServer { get; set; } = "";
        public string LFDSServerLoginLink { get; set; } = "";
        public string TrusteeId { get; set; } = "";
        /// <summary>
        /// Initializers apply when the parsed JSON omits a field: OrganizationList starts empty,
        /// the strings start empty and PollPeriod starts at 60, which GetRepositoryListWS then
        /// copies into the user settings.
        /// </summary>
        public int PollPeriod { get; set; } = 60;
    }
    /// <summary>
    /// Request body for GetRepoAndFormsListWS; sessionKey defaults to an empty string rather than
    /// null.
    /// </summary>
    public class GetRepoAndFormsListRequest
    {
        public string sessionKey { get; set; } = "";
    }

    [IgnoreSessionTimeout]
    [RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/GetRepositoryList")]
    public class GetRepositoryListWS : JsonWebService<EmptyRequest, GetRepositoryListResponse>
    {
        protected override bool ShouldTryHttpRedirect { get => true; }
        protected override async void ParseResponseJsonData(string jsonString)
        {
            // The base parse fills ResponseData, and every step below reads it, so it must run
            // first.
            base.ParseResponseJsonData(jsonString);

            // Update user settings
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().LocalRepo.RepositoryListInformation = Newtonsoft.Json.JsonConvert.SerializeObject(ResponseData);

            // Update poll period
            Mvx.IoCProvider.Resolve<IUserSettingsManager>().PollPeriod = ResponseData.PollPeriod;

            Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.iOSSleepPreventionEnabled = ResponseData.KeepAwakeForLongOp;
            Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SetRepositoryList(ResponseData);
            Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SetOrganizationList(ResponseData);
            // Awaited last, after the settings and lists have been set from this reply; it
            // receives only the LFDS login link.
            await Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.IsLFDSVersion11(ResponseData.LFDSServerLoginLink);
        }
    }

    [IgnoreSessionTimeout]
    [RelativePath("WebAccessMobile/WebAccessMobileService/Connection.ashx/GetRepoAndFormsList")]
    public class GetRepoAndFormsListWS : JsonWebService<GetRepoAndFormsListRequest, GetRepositoryListResponse>
    {
        protected override bool ShouldTryHttpRedirect { get => true; }
        protected override void ParseResponseJsonData(string jsonString)
        {
            // Unlike GetRepositoryListWS, this parse updates only the server context lists and
            // leaves the user settings, poll period and keep-awake flag unchanged.
            base.ParseResponseJsonData(jsonString);

            Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SetRepositoryList(ResponseData);
            Mvx.IoCProvider.Resolve<IContextManager>().ServerContext.SetOrganizationList(ResponseData);
        }
    }
}
