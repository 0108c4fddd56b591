namespace ICSharpCode.SharpZipLib.Tar
{
	#region Delegates

	/// <summary>
	/// This delegate is invoked during processing to allow the operation to be skipped.
	/// </summary>
	/// <param name="archive">The <see cref="TarArchive"/> for this operation.</param>
	/// <param name="entry">The current <see cref="TarEntry"/> in question.</param>
	/// <param name="message">A message string for this log entry.</param>
	public delegate void ProgressMessageHandler(TarArchive archive, TarEntry entry, string message);
	#endregion
}
