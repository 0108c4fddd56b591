/*
 * Declares archive storage with a Safe or Direct update mode and methods yielding temporary,
 * final, copied or directly updatable streams.
 */
using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
    public enum FileUpdateMode
    {
        Safe,
        Direct
    }

    public interface IArchiveStorage
    {
        FileUpdateMode UpdateMode { get; }

        Stream GetTemporaryOutput();

        Stream ConvertTemporaryToFinal();

        Stream MakeTemporaryCopy(Stream stream);

        Stream OpenForDirectUpdate(Stream stream);

        void Dispose();
    }
}
