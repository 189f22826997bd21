/*
 * Carries a repository login result, with LoggedIn inherited from IHasLoggedInDC;
 * IUserSettingsManager.SaveSettingForRepository takes it and shares many of its property names.
 * Several members, such as EnableGeoField, VersionTracking, RepoPort and PasswordExpireDays, are
 * nullable, so readers have null to handle beside the values. Volumes and features each appear
 * twice: as the strings Volumes and Features, and as VolumeList and FeatureArray. The contract
 * does not tie each pair together.
 */
namespace Obnevio.Mobile.Core.Network
{
    using Obnevio.Mobile.Core.Network.Annotation;
    using MvvmCross;
    using System.Collections.Generic;

    public interface IRepositoryDC : IHasLoggedInDC
    {
        string RepoGUID { get; set; }

        int EdocLibraryId { get; set; }

        string ServerVersion { get; set; }

        string Username { get; set; }

        string UserSID { get; set; }

        string[] FeatureArray { get; set; }

        Dictionary<int, string> VolumeList { get; set; }

        string DefaultTemplateName { get; set; }

        int DefaultTemplateID { get; set; }

        int DefaultVolumeID { get; set; }

        int e { get; set; }

        int GeoFieldId { get; set; }

        bool? EnableGeoField { get; set; }

        string Volumes { get; set; }

        int VolumeId { get; set; }

        bool PasswordExpired { get; set; }

        string Features { get; set; }

        bool ServerHasDigitalSignature { get; set; }

        bool ListSortingDifferentForEachFolder { get; set; }

        bool DisableRememberMe { get; set; }

        bool IsReadOnly { get; set; }

        bool CanEditTag { get; set; }

        string RepoDisplayName { get; set; }

        bool? VersionTracking { get; set; }

        bool? PasswordWarning { get; set; }

        int? PasswordExpireDays { get; set; }

        bool? SaveStickyNoteHistory { get; set; }

        string PrivilegesFlag { get; set; }

        bool? HideSearchStreaming { get; set; }

        string WOPIHost { get; set; }

        string RepoServer { get; set; }

        int? RepoPort { get; set; }

        bool? RepoUseTls { get; set; }

        WebAnnotationReason[] AnnotationReasons { get; set; }

    }
}
