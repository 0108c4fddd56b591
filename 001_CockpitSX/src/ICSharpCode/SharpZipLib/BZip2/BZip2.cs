/*
 * Wraps whole-stream BZip2 decompression and compression. Each method copies one stream into the
 * other through a 4096-byte buffer and a BZip2 wrapper stream. isStreamOwner decides whether both
 * streams end up closed.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Core;

namespace ICSharpCode.SharpZipLib.BZip2
{
	public static class BZip2
	{
		public static void Decompress(Stream inStream, Stream outStream, bool isStreamOwner)
		{
			// A null stream on either side throws a plain Exception before any data is read or
			// written.
			if (inStream == null || outStream == null)
				throw new Exception("Null Stream");

			try {
				using (BZip2InputStream bzipInput = new BZip2InputStream(inStream)) {
					bzipInput.IsStreamOwner = isStreamOwner;
					StreamUtils.Copy(bzipInput, outStream, new byte[4096]);
				}
			}
			finally {
				if (isStreamOwner) {
					// inStream has been closed already
					outStream.Close();
				}
			}
		}

		public static void Compress(Stream inStream, Stream outStream, bool isStreamOwner, int level)
		{
			if (inStream == null || outStream == null)
				throw new Exception("Null Stream");

			try {
				// level is handed unchanged to BZip2OutputStream, and isStreamOwner decides
				// whether disposing it closes outStream.
				using (BZip2OutputStream bzipOutput = new BZip2OutputStream(outStream, level)) {
					bzipOutput.IsStreamOwner = isStreamOwner;
					StreamUtils.Copy(inStream, bzipOutput, new byte[4096]);
				}
			}
			finally {
				if (isStreamOwner) {
					// outStream is closed by the BZip2OutputStream if stream owner
					inStream.Close();
				}
			}
		}
	}
}
