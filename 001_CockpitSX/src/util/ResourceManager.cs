/*
 * Static pass-through that forwards image and text resource lookups by path to the matching UITool
 * methods, which resolve them as pack URIs.
 */
using CockpitSX.util;
using System.Windows;
using System.Windows.Media;

namespace CockpitSX.util
{
    public class ResourceManager
    {
        public static ImageSource getImageResource(string psResourceName)
        {
            return UITool.getImageResource(psResourceName);
        }

        public static string getStringResource(string psResourceName)
        {
            return UITool.getStringResource(psResourceName);
        }
    }
}
