using FeatureSwitcher;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;
using Obnevio.Mobile.Core.Util;
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Service
{
    /// <summary>
    /// Answers the feature switches from the set of features the app is built with switched on.
    /// A switched-on feature is still subject to its own checks: Esri maps need the server's
    /// Esri settings and a platform IEsriUtil, and blur detection follows the processing profile.
    /// </summary>
    public class FeatureSwitchService : IFeatureSwitchService
    {
        private readonly HashSet<Type> _enabledFeatures = new HashSet<Type>
        {
            typeof(EsriFeature),
            typeof(BlurDetectionFeature)
        };

        public bool IsEsriEnabled
        {
            get { return IsEnabled<EsriFeature>(); }
        }

        public bool IsBlurDetectionEnabled
        {
            get { return IsEnabled<BlurDetectionFeature>(); }
        }

        private bool IsEnabled<TFeature>() where TFeature : IFeature
        {
            return _enabledFeatures.Contains(typeof(TFeature));
        }
    }
}
