using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.Plugin.File;
using Obnevio.Mobile.Core.Model.BusinessLayer.Managers.TaskManager;

namespace Obnevio.Mobile.Core.Network.Rest
{
	/// <summary>
	/// A multipart/form-data request: FieldsToSend go as text parts, StreamsToSend as file parts,
	/// all separated by Boundary.
	/// </summary>
	public class MultiPartFormRestRequest : RestRequest
	{
		public MultiPartFormRestRequest (Uri uri, string verb = "POST", string accept = "application/json", string tag = null) : base (uri, verb, accept, tag)
		{
			InitializeCommon ();
		}

		public MultiPartFormRestRequest (string url, string verb = "POST", string accept = "application/json", string tag = null) : base (url, verb, accept, tag)
		{
			InitializeCommon ();
		}

		void InitializeCommon ()
		{
			Boundary = "----------" + Guid.NewGuid ().ToString ("N");
			ContentType = "multipart/form-data; boundary=" + Boundary;
			FieldsToSend = new Dictionary<string, string> ();
			StreamsToSend = new List<StreamForUpload> ();
		}

		/// <summary>
		/// The separator between the parts.
		/// </summary>
		public string Boundary { get; set; }

		public Dictionary<string, string> FieldsToSend { get; set; }

		public List<StreamForUpload> StreamsToSend { get; set; }

		public override bool NeedsRequestStream {
			get {
				return (FieldsToSend != null && FieldsToSend.Count > 0) || (StreamsToSend != null && StreamsToSend.Count > 0);
			}
		}

		public override void ProcessRequestStream (Stream stream)
		{
			if (FieldsToSend != null) {
				foreach (var field in FieldsToSend) {
					WriteText (stream, "--" + Boundary + "\r\n");
					WriteText (stream, "Content-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n");
					WriteText (stream, field.Value + "\r\n");
				}
			}
			if (StreamsToSend != null) {
				foreach (var toSend in StreamsToSend) {
					WriteText (stream, "--" + Boundary + "\r\n");
					WriteText (stream, "Content-Disposition: form-data; name=\"" + toSend.FieldName + "\"; filename=\"" + toSend.FileName + "\"\r\n");
					if (!string.IsNullOrWhiteSpace (toSend.ContentType))
						WriteText (stream, "Content-Type: " + toSend.ContentType + "\r\n");
					WriteText (stream, "\r\n");
					toSend.WriteTo (stream);
					WriteText (stream, "\r\n");
				}
			}
			WriteText (stream, "--" + Boundary + "--\r\n");
			stream.Flush ();
		}

		static void WriteText (Stream stream, string text)
		{
			var bytes = Encoding.UTF8.GetBytes (text);
			stream.Write (bytes, 0, bytes.Length);
		}

		/// <summary>
		/// One file part. WriteTo writes the content; GetReadStream gives it to clients that read
		/// the part themselves.
		/// </summary>
		public abstract class StreamForUpload
		{
			protected StreamForUpload (string fieldName, string fileName, string contentType)
			{
				FieldName = fieldName;
				FileName = fileName;
				ContentType = contentType;
			}

			public string FieldName { get; private set; }

			public string FileName { get; private set; }

			public string ContentType { get; private set; }

			/// <summary>
			/// Raised as the content is written, with the percentage sent.
			/// </summary>
			public event EventHandler<StatusProgressArgs> ProgressChanged;

			protected void OnProgressChanged (StatusProgressArgs args)
			{
				ProgressChanged?.Invoke (this, args);
			}

			/// <summary>
			/// A stream over the content; the caller disposes it.
			/// </summary>
			public virtual Stream GetReadStream ()
			{
				// The content is written into a buffer, so subclasses that report progress from
				// WriteTo report it here too.
				var ms = new MemoryStream ();
				WriteTo (ms);
				ms.Seek (0, SeekOrigin.Begin);
				return ms;
			}

			public abstract void WriteTo (Stream stream);
		}

		/// <summary>
		/// A part read from a file through the file store.
		/// </summary>
		public class FileStreamForUpload : StreamForUpload
		{
			public FileStreamForUpload (string fieldName, string fileName, string contentType, string path) : base (fieldName, fileName, contentType)
			{
				Path = path;
			}

			public string Path { get; private set; }

			public override void WriteTo (Stream stream)
			{
				if (!Mvx.IoCProvider.Resolve<IMvxFileStore> ().TryReadBinaryFile (Path, (Stream fileStream) => {
					fileStream.CopyTo (stream);
					stream.Flush ();
					return true;
				})) {
					throw new MvxException ("Failed to read file for upload at {0}", Path);
				}
			}
		}

		/// <summary>
		/// A part held in memory.
		/// </summary>
		public class MemoryStreamForUpload : StreamForUpload
		{
			public MemoryStreamForUpload (string fieldName, string fileName, string contentType, MemoryStream memoryStream) : base (fieldName, fileName, contentType)
			{
				MemoryStream = memoryStream;
			}

			public MemoryStreamForUpload (string fieldName, string fileName, string contentType, byte[] bytes) : base (fieldName, fileName, contentType)
			{
				MemoryStream = new MemoryStream (bytes);
			}

			public MemoryStream MemoryStream { get; set; }

			public override void WriteTo (Stream stream)
			{
				MemoryStream.CopyTo (stream);
				stream.Flush ();
			}
		}
	}
}
