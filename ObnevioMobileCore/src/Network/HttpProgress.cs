using System;

namespace Obnevio.Mobile.Core.Network
{
	/// <summary>
	/// Represents a progress change in a HTTP transfer.
	/// </summary>
	public struct HttpProgress
	{
		public ulong BytesReceived;
		/// <summary>
		/// Null when the total size is unknown.
		/// </summary>
		public ulong? TotalBytesToReceive;
		public ulong BytesSent;
		public ulong? TotalBytesToSend;
		/// <summary>
		/// Number of retries made during the transfer.
		/// </summary>
		public uint Retries;

		/// <summary>
		/// An unknown total prints as empty.
		/// </summary>
		public override string ToString() => $"Sent {BytesSent} / {TotalBytesToSend}, Received: {BytesReceived} / {TotalBytesToReceive}";
	}

	/// <summary>
	/// Represents an event args containing progress information for downloads.
	/// </summary>
	public class DownloadProgressChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the total expected bytes for the download.
		/// </summary>
		public long TotalBytesToReceive { get; private set; }

		/// <summary>
		/// Gets the number of bytes that have been downloaded.
		/// </summary>
		public long BytesReceived { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="DownloadProgressChangedEventArgs"/> class.
		/// </summary>
		/// <param name="totalBytes">The total expected bytes for the download.</param>
		/// <param name="bytesReceived">The total bytes received for the file.</param>
		public DownloadProgressChangedEventArgs(long totalBytes, long bytesReceived)
		{
			TotalBytesToReceive = totalBytes;
			BytesReceived = bytesReceived;
		}
	}
}
