/*
 * Compresses and decompresses byte arrays in memory with raw Deflate, logging sizes in megabytes.
 * Both methods catch any exception, log it and return null, so callers must check for null. A null
 * or malformed input ends up that way.
 */
using UnityEngine;
using System;
using System.IO;
using System.IO.Compression;

public class MemoryCompressor
{
    const int maxSize = 10485760; // 10MB is more than needed
    public MemoryCompressor() { }

    // Compression using Backing Stream 
    public static byte[] Compress(byte[] buffer)
    {
        try
        {
            using (MemoryStream msOut = new MemoryStream())
            {
                // The Deflate stream is closed before ToArray so that its final block is written
                // to the memory stream.
                using (DeflateStream defOut = new DeflateStream(msOut, CompressionMode.Compress))
                {
                    defOut.Write(buffer, 0, buffer.Length);
                }
                byte[] compressedByteArray = msOut.ToArray();
                Debug.Log("Compressed save file from: " + ((float)buffer.Length / 1048576) + " MB to " + ((float)compressedByteArray.Length / 1048576) + " MB ");
                return compressedByteArray;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error compressing the data in memory " + e.Message);
            return null;
        }

    }

    // Decompression using Backing Stream 
    public static byte[] Decompress(byte[] buffer)
    {
        try
        {
            using (MemoryStream msIn = new MemoryStream(buffer))
            {
                using (DeflateStream defIn = new DeflateStream(msIn, CompressionMode.Decompress))
                {
                    // Output is gathered in a fixed buffer of maxSize bytes; reading stops when
                    // the stream ends or the buffer is full, so the result is at most maxSize
                    // bytes.
                    byte[] rawByteArray = new byte[maxSize];
                    int readByte = 0;
                    int read;
                    // Read can return fewer bytes than asked for, so it is repeated, each time
                    // filling the buffer from readByte on.
                    while (readByte < rawByteArray.Length && (read = defIn.Read(rawByteArray, readByte, rawByteArray.Length - readByte)) > 0)
                    {
                        readByte += read;
                    }
                    Debug.Log("Decompressed save file from: " + ((float)buffer.Length / 1048576) + " MB to " + ((float)readByte / 1048576) + " MB ");
                    // Copies only the bytes actually read into an array of exact length.
                    byte[] bytes = new byte[readByte];
                    Array.Copy(rawByteArray, bytes, readByte);
                    return bytes;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error decompressing the data in memory " + e.Message);
            return null;
        }
    }
}
