namespace ICSharpCode.SharpZipLib.Zip {
  /// <summary>
  /// Defines a contract to allow using a differing data source than a file on disk.
  /// </summary>
  public interface IDynamicDataSource {
    /// <summary>
    /// Get a data source for an entry.
    /// </summary>
    /// <param name="entry">The entry to get a source for.</param>
    /// <param name="name">The name for data if known.</param>
    /// <returns>Returns a <see cref="Stream"/> for the required range.</returns>
    System.IO.Stream GetSource(ZipEntry entry, string name);
  }
}
