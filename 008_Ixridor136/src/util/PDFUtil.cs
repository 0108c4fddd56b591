/*
 * Opens a file with whatever program the shell associates with it, and reports failures as
 * exceptions whose localized text is looked up in IxridorInterface.dict.
 */
using System;
using System.IO;
using Ixridor_1_3_6;

namespace Ixridor_1_3_6.util
{
    public class PDFUtil
    {
        public static void openPDF(string path)
        {
            if (!File.Exists(path))
            {
                throw new Exception((string)IxridorInterface.dict["MANUAL_OPEN_FAILED_TEXT_PDF_NOTFOUND"]);
            }

            // Any failure to start the process is reported with the no-viewer message, and the
            // original exception is not kept as an inner exception.
            try
            {
                var process = new System.Diagnostics.Process();
                process.StartInfo = new System.Diagnostics.ProcessStartInfo(path);
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.Verb = "Open";
                process.Start();
            }
            catch
            {
                throw new Exception((string)IxridorInterface.dict["MANUAL_OPEN_FAILED_TEXT_NO_ACROBAT"]);
            }
        }
    }
}
