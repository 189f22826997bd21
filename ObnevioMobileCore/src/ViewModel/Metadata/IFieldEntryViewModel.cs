namespace Obnevio.Mobile.Core.ViewModel.Metadata
{
    /// <summary>
    /// A row of the metadata field list: a single field or a table of grouped fields.
    /// </summary>
    public interface IFieldEntryViewModel
    {
    }
}
