using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Provides a dynamic source of data suitable for use with a <see cref="ZipFile"/>
	/// </summary>
	public interface IDynamicDataSource
	{
		/// <summary>
		/// Returns a <see cref="Stream"/> for the <see cref="ZipEntry"/> passed.
		/// </summary>
		/// <param name="entry">The <see cref="ZipEntry"/> to return a source for.</param>
		/// <param name="name">The file name the entry is being created for</param>
		/// <returns>Returns a <see cref="Stream"/> suitable for reading from.</returns>
		Stream GetSource(ZipEntry entry, string name);
	}

	/// <summary>
	/// Provides a static source of data suitable for use with a <see cref="ZipFile"/>.
	/// </summary>
	/// <remarks>A new source is needed for each entry so clearly this provider is only suited to cases where
	/// at most one entry is being added.</remarks>
	public interface IStaticDataSource
	{
		/// <summary>
		/// Gets a <see cref="Stream"/> that can be used for sourcing <see cref="ZipEntry">entry</see> data.
		/// </summary>
		/// <returns>Returns a <see cref="Stream"/>.</returns>
		Stream GetSource();
	}
}
