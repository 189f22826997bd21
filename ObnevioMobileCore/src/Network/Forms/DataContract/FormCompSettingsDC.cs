/*
 * Settings for a form component with lower camel case member names matching the payload keys.
 * Initializers give layout defaults such as an 800 px width, top-aligned labels and a "Submit"
 * button when an instance is created with new. The constructor completes each new object with an
 * id and a theme.
 */
using System;
using System.Runtime.Serialization;

namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    [DataContract]
    // This is the general Component object, contains base options for all kinds of formcomponents.
    public class FormCompSettingsDC
    {
        [DataMember(Name = "enablePagination")]
        public bool enablePagination { get; set; }
        [DataMember(Name = "selectionDisplay")]
        public string selectionDisplay { get; set; } = "Form";
        [DataMember(Name = "minWidth")]
        public int minWidth { get; set; } = 440;
        [DataMember(Name = "minHeight")]
        public int minHeight { get; set; } = 100;
        [DataMember(Name = "maxWidth")]
        public int maxWidth { get; set; } = 800;
        [DataMember(Name = "theme")]
        public FormCompSettingsThemeDC theme { get; set; }
        [DataMember(Name = "title")]
        public string title { get; set; } = @"Form";
        [DataMember(Name = "description")]
        public string description { get; set; } = @"";
        [DataMember(Name = "id")]
        public string id { get; set; }
        /// <summary>
        /// Width pairs with widthUnit, giving 800 "px" by default.
        /// </summary>
        [DataMember(Name = "width")]
        public int width { get; set; } = 800;
        [DataMember(Name = "widthUnit")]
        public string widthUnit { get; set; } = @"px";
        [DataMember(Name = "showSelectors")]
        public bool showSelectors { get; set; } = true;
        [DataMember(Name = "labelAlignment")]
        public string labelAlignment { get; set; } = "Top";
        [DataMember(Name = "labelWidth")]
        public string labelWidth { get; set; } = "Small";
        [DataMember(Name = "submitBtnAlignment")]
        public string submitBtnAlignment { get; set; } = @"Left";
        /// <summary>
        /// Non-initialized booleans such as this one and enablePagination default to false.
        /// </summary>
        [DataMember(Name = "includePreviousNextButtons")]
        public bool includePreviousNextButtons { get; set; }
        [DataMember(Name = "submitBtnText")]
        public string submitBtnText { get; set; } = @"Submit";
        [DataMember(Name = "componentType")]
        public string componentType { get; set; } = @"Form";
        [DataMember(Name = "paginationType")]
        public string paginationType { get; set; } = @"tabs";

        /// <summary>
        /// Each new instance gets its own random GUID string as id and its own theme object, so new
        /// instances do not share a theme.
        /// </summary>
        public FormCompSettingsDC()
        {
            id = System.Guid.NewGuid().ToString();
            theme = new FormCompSettingsThemeDC();
        }
    }
}
