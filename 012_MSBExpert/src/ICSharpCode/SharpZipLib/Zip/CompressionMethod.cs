namespace ICSharpCode.SharpZipLib.Zip {
  /// <summary>
  /// The compression method used for an archive entry.
  /// </summary>
  public enum CompressionMethod {
    /// <summary>
    /// Stored
    /// </summary>
    Stored = 0,
    /// <summary>
    /// Deflated
    /// </summary>
    Deflated = 8,
    /// <summary>
    /// Deflated using Deflate64
    /// </summary>
    Deflate64 = 9,
    /// <summary>
    /// BZip2 as per libbzip2
    /// </summary>
    BZip2 = 11,
    /// <summary>
    /// WinZip special for AES encryption
    /// </summary>
    WinZipAES = 99,
  }
}
