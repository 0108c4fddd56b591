/*
 * Extracts what a PDF draws so tests can search it for show-text operators: each stream body is
 * inflated as zlib data, or appended unchanged when it is not zlib, and the pieces are joined in
 * file order.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;

namespace Tests.Common
{
    public static class PdfText
    {
        /// <summary>The text of all content streams of a PDF file, inflated where compressed.</summary>
        public static string Read(string file)
        {
            // Latin-1 maps every byte to one char and back, so binary stream bodies survive the
            // string round trip unchanged.
            string raw = Encoding.Latin1.GetString(File.ReadAllBytes(file));
            var text = new StringBuilder();
            foreach (Match m in Regex.Matches(raw, @"stream\r?\n(.*?)endstream", RegexOptions.Singleline))
            {
                byte[] data = Encoding.Latin1.GetBytes(m.Groups[1].Value);
                try
                {
                    using var inflate = new ZLibStream(new MemoryStream(data), CompressionMode.Decompress);
                    using var output = new MemoryStream();
                    inflate.CopyTo(output);
                    text.Append(Encoding.Latin1.GetString(output.ToArray()));
                }
                catch (InvalidDataException)
                {
                    text.Append(m.Groups[1].Value);
                }
            }
            return text.ToString();
        }
    }
}
