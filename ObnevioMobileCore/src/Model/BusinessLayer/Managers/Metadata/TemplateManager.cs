using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Model.BusinessLayer.Metadata;
using Obnevio.Mobile.Core.Network;
using Obnevio.Mobile.Core.Network.Metadata;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Metadata
{
    /// <summary>
    /// Metadata Authority
    ///
    /// This is a manager for the FieldTemplate DataModel in-memory cache
    ///
    /// Other ManagerDataModels can ask this manager to pull down FieldTemplates from the server and will refer back to the master cache maintained here
    /// </summary>
    public class TemplateManager : ITemplateManager
    {
        #region Private Members

        /// <summary>
        /// Keyed by template ID. Entries are shared Template instances that are updated in place.
        /// </summary>
        private readonly Dictionary<int, Template> _templateCache = new Dictionary<int, Template>();
        private static TemplateManager _instance;

        /// <summary>
        /// Keys are colours packed by GetColorValue and values are palette indexes 1 to 25. Keys
        /// must be distinct or the type initializer throws. Example: (255, 177, 177) packs to
        /// 0xB1B1FF = 11645439 and maps to 1.
        /// </summary>
        private static readonly Dictionary<int, int> ColorMap = new Dictionary<int, int>
        {
            {GetColorValue(255, 177, 177) , 1},
            {GetColorValue(249, 186, 137) , 2},
            {GetColorValue(247, 221, 143) , 3},
            {GetColorValue(255, 255, 177) , 4},
            {GetColorValue(177, 255, 177) , 5},
            {GetColorValue(177, 255, 255) , 6},
            {GetColorValue(198, 210, 176) , 7},
            {GetColorValue(157, 183, 232) , 8},
            {GetColorValue(177, 177, 255) , 9},
            {GetColorValue(255, 177, 255) , 10},

            {GetColorValue(255, 255, 255) , 11},
            {GetColorValue(107, 121, 148) , 12},
            {GetColorValue(191, 191, 191) , 13},
            {GetColorValue(111, 111, 111) , 14},
            {GetColorValue(79, 79, 79)    , 15},

            {GetColorValue(193, 26, 37)   , 16},
            {GetColorValue(226, 98, 13)   , 17},
            {GetColorValue(199, 153, 48)  , 18},
            {GetColorValue(185, 179, 0)   , 19},
            {GetColorValue(54, 143, 43)   , 20},
            {GetColorValue(50, 155, 122)  , 21},
            {GetColorValue(119, 139, 69)  , 22},
            {GetColorValue(40, 88, 165)   , 23},
            {GetColorValue(92, 63, 163)   , 24},
            {GetColorValue(147, 68, 107)  , 25}
        };

        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// Get singleton instance
        /// </summary>
        public static TemplateManager Instance => _instance ?? (_instance = new TemplateManager());

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// Requires IMvxMessenger to be registered, because Resolve throws otherwise. Unlike
        /// FieldManager, there is no CanResolve check.
        /// </summary>
        public TemplateManager()
        {
            // subscribe to the Mvx messenger service so we can listen for logout messages
            var messager = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            messager.Subscribe<LogoutMessage>(HandleLogout, MvxReference.Strong);
        }

        private void HandleLogout(LogoutMessage message)
        {
            // A logout that is only switching forms server leaves the cache as it is.
            if (message.IsSwitchingFormsServer)
                return;

            Clear();
        }

        /// <summary>
        /// Any colour outside the palette maps to 11, which is the white entry (255, 255, 255).
        /// </summary>
        public int GetIndexFromColor(int color)
        {
            if (ColorMap.ContainsKey(color))
            {
                return ColorMap[color];
            }
            return 11;
        }

        /// <summary>
        /// Linear search by index. An index outside 1 to 25 yields the default pair, whose key is
        /// 0. For palette colours, GetColorFromIndex(GetIndexFromColor(c)) returns c.
        /// </summary>
        public int GetColorFromIndex(int i)
        {
            var kvp = ColorMap.FirstOrDefault(p => p.Value == i);
            return kvp.Key;
        }

        private static int GetColorValue(int r, int g, int b)
        {
            // Red goes in bits 0–7, green in 8–15 and blue in 16–23. Components above 255 spill
            // into the next byte.
            return b << 16 | g << 8 | r;
        }


        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Clear this cache
        ///
        /// Generally nobody will need to call this function as it is cleared automatically when a user logs out
        /// </summary>
        public void Clear()
        {
            _templateCache.Clear();
        }

        /// <summary>
        /// Get all templates
        /// </summary>
        /// <param name="shouldShowError"></param>
        public void GetAllTemplates(bool shouldShowError = false)
        {
            // The cache is not cleared first. The response only adds missing IDs, so existing
            // entries, placeholders included, keep their current values.
            TemplateDownloadInProgress = true;
            var request = new GetAllTemplatesListWS { ShouldShowAlert = shouldShowError };
            request.AddResponseCallback(GetAllTemplatesResponseReceived);
            request.Send();
        }

        public int Count => _templateCache.Count;

        /// <summary>
        /// Get all templates
        /// </summary>
        public List<Template> AllTemplates
        {
            get
            {
                // Sorted by Name into a new list on every read. The Template objects in it are the
                // cached ones.
                var list = _templateCache.Values.OrderBy(t => t.Name).ToList();
                return list;
            }
        }

        /// <summary>
        /// Get template by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Template GetTemplate(int id)
        {
            // We should never search for a template with an id less than 1
            if (id <= 0)
                return null;

            // try to find the template in the known metadata first by id
            if (_templateCache.ContainsKey(id))
                return _templateCache[id];

            // An unknown positive ID gets a cached placeholder with only its ID, so this never
            // returns null for id > 0.
            var newTemplate = new Template { ID = id };
            _templateCache.Add(id, newTemplate);
            return _templateCache[id];
        }

        /// <summary>
        /// Merge this template with our cache.
        ///
        /// When templates are passed for the first time, it will add them to cache.
        /// Templates already in cache are updated with the passed template's contents.
        ///
        /// Template that was passed in is returned, or the one in cache if it already exists.
        /// </summary>
        /// <param name="template"></param>
        public Template MergeTemplate(Template template)
        {
            if (template == null)
                return null;

            lock (_templateCache)
            {
                if (_templateCache.ContainsKey(template.ID))
                {
                    var masterTemplate = _templateCache[template.ID];

                    // Updated in place so existing references to the cached template see the new
                    // name, colour, rules and contents. Clear followed by AddRange replaces the
                    // contents rather than appending to them.
                    masterTemplate.Name = template.Name;
                    masterTemplate.Color = template.Color;
                    masterTemplate.Rules = template.Rules;
                    masterTemplate.Clear();
                    masterTemplate.AddRange(template);
                    return masterTemplate;
                }

                // On first sight the passed object itself becomes the cache entry.
                _templateCache.Add(template.ID, template);
                return template;
            }
        }

        private void GetAllTemplatesResponseReceived(IWebService<List<GetAllTEmplatesListResponseItem>> response)
        {
            if (!response.HasError)
            {
                lock (_templateCache)
                {
                    foreach (var templateInfo in response.ResponseData)
                    {
                        if (!_templateCache.ContainsKey(templateInfo.ID))
                        {
                            _templateCache.Add(templateInfo.ID, new Template
                            {
                                ID = templateInfo.ID,
                                Color = templateInfo.Color,
                                Name = templateInfo.Name
                            });
                        }
                    }
                }
            }
            // Reached on error too, so TemplateDownloadComplete does not mean templates were
            // loaded.
            TemplateDownloadInProgress = false;
            OnTemplateDownloadComplete();
        }

        public bool TemplateDownloadInProgress { get; set; }

        #endregion Public Methods

        #region Events

        public event EventHandler TemplateDownloadComplete;
        protected virtual void OnTemplateDownloadComplete()
        {
            TemplateDownloadComplete?.Invoke(this, EventArgs.Empty);
        }

        #endregion Events
    }
}
