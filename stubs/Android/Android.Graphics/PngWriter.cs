// Part of the Android.Graphics stand-in (not a Mono.Android type): writes a bitmap's pixels as a PNG
// file, for Bitmap.Compress.
using System.IO;
using System.IO.Compression;

namespace Android.Graphics
{
    internal static class PngWriter
    {
        static uint[] crcTable;

        public static void Write (Bitmap bitmap, Stream stream)
        {
            int width = bitmap.Width, height = bitmap.Height;
            stream.Write (new byte [] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);

            var header = new byte [13];
            PutInt (header, 0, width);
            PutInt (header, 4, height);
            header [8] = 8;   // bit depth
            header [9] = 6;   // colour type: RGBA
            WriteChunk (stream, "IHDR", header);

            using (var raw = new MemoryStream ()) {
                using (var z = new ZLibStream (raw, CompressionLevel.Fastest, true)) {
                    var row = new byte [1 + width * 4];
                    int[] pixels = bitmap.Pixels;
                    for (int y = 0; y < height; y++) {
                        for (int x = 0; x < width; x++) {
                            int p = pixels [y * width + x];
                            row [1 + x * 4] = (byte) (p >> 16);
                            row [2 + x * 4] = (byte) (p >> 8);
                            row [3 + x * 4] = (byte) p;
                            row [4 + x * 4] = (byte) (p >> 24);
                        }
                        z.Write (row, 0, row.Length);
                    }
                }
                WriteChunk (stream, "IDAT", raw.ToArray ());
            }
            WriteChunk (stream, "IEND", new byte [0]);
        }

        static void PutInt (byte[] buffer, int offset, int value)
        {
            buffer [offset] = (byte) (value >> 24);
            buffer [offset + 1] = (byte) (value >> 16);
            buffer [offset + 2] = (byte) (value >> 8);
            buffer [offset + 3] = (byte) value;
        }

        static void WriteChunk (Stream stream, string type, byte[] data)
        {
            var length = new byte [4];
            PutInt (length, 0, data.Length);
            stream.Write (length, 0, 4);
            var typeAndData = new byte [4 + data.Length];
            for (int i = 0; i < 4; i++)
                typeAndData [i] = (byte) type [i];
            data.CopyTo (typeAndData, 4);
            stream.Write (typeAndData, 0, typeAndData.Length);
            var crc = new byte [4];
            PutInt (crc, 0, (int) Crc (typeAndData));
            stream.Write (crc, 0, 4);
        }

        static uint Crc (byte[] data)
        {
            if (crcTable == null) {
                var table = new uint [256];
                for (uint n = 0; n < 256; n++) {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    table [n] = c;
                }
                crcTable = table;
            }
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
                crc = crcTable [(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFF;
        }
    }
}
