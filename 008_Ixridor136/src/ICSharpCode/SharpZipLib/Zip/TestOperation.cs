/*
 * Declares the stages that are reported while an archive is being tested, from initialisation to
 * completion.
 */
namespace ICSharpCode.SharpZipLib.Zip
{
    #region Enumerations

    public enum TestOperation
    {
        Initialising,
        EntryHeader,
        EntryData,
        EntryComplete,
        MiscellaneousTests,
        Complete
    }
    #endregion Enumerations
}
