namespace Obnevio.Mobile.Core.Network.Session
{
    /// <summary>
    /// Resource types of the cloud account service, as CatalystResourceData.ResourceType and the
    /// resourceTypes filter of GetResourceList carry them.
    /// </summary>
    public enum CatalystResourceType
    {
        /// <summary>
        /// A (legacy) forms resource; GetResourceList is asked for this type with resourceTypes=2.
        /// </summary>
        Form = 2,
    }
}
