/*
 * Fetches every annotation reason as id and text pairs and hands the parsed array to the user
 * settings manager resolved from the MvvmCross IoC container.
 */
using MvvmCross;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.Interfaces;

namespace Obnevio.Mobile.Core.Network.Annotation
{
	public class GetAllAnnotationReasonsRequest : BaseRepositoryRequest
	{
	}
	public class WebAnnotationReason
	{
		public int AnnotationReasonId { get; set; }
		public string AnnotationReason { get; set; }
	}
    [RelativePath("WebAccessMobile/WebAccessMobileService/Annotation.ashx/GetAllAnnotationReasons")]
    [RwsHandlerIdAttribute(1048601)]
    public class GetAllAnnotationReasonsWS : JsonWebService<GetAllAnnotationReasonsRequest, WebAnnotationReason[]>
	{
		protected override void ParseResponseJsonData(string jsonString)
		{
			// Base parsing runs first so that ResponseData holds the array before it overwrites
			// the stored reasons.
			base.ParseResponseJsonData(jsonString);
			var userSettings = Mvx.IoCProvider.Resolve<IUserSettingsManager>();
			userSettings.AnnotationReasons = this.ResponseData;
		}
	}
}
