namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Facilitates creating custom tagged data
	/// </summary>
	public interface ITaggedData
	{
		/// <summary>
		/// Get the ID for this tagged data value.
		/// </summary>
		short TagID
		{
			// Identifies the kind of tagged data. ITaggedDataFactory.Create takes the same short
			// tag and returns null when no data for it is found, so callers must check the result
			// before using it.
			get;
		}
		
		/// <summary>
		/// Set the contents of this instance from the data passed.
		/// </summary>
		/// <param name="data">The data to extract contents from.</param>
		/// <param name="offset">The offset to begin extracting data from.</param>
		/// <param name="count">The number of bytes to extract.</param>
		void SetData(byte[] data, int offset, int count);
		
		/// <summary>
		/// Gets the data representing this instance.
		/// </summary>
		/// <returns>Returns the data for this instance.</returns>
		byte[] GetData();
	}

	/// <summary>
	/// A factory that creates <see cref="ITaggedData"/> values.
	/// </summary>
	interface ITaggedDataFactory
	{
		/// <summary>
		/// Get data for a specific tag value.
		/// </summary>
		/// <param name="tag">The tag ID to find.</param>
		/// <param name="data">The data to search.</param>
		/// <param name="offset">The offset to begin extracting data from.</param>
		/// <param name="count">The number of bytes to extract.</param>
		/// <returns>The located <see cref="ITaggedData"/> value found, or null if not found.</returns>
		ITaggedData Create(short tag, byte[] data, int offset, int count);
	}
}
