namespace ICSharpCode.SharpZipLib.Zip {
  /// <summary>
  /// Represents a source of data that can be evaluated multiple times.
  /// </summary>
  public interface IStaticDataSource {
    /// <summary>
    /// Gets a <see cref="System.IO.Stream"/> representing the source of data
    /// </summary>
    /// <returns>Returns a data source.</returns>
    System.IO.Stream GetSource();
  }
}
