// Part of the repository server stand-in: secure share (reached after a cloud sign-in). The
// feature flag that turns file sharing on (off with --file-sharing off), the audit reasons of an
// export (the "exportReasons" of the --definitions file), shares of documents with recipients by
// e-mail (one share per recipient, with an expiry), their listing and their revocation.
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Network.FeatureFlag;
using Obnevio.Mobile.Core.Network.SecureShare;

namespace RepositoryServer
{
    /// <summary>Documents shared by a user with one recipient.</summary>
    public class Share
    {
        public string Id;
        public string Sender;
        public string SenderEmail;
        public string Recipient;
        public List<int> EntryIds;
        public DateTime Shared = DateTime.UtcNow;
        public DateTime Expires;
        public bool Revoked;
    }

    public partial class ServerState
    {
        public List<Share> Shares { get; } = new List<Share>();
    }

    public class SecureShareArea : IArea
    {
        /// <summary>The feature toggle the server has, by application and toggle name: file sharing, on as --file-sharing says.</summary>
        private static readonly string FileShareToggle = BaseFeatureFlagWS.AvailableFeatureFlags.FileShare + "/Enabled";

        public void Register(Server server)
        {
            server.Mobile("FeatureFlagHandler.ashx", call =>
            {
                var name = call.Arg<string>("ToggleName");
                return new BaseFeatureFlagResponse { ToggleName = name, ToggleValue = call.Server.Options.FileSharing && string.Equals(call.Arg<string>("ApplicationName") + "/" + name, FileShareToggle, StringComparison.OrdinalIgnoreCase) ? "true" : "false" };
            });
            server.Mobile("AuditReasons.ashx/GetAuditReasons", call => new GetSecureShareReasonsResponse
            {
                reasons = call.State.ExportReasons.ToDictionary(r => r.ReasonText, r => (object)r.ReasonID),
            });
            server.Mobile("SecureShare.ashx/ShareFiles", call =>
            {
                var request = call.ArgsAs<ShareFileRequest>();
                var repository = call.Session.Repository;
                var documents = (request.docIds ?? new int[0]).Select(repository.Get).ToList();
                if (documents.Count == 0 || documents.Any(d => !d.IsDocument))
                    throw new ServerException("Only documents can be shared. [9080]", 9080);
                var recipients = (request.recipientEmails ?? new string[0]).Select(r => r?.Trim()).Where(r => !string.IsNullOrEmpty(r)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                if (recipients.Count == 0 || recipients.Any(r => !r.Contains('@')))
                    throw new ServerException("Each recipient needs an e-mail address. [9081]", 9081);
                if (request.expirationInDays <= 0)
                    throw new ServerException("A share needs an expiry of at least one day. [9082]", 9082);
                if (request.auditReasonId > 0)
                {
                    if (!call.State.ExportReasons.Any(r => r.ReasonID == request.auditReasonId))
                        throw new ServerException("Unknown export reason " + request.auditReasonId + ". [9076]", 9076);
                    foreach (var document in documents)
                        call.State.AuditLog.Add(new AuditRecord { User = call.Session.User.Name, EntryId = document.Id, Event = "SecureShare", ReasonId = request.auditReasonId, Comment = request.auditComments ?? "" });
                }
                foreach (var recipient in recipients)
                {
                    call.State.Shares.Add(new Share
                    {
                        Id = Guid.NewGuid().ToString("N"),
                        Sender = call.Session.User.Name,
                        SenderEmail = request.senderEmail,
                        Recipient = recipient,
                        EntryIds = documents.Select(d => d.Id).ToList(),
                        Expires = DateTime.UtcNow.AddDays(request.expirationInDays),
                    });
                }
                return true;
            });
            server.Mobile("SecureShare.ashx/GetShareListing", call =>
            {
                var repository = call.Session.Repository;
                var now = DateTime.UtcNow;
                return call.State.Shares.Where(s => s.Sender == call.Session.User.Name).OrderByDescending(s => s.Shared).Select(s => new SharedListingInfo
                {
                    ShareId = s.Id,
                    Recipient = s.Recipient,
                    Sender = s.SenderEmail ?? s.Sender,
                    FileInfos = s.EntryIds.Select(id => new FileInfo { EntryId = id, Name = repository.Entries.TryGetValue(id, out var e) ? e.Name : "" }).ToList(),
                    SharedTime = s.Shared,
                    SharedTimeString = s.Shared.ToString("yyyy-MM-dd HH:mm"),
                    ExpirationTime = s.Expires,
                    ExpirationTimeString = s.Expires.ToString("yyyy-MM-dd HH:mm"),
                    FilesDownloadedString = "",
                    IsExpired = s.Revoked || s.Expires <= now,
                    Status = s.Revoked ? "Revoked" : s.Expires <= now ? "Expired" : "Active",
                }).ToList();
            });
            server.Mobile("SecureShare.ashx/RevokeShares", call =>
            {
                var recipients = call.ArgsAs<RevokeSharesRequest>().Recipients ?? new ShareRecipient[0];
                var shares = recipients.Select(r => call.State.Shares.FirstOrDefault(s => s.Id == r.ShareId && s.Sender == call.Session.User.Name && (r.RecipientEmail == null || string.Equals(s.Recipient, r.RecipientEmail, StringComparison.OrdinalIgnoreCase)))).ToList();
                if (shares.Any(s => s == null))
                    return false;
                foreach (var share in shares)
                {
                    share.Revoked = true;
                    share.Expires = DateTime.UtcNow;
                }
                return true;
            });
        }
    }
}
