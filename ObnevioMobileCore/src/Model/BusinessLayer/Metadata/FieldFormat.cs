/*
 * Formats are grouped by tens, so value / 10 gives the group: LongDateTime gives 21 / 10 = 2, the
 * date-time group. None is 0.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
    public enum FieldFormat
    {
        None = 0,
        ShortDate = 10,
        LongDate = 11,
        ShortDateTime = 20,
        LongDateTime = 21,
        ShortTime = 30,
        LongTime = 31,
        GeneralNumber = 40,
        Currency = 41,
        Percent = 42,
        Scientific = 43,
        Custom = 9999,
    }
}
