/*
 * Describes one file-cache request: the entry, cache type, extra parameter and page it targets,
 * plus the web service, file extension, encryption flag and IV used to fetch and store it.
 * Equality and hashing use only EntryId, Type, Parameter and PageId, so requests differing only in
 * the other properties count as the same key.
 */
using System;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Util;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    public class FileCacheRequest
    {
        private IWebService _request;
        private readonly ISecurityUtil _securityUtil = Mvx.IoCProvider.Resolve<ISecurityUtil>();

        public int EntryId { get; private set; }
        public FileCacheType Type { get; private set; }
        public string Parameter { get; private set; }
        public int PageId { get; set; }

        public IWebService HttpRequest
        {
            get
            {
                return _request;
            }
            set
            {
                _request = value;
            }
        }

        public string Extension { get; set; }

        public bool NeedEncryption { get; set; }

        public string Iv { get; set; }

        public FileCacheRequest(int entryId, FileCacheType type, string param)
        {
            EntryId = entryId;
            Type = type;
            Parameter = param;
            // The IV comes from the entry id alone, so requests for the same entry get the value
            // GetEdocIv returns for that id.
            Iv = _securityUtil.GetEdocIv(EntryId);
        }

        /// <summary>
        /// Must compare the same four fields that GetHashCode mixes; two null Parameters are equal.
        /// </summary>
        protected bool Equals(FileCacheRequest other)
        {
            return EntryId == other.EntryId && Type == other.Type &&
                   string.Equals(Parameter, other.Parameter) && PageId == other.PageId;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked lets the multiply by 397 wrap on overflow instead of throwing.
                var hashCode = EntryId;
                hashCode = (hashCode * 397) ^ (int)Type;
                hashCode = (hashCode * 397) ^ (Parameter != null ? Parameter.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ PageId;
                return hashCode;
            }
        }

        public override string ToString()
        {
            return $"Entry {EntryId}, Page {PageId}, Type {Type}, Extra {Parameter}";
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type check means a subclass instance never equals a base instance.
            return obj.GetType() == GetType() && Equals((FileCacheRequest)obj);
        }

        /// <summary>
        /// For "repoId=5&amp;x=1" the '&amp;' is at 8 and the id starts at 7, giving "5";
        /// "repoId=5" also gives "5"; without the prefix the result is null.
        /// </summary>
        public string GetRepositoryIdFromParameter()
        {
            if (Parameter != null && Parameter.StartsWith("repoId="))
            {
                var splitterPos = Parameter.IndexOf('&');
                var repoIdStartPos = "repoId=".Length;

                if (splitterPos > 0)
                {
                    return Parameter.Substring(repoIdStartPos, splitterPos - repoIdStartPos);
                }
                else
                {
                    return Parameter.Substring(repoIdStartPos);
                }

            }

            return null;
        }
    }
}
