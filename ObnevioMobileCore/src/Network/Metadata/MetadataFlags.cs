namespace Obnevio.Mobile.Core.Network.Metadata
{
    /// <summary>
    /// Parts of an entry's metadata to fetch; the metadata services take them OR-ed together as
    /// their flags number.
    /// </summary>
    [System.Flags]
    public enum MetadataFlags
    {
        FETCH_FIELDS = 1,
        FETCH_TAGS = 2,
        FETCH_LINKS = 4,
        FETCH_PROPERTIES = 8,
        FETCH_VERSIONS = 16,
        FETCH_DIGITALSIGNATURE = 32,
        FETCH_CHECKOUTDETAIL = 64
    }
}
