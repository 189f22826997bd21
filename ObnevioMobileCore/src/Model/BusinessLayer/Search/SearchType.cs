/*
 * Lists search kinds numbered 0 through 25 with no gaps, Basic being 0 and so the default;
 * explicit numbers keep existing values fixed when members are added or reordered.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Search
{
    public enum SearchType
    {
        Basic = 0,
        WithinFolder = 1,
        Field = 2,
        Text = 3,
        AnyField = 4,
        DigitalSignatures = 5,
        Modified = 6,
        Created = 7,
        CreatedModified = 8,
        Pages = 9,
        Comments = 10,
        AnyText = 11,
        Name = 12,
        StampName = 13,
        Creator = 14,
        Owner = 15,
        COUser = 16,
        Template = 17,
        Efile = 18,
        Volume = 19,
        Tags = 20,
        Links = 21,
        EntryType = 22,
        GeoLocation = 23,
        SearchSyntax = 24,
        Custom = 25,
    }
}
