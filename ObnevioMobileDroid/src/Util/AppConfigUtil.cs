/*
 * Loads Android managed app restrictions through the RestrictionsManager and copies them onto the
 * settings inherited from BaseAppConfigUtil. The constructor loads them once. OnAppConfigChanged
 * reloads them, has the resolved IHttpService reset its trusted hosts, and then calls
 * UpdateMobileServerUrl. Each load first resets the certificate settings and then applies only the
 * keys present in the bundle, so other settings keep their earlier values when a key is missing.
 */
using System;
using System.Text;
using Android.Content;
using Android.OS;
using Obnevio.Mobile.Core.Util;
using MvvmCross;
using MvvmCross.Platforms.Android;

namespace Obnevio.Mobile.Droid.Util
{
	public class AppConfigUtil : BaseAppConfigUtil
	{
		/// <summary>
		/// Resolved again on every access from the MvvmCross Android globals, so the IoC container
		/// must be set up before the constructor runs GetAppConfig.
		/// </summary>
		RestrictionsManager _RestrictionsManager
		{
			get
			{
				var appContext = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext;
				return (RestrictionsManager)appContext.GetSystemService(Context.RestrictionsService);
			}
		}



		public AppConfigUtil() : base()
		{
			GetAppConfig();
		}

		/// <summary>
		/// Sets the certificate defaults before every read: self-signed certificates allowed,
		/// pinning off and the pin list emptied. Removing those keys from the managed config
		/// therefore takes effect on the next load, while the other settings are not touched here.
		/// </summary>
		void ResetAppConfig()
		{
			this.AllowSelfSignedCert = true;
			this.OnlyUseCertPinning = false;
			this.PinningCerts?.Clear();
			if (Mvx.IoCProvider.CanResolve<INLogUtil>()) { Mvx.IoCProvider.Resolve<INLogUtil>().Trace("ResetAppConfig", ""); }
		}

