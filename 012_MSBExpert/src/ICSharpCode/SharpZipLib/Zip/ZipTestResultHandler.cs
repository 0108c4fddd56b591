using System;

namespace ICSharpCode.SharpZipLib.Zip
{
	/// <summary>
	/// Delegate that receives the status and a message while an archive is tested.
	/// </summary>
	public delegate void ZipTestResultHandler (TestStatus status, string message);
}
