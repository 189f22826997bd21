/*
 * Declares a JSON call to a mobile download handler. It sends a document, version, repository,
 * optional PDF password and step, and reads back password status and a file path. The class is
 * internal and does not override IsRwsApiCall.
 */
using System;

namespace Obnevio.Mobile.Core.Network.Edoc
{
    public class PDFStreamRequest
    {
        public int docId { get; set; }

        public int versionNum { get; set; }

        public string repoName { get; set; }

        public string pdfPassword { get; set; }

        public int step { get; set; }
    }

    public class PDFStreamResponse
    {
        public Boolean IsPasswdProtected { get; set; }

        public Boolean IsPasswordCorrect { get; set; }

        public string LinearizedFilePath { get; set; }
    }

    [RelativePath("WebAccessMobile/WebAccessMobileService/FileDownloadHandler.ashx")]
    class PDFStreamWS : JsonWebService<PDFStreamRequest, PDFStreamResponse>
    {
        
    }
}
