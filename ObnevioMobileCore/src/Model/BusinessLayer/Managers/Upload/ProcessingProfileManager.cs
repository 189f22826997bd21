/*
 * Supplies image-processing profiles from three sources. There are six built-in defaults with Ids
 * 0 to 5, user profiles persisted through a repository and cached in memory by Id, and one
 * anonymous previous profile kept under Id -1. The constructor loads the cache once and pulls the
 * -1 entry out into PreviousProcessingProfile. SaveProfile and DeleteProfile then update cache and
 * repository together, and GetProfile resolves an Id against the sources in turn. The name helpers
 * treat built-in and special names as taken and suggest numbered variants.
 */
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using Obnevio.Mobile.Core.Resources;
using MvvmCross;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Upload
{
    public class ProcessingProfileManager : IProcessingProfileManager
    {
        private static readonly ProcessingProfileManager _instance = new ProcessingProfileManager();
        public static ProcessingProfileManager Instance => _instance;

        public string GetProcessingProfileDescription(int id)
        {
            // Only Ids 1 to 5 have descriptions. Zero, negative and user-profile Ids get an empty
            // string.
            if (id <= 0 || id > 5)
                return "";

            switch (id)
            {
                case 1:
                    return Strings.UI_PROFILE_TEXT_DOCUMENT_DES;
                case 2:
                    return Strings.UI_PROFILE_TEXT_WITH_CROP_DES;
                case 3:
                    return Strings.UI_PROFILE_IMAGE_AND_TEXT_DES;
                case 4:
                    return Strings.UI_PROFILE_IMAGE_WITH_CROP_DES;
                case 5:
                    return Strings.UI_PROFILE_IMAGE_OVER_CELL_NETWORK_DES;
                default:
                    return "";
            }
        }
        /// <summary>
        /// Each profile's Id equals its list index, which GetProfile relies on when it indexes by
        /// Id. None of them can be deleted.
        /// </summary>
        private static List<ProcessingProfile> DefaultProfiles = new List<ProcessingProfile>
        {
            new ProcessingProfile
            {
                Id = 0,
                Name = Strings.UI_PROFILE_NO_PROCESSING,
                AutoCrop = AutoCrop.None,
                ColorConversion = ColorConversion.None,
                GenerateText = GenerateText.None,
                Compression = Compression.None,
                CanDelete = false,
                BlurDetection = BlurDetection.None,
            },
            new ProcessingProfile
            {
                Id = 1,
                Name = Strings.UI_PROFILE_TEXT_DOCUMENT,
                AutoCrop = AutoCrop.None,
                ColorConversion = ColorConversion.BlackAndWhite,
                GenerateText = GenerateText.Accurate,
                Compression = Compression.None,
                CanDelete = false,
                BlurDetection = BlurDetection.None,
            },
            new ProcessingProfile
            {
                Id = 2,
                Name = Strings.UI_PROFILE_TEXT_WITH_CROP,
                AutoCrop = AutoCrop.FlatPage,
                ColorConversion = ColorConversion.BlackAndWhite,
                GenerateText = GenerateText.Accurate,
                Compression = Compression.None,
                CanDelete = false,
                BlurDetection = BlurDetection.None,
            },
            new ProcessingProfile
            {
                Id = 3,
                Name = Strings.UI_PROFILE_IMAGE_AND_TEXT,
                AutoCrop = AutoCrop.None,
                ColorConversion = ColorConversion.None,
                GenerateText = GenerateText.Accurate,
                Compression = Compression.None,
                CanDelete = false,
                BlurDetection = BlurDetection.None,
            },
            new ProcessingProfile
            {
                Id = 4,
                Name = Strings.UI_PROFILE_IMAGE_WITH_CROP,
                AutoCrop = AutoCrop.FlatPage,
                ColorConversion = ColorConversion.None,
                GenerateText = GenerateText.Accurate,
                Compression = Compression.None,
                CanDelete = false,
            },
            new ProcessingProfile
            {
                Id = 5,
                Name = Strings.UI_PROFILE_IMAGE_OVER_CELL,
                AutoCrop = AutoCrop.None,
                ColorConversion = ColorConversion.None,
                GenerateText = GenerateText.Accurate,
                Compression = Compression.High,
                CanDelete = false,
                BlurDetection = BlurDetection.None,
            }
        };

        /// <summary>
        /// User-saved profiles keyed by Id. Right after loading it holds no -1 entry.
        /// </summary>
        private readonly Dictionary<int, ProcessingProfile> _profileCache = new Dictionary<int, ProcessingProfile>();
        private readonly ProcessingProfileRepository _repository = new ProcessingProfileRepository();

        public ProcessingProfile PreviousProcessingProfile { get; private set; }

        public ProcessingProfileManager()
        {
            // The cache is filled at construction, so the shared Instance reads the repository
            // when the type is first initialized.
            LoadCacheFromDatabase();
        }

        private void LoadCacheFromDatabase()
        {
            _profileCache.Clear();
            foreach (var kvp in _repository.GetEntities().Select(x => new KeyValuePair<int, ProcessingProfile>(x.Id, x)))
            {
                // Add throws if the repository returns two entities with the same Id.
                _profileCache.Add(kvp.Key, kvp.Value);
            }
            // The stored anonymous profile is moved out of the cache and becomes reachable through
            // PreviousProcessingProfile instead.
            if (_profileCache.ContainsKey(-1))
            {
                PreviousProcessingProfile = _profileCache[-1];
                _profileCache.Remove(-1);
            }
            else
            {
                PreviousProcessingProfile = null;
            }
        }

        public void SaveProfile(ProcessingProfile profile, bool isAnonymous = false)
        {
            // Anonymous saves overwrite the single previous slot. The profile is renamed and given
            // Id -1, replacing any earlier one in both the property and the cache.
            if (isAnonymous)
            {
                profile.Id = -1;
                profile.Name = Strings.UI_PROFILE_PREVIOUS;
                PreviousProcessingProfile = profile;
                _profileCache[-1] = profile;
            }
            else
            {
                // Named saves become deletable. If the Id is already cached, the cached object is
                // kept, though the repository still saves the one passed in.
                profile.CanDelete = true;
                if (!_profileCache.ContainsKey(profile.Id))
                {
                    _profileCache.Add(profile.Id, profile);
                }
            }

            // Both branches persist the profile, so an anonymous one is found again by
            // LoadCacheFromDatabase after a restart.
            _repository.SaveEntity(profile);
        }

        public ProcessingProfile ForkProfile(ProcessingProfile profile)
        {
            // Copies only the processing options into a new unsaved profile with Id -1.
            // FinishNewDocumentAsync later saves such a profile as the anonymous one.
            return new ProcessingProfile()
            {
                Id = -1,
                Name = Strings.UI_PROFILE_UNSAVED,
                AutoCrop = profile.AutoCrop,
                ColorConversion = profile.ColorConversion,
                Compression = profile.Compression,
                BlurDetection = profile.BlurDetection,
                GenerateText = profile.GenerateText
            };
        }

        public ProcessingProfile GetProfile(int id)
        {
            // Lookup order is the previous profile for -1, then built-ins by index, then the
            // cache; unknown Ids give null. Example: 3 returns the image-and-text default, and 12
            // returns cached user profile 12 if one exists.
            if (id == -1 && PreviousProcessingProfile != null)
            {
                return PreviousProcessingProfile;
            }
            if (id >= 0 && id < DefaultProfiles.Count)
            {
                return DefaultProfiles[id];
            }
            if (_profileCache.ContainsKey(id))
            {
                return _profileCache[id];
            }
            return null;
        }

        /// <summary>
        /// If the stored default Id no longer resolves, for example after that profile was deleted,
        /// the no-processing profile at index 0 is used.
        /// </summary>
        public ProcessingProfile DefaultProcessingProfile => GetProfile(Mvx.IoCProvider.Resolve<IUserSettingsManager>().DefaultProfileID) ?? DefaultProfiles[0];

        public List<ProcessingProfile> SelectableProfiles
        {
            get
            {
                // Built-ins come first in Id order, then cached profiles from oldest to newest by
                // CreateTime.
                List<ProcessingProfile> profiles = new List<ProcessingProfile>();
                profiles.AddRange(DefaultProfiles);
                profiles.AddRange(_profileCache.Values.OrderBy(p => p.CreateTime));
                return profiles;
            }
        }

        public void DeleteProfile(int id)
        {
            // Ids not in the cache are ignored, so the repository is only asked to delete profiles
            // that were loaded or saved here.
            if (_profileCache.ContainsKey(id))
            {
                _profileCache.Remove(id);
                _repository.DeleteEntity(id);
            }
        }

        public bool ProfileNameExists(string name)
        {
            // Comparison is exact and case-sensitive. The unsaved and previous labels count as
            // taken even when no such profile exists.
            if (DefaultProfiles.Any(p => p.Name == name)) return true;
            if (_profileCache.Values.Any(p => p.Name == name)) return true;
            if (name == Strings.UI_PROFILE_UNSAVED) return true;
            if (name == Strings.UI_PROFILE_PREVIOUS) return true;

            return false;
        }

        public string GetSuggestedProfileName(string name)
        {
            if (!ProfileNameExists(name)) return name;

            // Example: with "Scan" and "Scan (1)" taken, the loop tries "Scan (1)", then "Scan
            // (2)", which is returned.
            int i = 1;
            string trialName = name + " (" + i + ")";
            while (ProfileNameExists(trialName))
            {
                i++;
                trialName = name + " (" + i + ")";
            }
            return trialName;
        }

    }
}
