namespace ICSharpCode.SharpZipLib.Zip
{
    /// <summary>
    /// Builds tagged data for tag from count bytes of data starting at offset.
    /// </summary>
    internal interface ITaggedDataFactory 
    {
		/// <summary>
		/// Create a tagged data instance
		/// </summary>
		/// <param name="data">Data for use in creating an instance.</param>
		/// <returns>The created tagged data.</returns>
        ITaggedData Create(short tag, byte[] data, int offset, int count);
    }
}
