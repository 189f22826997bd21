/*
 * A key/value display row; the constructor sets only Key and Value, leaving Priority at 0 and
 * ShouldShowPriorityIndicator false.
 */
namespace Obnevio.Mobile.Core.ViewModel.Forms
{
    public class DetailEntry
    {
        public DetailEntry(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }
        public string Value { get; set; }
        public bool ShouldShowPriorityIndicator { get; set; }
        public int Priority { get; set; }
    }
}
