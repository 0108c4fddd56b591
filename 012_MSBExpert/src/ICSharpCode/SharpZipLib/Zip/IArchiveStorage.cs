using System.IO;

namespace ICSharpCode.SharpZipLib.Zip {
  /// <summary>
  /// Stores and provides information about an <see cref="ZipEntry"/> during archive updating.
  /// </summary>
  public interface IArchiveStorage {
    /// <summary>
    /// Get the update mode applicable.
    /// </summary>
    FileUpdateMode UpdateMode { get; }

    /// <summary>
    /// Get an empty <see cref="Stream"/> that can be used for temporary output.
    /// </summary>
    /// <returns>Returns a temporary output <see cref="Stream"/></returns>
    /// <remarks>
    /// If the storage type is not temporary this will still return an empty stream.
    /// </remarks>
    Stream GetTemporaryOutput();

    /// <summary>
    /// Converts a temporary <see cref="Stream"/> to its final form.
    /// </summary>
    /// <returns>Returns a <see cref="Stream"/> that can be used to read
    /// the final storage for the archive entry.</returns>
    Stream ConvertTemporaryToFinal();

    /// <summary>
    /// Make a temporary copy of the original stream.
    /// </summary>
    /// <param name="stream">The <see cref="Stream"/> to copy.</param>
    /// <returns>Returns a temporary output <see cref="Stream"/> that is a copy of the input.</returns>
    Stream MakeTemporaryCopy(Stream stream);

    /// <summary>
    /// Return a stream suitable for performing direct updates on the original source.
    /// </summary>
    /// <param name="stream">The current stream.</param>
    /// <returns>Returns a stream suitable for direct updating.</returns>
    /// <remarks>If the <paramref name="stream"/> passed is not null this is used as is.
    /// If the <paramref name="stream"/> is null than the original source is opened.
    /// Opening the source my fail if another update is already in progress.
    /// </remarks>
    Stream OpenForDirectUpdate(Stream stream);

    /// <summary>
    /// Disposes this instance.
    /// </summary>
    void Dispose();
  }
}
