namespace Obnevio.Mobile.Core.ViewModel.Listing
{
    /// <summary>
    /// Marks a screen whose selection can be taken to the clipboard, for moving or copying
    /// entries; the typed selection is given by IBaseEntryClipboardSource.
    /// </summary>
    public interface IClipboardSource
    {
    }
}
