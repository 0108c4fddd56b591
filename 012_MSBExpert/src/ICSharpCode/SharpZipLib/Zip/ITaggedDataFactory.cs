using System.Linq;

namespace ICSharpCode.SharpZipLib.Zip {
  /// <summary>
  /// A factory that creates <see cref="ITaggedData">tagged data</see> instances.
  /// </summary>
  interface ITaggedDataFactory {
    /// <summary>
    /// Create tagged data for a tag.
    /// </summary>
    /// <param name="tag">The tag ID to find.</param>
    /// <param name="data">The data to search.</param>
    /// <param name="offset">The offset to begin extracting data from.</param>
    /// <param name="count">The number of bytes to extract.</param>
    /// <returns>Returns a <see cref="ITaggedData">tagged data</see> instance.</returns>
    ITaggedData Create(short tag, byte[] data, int offset, int count);
  }
}
