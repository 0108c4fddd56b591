namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Identifies the current stage of testing an entry.
	/// </summary>
	public enum TestOperation
	{
		/// <summary>
		/// Entry is about to be tested.
		/// </summary>
		Initialising,

		/// <summary>
		/// Entry header is about to be tested.
		/// </summary>
		EntryHeader,

		/// <summary>
		/// Entry data is about to be tested.
		/// </summary>
		EntryData,

		/// <summary>
		/// Testing of the entry is complete.
		/// </summary>
		EntryComplete,

		/// <summary>
		/// Miscellaneous tests are being run.
		/// </summary>
		MiscellaneousTests,

		/// <summary>
		/// Testing is complete.
		/// </summary>
		Complete
	}
}
