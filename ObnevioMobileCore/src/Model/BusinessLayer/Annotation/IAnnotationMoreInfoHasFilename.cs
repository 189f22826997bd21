namespace Obnevio.Mobile.Core.Model.BusinessLayer.Annotation
{
    /// <summary>
    /// Details of an annotation kind that carries a file (attachment): its name, its MIME type and,
    /// once downloaded, the local path of the file.
    /// </summary>
    public interface IAnnotationMoreInfoHasFilename
    {
        string Filename { get; set; }

        string MimeType { get; set; }

        string LocalPath { get; set; }
    }
}
