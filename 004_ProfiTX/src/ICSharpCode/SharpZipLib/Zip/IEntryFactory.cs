using ICSharpCode.SharpZipLib.Core;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Defines factory methods for creating new <see cref="ZipEntry"/> values.
	/// </summary>
	public interface IEntryFactory
	{
		/// <summary>
		/// Create a <see cref="ZipEntry"/> for the file name passed.
		/// </summary>
		/// <param name="fileName">The name of the file to create from.</param>
		/// <returns>A new <see cref="ZipEntry"/>.</returns>
		ZipEntry MakeFileEntry(string fileName);

		/// <summary>
		/// Create a <see cref="ZipEntry"/> for the file name passed.
		/// </summary>
		/// <param name="fileName">The name of the file to create from.</param>
		/// <param name="useFileSystem">A flag indicating if the fie system should be queried or not for file information.</param>
		/// <returns>A new <see cref="ZipEntry"/> for the file specified.</returns>
		ZipEntry MakeFileEntry(string fileName, bool useFileSystem);

		/// <summary>
		/// Create a <see cref="ZipEntry"/> for the directory name passed.
		/// </summary>
		/// <param name="directoryName">The name of the directory to create an entry for.</param>
		/// <returns>A new <see cref="ZipEntry"/> for the directory specified.</returns>
		ZipEntry MakeDirectoryEntry(string directoryName);

		/// <summary>
		/// Create a <see cref="ZipEntry"/> for the directory name passed.
		/// </summary>
		/// <param name="directoryName">The name of the directory to create an entry for.</param>
		/// <param name="useFileSystem">A flag indicating if the fie system should be queried or not for directory information.</param>
		/// <returns>A new <see cref="ZipEntry"/> for the directory specified.</returns>
		ZipEntry MakeDirectoryEntry(string directoryName, bool useFileSystem);

		/// <summary>
		/// Get/set the <see cref="INameTransform"/> applicable.
		/// </summary>
		INameTransform NameTransform {
			// The INameTransform maps names between file-system and archive form through
			// TransformFile and TransformDirectory. The factory exposes it so callers can read or
			// replace the transform in use.
			get;
			set;
		}
	}
}
