using System;
using System.IO;
using System.Text;

using Ionic.Zlib;

public class Compressor
{
    public static void CompressStringGZipToFile(string Filename, string Text)
    {
        // FileMode.Create truncates any existing file.
        using (FileStream outFile = new FileStream(Filename, FileMode.Create))
        {
            using (GZipStream gzipFile = new GZipStream(outFile, CompressionMode.Compress))
            {
                using (StreamWriter sw = new System.IO.StreamWriter(gzipFile))
                {
                    sw.Write(Text);
                    sw.Close();
                }
                gzipFile.Close();
            }

            outFile.Close();
        }
    }

    public static string ReadStringGZipFromFile(string Filename)
    {
        if (!File.Exists(Filename))
            return "";

        string result;
        using (FileStream fileStream = new System.IO.FileStream(Filename, System.IO.FileMode.Open))
        {
            using (GZipStream gzipStream = new GZipStream(fileStream, Ionic.Zlib.CompressionMode.Decompress))
            {
                using (StreamReader sr = new StreamReader(gzipStream))
                {
                    result = sr.ReadToEnd();
                    sr.Close();
                }
                gzipStream.Close();
            }
            fileStream.Close();
        }
        return result;
    }

    /// <summary>
    /// Returns this with a character at the start to use for decompressing. 0 indicates uncompressed - we only compress above the length of 2000 bytes
    /// </summary>
    public static string CompressStringGZip(string text, bool IsOptional)
    {
        if (IsOptional)
        {
            // When optional, text under 2000 characters is stored raw with a "0" prefix; longer
            // text gets "1" and the compressed form.
            if (text.Length < 2000)
                return "0" + text;
        }
        
        //get the bytes to compress
        var bytesToCompress = Encoding.UTF8.GetBytes(text);

        byte[] compressed;
        using (var outFile = new MemoryStream())
        {
            // The true argument leaves outFile open after the gzip stream is closed, so it can
            // still be read back.
            using (var cmpStream = new GZipStream(outFile, Ionic.Zlib.CompressionMode.Compress, true))
            {
                cmpStream.Write(bytesToCompress, 0, bytesToCompress.Length);
                cmpStream.Close();
            }
            outFile.Position = 0;

            //encode it into a byte array
            compressed = new byte[outFile.Length];
            outFile.Read(compressed, 0, compressed.Length);
        }

        //put the original size in an integer before it
        var gzBuffer = new byte[compressed.Length + 4];
        Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
        // The first 4 bytes hold the uncompressed UTF-8 byte count in native byte order, which
        // sizes the buffer on decompress.
        Buffer.BlockCopy(BitConverter.GetBytes(bytesToCompress.Length), 0, gzBuffer, 0, 4);

        //make it a string
        var result = Convert.ToBase64String(gzBuffer);
        if (IsOptional)
            result = "1" + result;
        return result;
    }

    /// <summary>
    /// Takes the character at the start to use for decompressing. 0 indicates uncompressed - we only compress above the length of 2000 bytes
    /// </summary>
    public static string DecompressStringGZip(string compressedText, bool IsOptional)
    {
        if (IsOptional)
        {
            // An empty input throws here; IsOptional must match the value used when compressing.
            char isCompressed = compressedText[0];
            compressedText = compressedText.Substring(1);
            if (isCompressed == '0')
                return compressedText;
        }

        byte[] gzBuffer = Convert.FromBase64String(compressedText);

        using (var msinput = new MemoryStream())
        {
            //get the original text back out of the string
            int msgLength = BitConverter.ToInt32(gzBuffer, 0);
            msinput.Write(gzBuffer, 4, gzBuffer.Length - 4);
            byte[] buffer = new byte[msgLength];

            //decompress it back into a byte array
            msinput.Position = 0;
            using (var cmpStream = new GZipStream(msinput, CompressionMode.Decompress))
            {
                // A single Read call fills the buffer of the stored length.
                cmpStream.Read(buffer, 0, buffer.Length);
                cmpStream.Close();
            }
            return Encoding.UTF8.GetString(buffer);
        }
    }
}
