/*
 * Declares the event-handler delegates for directory and file scanning, completion, failures and
 * general progress, plus interfaces that transform file and directory names and test whether a
 * name matches a filter.
 */
namespace ICSharpCode.SharpZipLib.Core
{
    public delegate void ProcessDirectoryHandler(object sender, DirectoryEventArgs e);
    public delegate void ProcessFileHandler(object sender, ScanEventArgs e);
    public delegate void CompletedFileHandler(object sender, ScanEventArgs e);
    public delegate void DirectoryFailureHandler(object sender, ScanFailureEventArgs e);
    public delegate void FileFailureHandler(object sender, ScanFailureEventArgs e);

    public delegate void ProgressHandler(object sender, ProgressEventArgs e);

    public interface INameTransform
    {
        string TransformFile(string name);

        string TransformDirectory(string name);
    }

    public interface IScanFilter
    {
        bool IsMatch(string name);
    }
}
