namespace Obnevio.Mobile.Core.Network.Forms.DataContract
{
    /// <summary>
    /// The kind of push client a device registers as. Serialized by number.
    /// </summary>
    public enum ClientType
    {
        Mobile,
        DroidFl,
    }
}
