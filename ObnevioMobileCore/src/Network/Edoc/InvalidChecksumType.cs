namespace Obnevio.Mobile.Core.Network.Edoc
{
    /// <summary>
    /// The values are powers of two, so they can be combined as flags. NONE (0) means every
    /// checksum is valid.
    /// </summary>
    public enum InvalidChecksumType
    {
        // Summary:
        //     Checksum valid.
        NONE = 0,
        //
        // Summary:
        //     Not used
        IMAGE = 1,
        //
        // Summary:
        //     Not used
        ATTACHMENT = 2,
        //
        // Summary:
        //     Not used
        EDOC = 4
    }
}
