/*
 * Registers a demo account. The request's eight fields go to PostRegister through the form-based
 * BaseDemoWS, after its dispatch check. The reply reports success and a user id, or an error
 * message with the field name it concerns and a blocked flag.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Network.Demo
{
    public class PostRegisterRequest
    {
        public string email { get; set; }
        public string password { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string organization { get; set; }
        public string phonenumber { get; set; }
        public string country { get; set; }
        public string state { get; set; }
    }
    public class PostRegisterResponse
    {
        public bool success { get; set; }
        public int userId { get; set; }
        public string errorMessage { get; set; }
        public string errorFieldName { get; set; }
        public bool isBlocked { get; set; }
    }
    [DemoApiService]
    [IgnoreSessionTimeout]
    [RelativePath("WebAccessMobile/Demo/api/Demo/PostRegister")]
    public class PostRegisterWS : BaseDemoWS<PostRegisterRequest, PostRegisterResponse>
    {
        /// <summary>
        /// Supplies the name and value pairs the form service sends; each key repeats the property
        /// name exactly, null properties stay null values, and a property left out here is not
        /// sent.
        /// </summary>
        protected override Dictionary<string, object> ParseRequestData()
        {
            return new Dictionary<string, object>
            {
                { "email", RequestData.email },
                { "password", RequestData.password },
                { "firstname", RequestData.firstname },
                { "lastname", RequestData.lastname },
                { "organization", RequestData.organization },
                { "phonenumber", RequestData.phonenumber },
                { "country", RequestData.country },
                { "state", RequestData.state },
            };
        }
    }
}
