namespace Obnevio.Mobile.Core.Model.BusinessLayer.Gallery
{
    /// <summary>
    /// An image of a new document as taken or picked, before processing: the file it is stored in
    /// and the processing chosen for it.
    /// </summary>
    public interface IProcessedImage
    {
        string FileLocation { get; set; }

        ImageProcessingOption ProcessingOption { get; set; }
    }
}
