using System;
using System.IO;

namespace ICSharpCode.SharpZipLib.BZip2
{
    /// <summary>
    /// Provides simple <see cref="BZip2InputStream">BZip2</see> compression and decompression.
    /// </summary>
    public static class BZip2
    {
        /// <summary>
        /// Decompress the <paramref name="inStream">input</paramref> writing
        /// uncompressed data to the <paramref name="outStream">output stream</paramref>
        /// </summary>
        /// <param name="inStream">The readable stream containing data to decompress.</param>
        /// <param name="outStream">The output stream to receive the decompressed data.</param>
        /// <param name="isStreamOwner">Both streams are closed on completion if true.</param>
        public static void Decompress(Stream inStream, Stream outStream, bool isStreamOwner)
        {
            // Both streams are checked before anything is wrapped, so no stream is closed on this
            // error.
            if (inStream == null || outStream == null) {
                throw new Exception("Null Stream");
            }
				
            try {
                using (BZip2InputStream bzipInput = new BZip2InputStream(inStream)) {
                    // With ownership set, disposing the BZip2 stream also closes inStream.
                    bzipInput.IsStreamOwner = isStreamOwner;
                    Core.StreamUtils.Copy(bzipInput, outStream, new byte[4096]);
                }
            } finally {
                // The finally block closes outStream even if decompression throws.
                if (isStreamOwner) {
                    // inStream is closed by the BZip2InputStream if stream owner
                    outStream.Close();
                }
            }
        }

        /// <summary>
        /// Compress the <paramref name="inStream">input stream</paramref> sending
        /// result data to <paramref name="outStream">output stream</paramref>
        /// </summary>
        /// <param name="inStream">The readable stream to compress.</param>
        /// <param name="outStream">The output stream to receive the compressed data.</param>
        /// <param name="isStreamOwner">Both streams are closed on completion if true.</param>
        /// <param name="level">Block size acts as compression level (1 to 9) with 1 giving
        /// the lowest compression and 9 the highest.</param>
        public static void Compress(Stream inStream, Stream outStream, bool isStreamOwner, int level)
        {
            if (inStream == null || outStream == null) {
                throw new Exception("Null Stream");
            }
				
            try {
                using (BZip2OutputStream bzipOutput = new BZip2OutputStream(outStream, level)) {
                    // Ownership lets disposal close outStream after the compressed data is
                    // flushed.
                    bzipOutput.IsStreamOwner = isStreamOwner;
                    Core.StreamUtils.Copy(inStream, bzipOutput, new byte[4096]);
                }
            } finally {
                // The finally block closes inStream even if compression fails.
                if (isStreamOwner) {
                    // outStream is closed by the BZip2OutputStream if stream owner
                    inStream.Close();
                }
            }
        }
    }
}
