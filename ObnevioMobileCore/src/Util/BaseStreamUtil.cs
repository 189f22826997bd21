/*
 * Reads a stream fully into a byte array, and reads text up to a fixed limit. ReadToEnd doubles
 * its buffer as needed, trims the result, and restores the stream's position when the stream can
 * seek. GetTextWithinLimitFromStreamReader caps the text at TEXT_FILE_MAX_CHAR_NUM characters.
 */
using System;
using System.IO;
using System.Linq;

namespace Obnevio.Mobile.Core.Util
{
    public class BaseStreamUtil
    {
        public static int TEXT_FILE_MAX_CHAR_NUM = 10000;

        public byte[] ReadToEnd(Stream stream)
        {
            long originalPosition = 0;

            // A seekable stream is read from the start and returned to its original position in
            // the finally block, even if reading throws. A non-seekable stream is read from its
            // current position and left consumed.
            if (stream.CanSeek)
            {
                originalPosition = stream.Position;
                stream.Position = 0;
            }

            try
            {
                byte[] readBuffer = new byte[4096];

                int totalBytesRead = 0;
                int bytesRead;

                while ((bytesRead = stream.Read(readBuffer, totalBytesRead, readBuffer.Length - totalBytesRead)) > 0)
                {
                    totalBytesRead += bytesRead;

                    // When the buffer is exactly full, one more byte is probed; the buffer doubles
                    // only if that byte exists. With a 5000-byte stream, 4096 bytes are read, the
                    // probe succeeds, the buffer grows to 8192 holding 4097 bytes, and the last
                    // 903 follow.
                    if (totalBytesRead == readBuffer.Length)
                    {
                        int nextByte = stream.ReadByte();
                        if (nextByte != -1)
                        {
                            byte[] temp = new byte[readBuffer.Length * 2];
                            Buffer.BlockCopy(readBuffer, 0, temp, 0, readBuffer.Length);
                            Buffer.SetByte(temp, totalBytesRead, (byte)nextByte);
                            readBuffer = temp;
                            totalBytesRead++;
                        }
                    }
                }

                byte[] buffer = readBuffer;
                // A trimmed copy is made unless the data exactly fills the buffer, e.g. 4096 bytes
                // are returned as is.
                if (readBuffer.Length != totalBytesRead)
                {
                    buffer = new byte[totalBytesRead];
                    Buffer.BlockCopy(readBuffer, 0, buffer, 0, totalBytesRead);
                }
                return buffer;
            }
            finally
            {
                if (stream.CanSeek)
                {
                    stream.Position = originalPosition;
                }
            }
        }

        /// <summary>
        /// Read the first x (TEXT_FILE_MAX_CHAR_NUM) characters from a StreamReader.
        /// The StreamReader can be created from filesystem or a network stream.
        /// If the network stream doesn't have TEXT_FILE_MAX_CHAR_NUM, this method will be blocked until TEXT_FILE_MAX_CHAR_NUM is met.
        /// </summary>
        public static string GetTextWithinLimitFromStreamReader(StreamReader streamReader)
        {
            //need to limit the amount of characters we read
            char[] buffer = new char[TEXT_FILE_MAX_CHAR_NUM];
            // ReadBlock keeps reading until the buffer is full or the reader ends, so charsRead is
            // below the limit only for shorter text.
            int charsRead = streamReader.ReadBlock(buffer, 0, TEXT_FILE_MAX_CHAR_NUM);

            return new string(buffer, 0, charsRead);
        }
    }
}
