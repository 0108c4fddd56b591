namespace ICSharpCode.SharpZipLib.Tar {
  /// <summary>
  /// The <see cref="TarArchive">TAR archive</see> class the delegate applies to.
  /// </summary>
  /// <param name="archive">Archive supplying the information.</param>
  /// <param name="entry"><see cref="TarEntry"/> being processed.</param>
  /// <param name="message">Message to display.</param>
  /// <remarks>Set the <see cref="TarArchive.ProgressMessageEvent"/> delegate to listen to this</remarks>
  public delegate void ProgressMessageHandler(TarArchive archive, TarEntry entry, string message);
}
