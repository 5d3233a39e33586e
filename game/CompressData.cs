/*
 * Converts text to a length-prefixed GZip byte array and back. Zip writes the UTF-8 byte count as
 * four BitConverter bytes, then the compressed data. UnZip reads that count back to size its
 * output buffer, so both ends must use the same byte order, and UnZip expects exactly the layout
 * Zip produces.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

public static class CompressData
{
	/// <summary>
	/// Zip text
	/// </summary>
	/// <param name="text">Original text</param>
	/// <returns>Zipped text</returns>
    public static byte[] Zip(string text) {
        byte[] buffer = Encoding.UTF8.GetBytes(text);

        MemoryStream compressedDataStream = new MemoryStream();
        // The memory stream is left open so the compressed bytes can still be read after the GZip
        // stream is disposed, and disposing it is what flushes the last compressed block, so the
        // read must come after this using.
        using (GZipStream gzip = new GZipStream(compressedDataStream, CompressionMode.Compress, true))
            gzip.Write(buffer, 0, buffer.Length);

        compressedDataStream.Position = 0;
        byte[] compressedData = new byte[compressedDataStream.Length];
        compressedDataStream.Read(compressedData, 0, compressedData.Length);

        compressedDataStream.Close();

        var gZipBuffer = new byte[compressedData.Length + 4];

        Buffer.BlockCopy(compressedData, 0, gZipBuffer, 4, compressedData.Length);
        // The prefix holds the uncompressed UTF-8 length, not the compressed size; for "hi" it is
        // 2.
        Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gZipBuffer, 0, 4);

        return gZipBuffer;
    }

	/// <summary>
	/// Unzip text
	/// </summary>
	/// <param name="gZipBuffer">Zipped text</param>
	/// <returns>Original text</returns>
	public static string UnZip(byte[] gZipBuffer)
    {
        using (var _remoteStream = new MemoryStream())
        {
            var data_length = new byte[4];
            Buffer.BlockCopy(gZipBuffer, 0, data_length, 0, 4);
            var data_length_int = BitConverter.ToInt32(data_length, 0);

            _remoteStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);
            var buffer = new byte[data_length_int];
            _remoteStream.Position = 0;
            using (var decompressStream = new GZipStream(_remoteStream, CompressionMode.Decompress))
            {
                int offset = 0;
                int read;
                // One Read may return fewer bytes than asked, so this loops until the buffer is
                // full or the stream ends; if it ends early, the rest of the buffer stays zero
                // bytes.
                while (offset < buffer.Length && (read = decompressStream.Read(buffer, offset, buffer.Length - offset)) > 0)
                    offset += read;
            }
            return Encoding.UTF8.GetString(buffer);
        }
    }
}