		public override void GetAppConfig()
		{
			ResetAppConfig();
			// A null manager, a null bundle and an empty bundle all mean no managed config, and
			// only the reset certificate defaults apply.
			var restrictions = this._RestrictionsManager?.ApplicationRestrictions;
			if (restrictions == null || restrictions.IsEmpty)
			{
				// The bundle was empty => no restrictions: 
				this.HasAppConfig = false;
				return;
			}
			this.HasAppConfig = true;
			if (restrictions.ContainsKey("mobile_server_url"))
			{
				string url = restrictions.GetString("mobile_server_url").Trim();
				url = StandardizeServerUrl(url);
				// MOBILE_SERVER_URL sometimes ends with a /
				this.MobileServerUrl = url;
				if (Mvx.IoCProvider.CanResolve<INLogUtil>()) { Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"GetAppConfig mobile_server_url: {MobileServerUrl}", ""); }
			}
			if (restrictions.ContainsKey("repo_name"))
			{
				this.RepoName = restrictions.GetString("repo_name").Trim();
				if (Mvx.IoCProvider.CanResolve<INLogUtil>()) { Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"GetAppConfig repo_name: {RepoName}", ""); }
			}
			if (restrictions.ContainsKey("forms_server_name"))
			{
				this.FormsServerName = restrictions.GetString("forms_server_name").Trim();
				if (Mvx.IoCProvider.CanResolve<INLogUtil>()) { Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"GetAppConfig FORM_SERVER_NAME: {FormsServerName}", ""); }
			}
			if (restrictions.ContainsKey("lfds_organization"))
			{
				this.LFDSOrganization = restrictions.GetString("lfds_organization").Trim();
				if (Mvx.IoCProvider.CanResolve<INLogUtil>()) { Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"GetAppConfig LFDS_ORGANIZATION: {LFDSOrganization}", ""); }
			}
			if (restrictions.ContainsKey("username"))
			{
				this.Username = restrictions.GetString("username").Trim();
				if (Mvx.IoCProvider.CanResolve<INLogUtil>()) { Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"GetAppConfig USERNAME: {Username}", ""); }
			}
			if (restrictions.ContainsKey("allow_self_signed_cert"))
            {
				// The local is seeded with the current value, but only a successful TryParse is
				// copied back. For example, "yes" fails to parse and leaves AllowSelfSignedCert at
				// true from the reset, while " False " parses to false. The value is logged either
				// way.
				bool allowSelfSignedCert = AllowSelfSignedCert;
				if (Boolean.TryParse(restrictions.GetString("allow_self_signed_cert").Trim(), out allowSelfSignedCert))
				{
					this.AllowSelfSignedCert = allowSelfSignedCert;
				}
				if (Mvx.IoCProvider.CanResolve<INLogUtil>()) { Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"GetAppConfig allow_self_signed_cert: {AllowSelfSignedCert.ToString()}", ""); }
			}
			if (restrictions.ContainsKey("use_cert_pinning"))
            {
				bool useCertPinning = OnlyUseCertPinning;
				if (Boolean.TryParse(restrictions.GetString("use_cert_pinning").Trim(), out useCertPinning))
				{
					this.OnlyUseCertPinning = useCertPinning;
				}
				if (Mvx.IoCProvider.CanResolve<INLogUtil>()) { Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"GetAppConfig use_cert_pinning: {OnlyUseCertPinning.ToString()}", ""); }
            }
			// Depends on use_cert_pinning being processed first in this same load, so the list is
			// read only when pinning was just turned on.
			if (OnlyUseCertPinning && restrictions.ContainsKey("pinning_cert_list"))
            {
				IParcelable[] pinningList = restrictions.GetParcelableArray("pinning_cert_list");
				if (pinningList != null && pinningList.Length > 0)
                {
					for (int i = 0; i < pinningList.Length; i++)
                    {
						// Each entry must be a Bundle, and an entry without cert_thumbprint is
						// skipped. Thumbprints are trimmed and lowercased, so " AB12 " is stored
						// as "ab12". An empty thumbprint is logged but not added.
						Bundle pinningCert = (Bundle)pinningList[i];
						if (pinningCert != null && pinningCert.ContainsKey("cert_thumbprint"))
                        {
							string thumbprint = pinningCert.GetString("cert_thumbprint").Trim().ToLowerInvariant();
							if (!String.IsNullOrEmpty(thumbprint))
                            {
								PinningCerts.Add(thumbprint);
							}
							if (Mvx.IoCProvider.CanResolve<INLogUtil>()) { Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"GetAppConfig thumbprint: {thumbprint}", ""); }
						}
					}
                }
            }
            // Unlike the certificate settings, upload_by_wifi, auto_crop and gray_scale are not
            // reset first, so an absent key or an unparsable value leaves the previous value in
            // place.
            if (restrictions.ContainsKey("upload_by_wifi"))
            {
                bool byWifi = UploadByWifi;
                if (Boolean.TryParse(restrictions.GetString("upload_by_wifi").Trim(), out byWifi))
                {
                    this.UploadByWifi = byWifi;
                }
                if (Mvx.IoCProvider.CanResolve<INLogUtil>()) { Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"GetAppConfig UploadByWifi: {UploadByWifi.ToString()}", ""); }
            }
            if (restrictions.ContainsKey("auto_crop"))
            {
                bool autoCrop = AutoCrop;
                if (Boolean.TryParse(restrictions.GetString("auto_crop").Trim(), out autoCrop))
                {
                    this.AutoCrop = autoCrop;
                }
                if (Mvx.IoCProvider.CanResolve<INLogUtil>()) { Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"GetAppConfig AutoCrop: {AutoCrop.ToString()}", ""); }
            }
            if (restrictions.ContainsKey("gray_scale"))
            {
                bool grayScale = GrayScale;
                if (Boolean.TryParse(restrictions.GetString("gray_scale").Trim(), out grayScale))
                {
                    this.GrayScale = grayScale;
                }
                if (Mvx.IoCProvider.CanResolve<INLogUtil>()) { Mvx.IoCProvider.Resolve<INLogUtil>().Trace($"GetAppConfig GrayScale: {GrayScale.ToString()}", ""); }
            }
        }

		/// <summary>
		/// The order matters: the reload runs first, so the trust reset and the server URL update
		/// both see the new settings.
		/// </summary>
		public override void OnAppConfigChanged()
		{
			GetAppConfig();

            // In some cases, network config could have changed along with app config
			Mvx.IoCProvider.Resolve<Obnevio.Mobile.Core.Network.IHttpService>().ResetTrustHost();
			UpdateMobileServerUrl();
		}
    }
}
