using System;
using System.IO;
using PdfSharp.Fonts;

namespace Ixridor_1_3_6.util
{
    /// <summary>
    /// Fonts of the PDF report. Under Windows PDFsharp takes the Windows fonts (Verdana); elsewhere
    /// every family is drawn with DejaVu Sans from the system's font folder, italic simulated.
    /// </summary>
    class PDFFontResolver : IFontResolver
    {
        private const string FOLDER = "/usr/share/fonts/truetype/dejavu/";

        public static void register()
        {
            if (GlobalFontSettings.FontResolver != null || GlobalFontSettings.UseWindowsFontsUnderWindows)
            {
                return;
            }
            if (OperatingSystem.IsWindows())
            {
                GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            }
            else
            {
                GlobalFontSettings.FontResolver = new PDFFontResolver();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            return new FontResolverInfo(bold ? "DejaVuSans-Bold" : "DejaVuSans", false, italic);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(FOLDER + faceName + ".ttf");
        }
    }
}
