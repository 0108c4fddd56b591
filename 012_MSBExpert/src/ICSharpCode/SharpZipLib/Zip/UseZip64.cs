namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Determines whether Zip64 extensions are used when saving.
	/// </summary>
	public enum UseZip64
	{
		/// <summary>
		/// Zip64 extensions are never used.
		/// </summary>
		Off,
		
		/// <summary>
		/// Zip64 extensions are always used.
		/// </summary>
		On,
		
		/// <summary>
		/// Zip64 extensions are used as necessary.
		/// </summary>
		Dynamic,
	}
}
