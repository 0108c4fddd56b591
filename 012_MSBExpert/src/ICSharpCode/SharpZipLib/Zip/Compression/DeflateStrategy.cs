namespace ICSharpCode.SharpZipLib.Zip.Compression {
  /// <summary>
  /// Deflate compression strategy.
  /// </summary>
  public enum DeflateStrategy {
    /// <summary>
    /// The default strategy.
    /// </summary>
    Default = 0,
    /// <summary>
    /// This strategy is only effective for <see cref="CompressionLevel">compression levels</see> greater than
    /// four and is useful for data produced by a filter (or predictor).
    /// Filtered data consists mostly of small values with a somewhat random distribution.  In this case, the
    /// compression algorithm is tuned to compress them better.
    /// </summary>
    Filtered = 1,
    /// <summary>
    /// Use Huffman encoding only (no string match) 
    /// </summary>
    HuffmanOnly = 2,
  }
}
