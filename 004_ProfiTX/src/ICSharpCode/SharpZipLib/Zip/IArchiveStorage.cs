using System.IO;

using ICSharpCode.SharpZipLib.Core;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Defines how ZipFile uses streams for updating Zip files.
	/// </summary>
	public interface IArchiveStorage
	{
		/// <summary>
		/// Get the update mode.
		/// </summary>
		FileUpdateMode UpdateMode {
			// In Safe mode updates go to a temporary output, which ConvertTemporaryToFinal turns
			// into the result. In Direct mode OpenForDirectUpdate may return the original stream
			// itself, so an update that fails part way can leave the source already changed.
			get;
		}
		
		/// <summary>
		/// Gets a temporary output <see cref="Stream"/> for performing updates on.
		/// </summary>
		/// <returns>The temporary output stream.</returns>
		Stream GetTemporaryOutput();
		
		/// <summary>
		/// Converts a temporary <see cref="Stream">output</see> to its final form.
		/// </summary>
		/// <returns>A <see cref="Stream"/> that can be used to read the final output which has just been created.</returns>
		Stream ConvertTemporaryToFinal();

		/// <summary>
		/// Make a temporary copy of a <see cref="Stream"/>.
		/// </summary>
		/// <param name="stream">The <see cref="Stream"/> to copy.</param>
		/// <returns>A temporary <see cref="Stream"/> that is a copy of the input.</returns>
		Stream MakeTemporaryCopy(Stream stream);

		/// <summary>
		/// Return a stream suitable for performing direct updates on the original source.
		/// </summary>
		/// <param name="stream">The current stream.</param>
		/// <returns>
		/// A stream suitable for updating.
		/// </returns>
		/// <remarks>Unlike <see cref="ConvertTemporaryToFinal"/> the returned stream 
		/// can be the same as the stream passed in.</remarks>
		Stream OpenForDirectUpdate(Stream stream);
		
		/// <summary>
		/// Disposes this instance.
		/// </summary>
		void Dispose();
	}
}
