/*
 * Declares zip-wide enumerations for compression method, Zip64 use and test strategy, the callback
 * for test results, and two interfaces that supply entry data as a stream, either per entry and
 * name or with no arguments.
 */
using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
    #region Enumerations

    /// <summary>
    /// Values match the method codes of the ZIP format, so they cannot be renumbered freely.
    /// </summary>
    public enum CompressionMethod
    {
        Stored = 0,
        Deflated = 8,
        Deflate64 = 9,
        BZip2 = 12,
        WinZipAES = 99
    }

    public delegate void ZipTestResultHandler(TestStatus status, string message);

    public enum UseZip64
    {
        Off = 0,
        On = 1,
        Dynamic = 2
    }

    public enum TestStrategy
    {
        FindFirstError,
        FindAllErrors
    }
    #endregion Enumerations

    #region Delegates

    public interface IDynamicDataSource
    {
        Stream GetSource(ZipEntry entry, string name);
    }

    public interface IStaticDataSource
    {
        Stream GetSource();
    }
    #endregion Delegates
}
