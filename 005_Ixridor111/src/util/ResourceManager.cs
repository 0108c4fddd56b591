/*
 * Passes image, bitmap and text resource requests unchanged to UITool, which builds pack URIs from
 * the current assembly name and loads the resource.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Ixridor_1_1_1.util
{
    public class ResourceManager
    {
        public static ImageSource getImageResource(string psResourceName)
        {
            return UITool.getImageResource(psResourceName);
        }

        public static BitmapSource getBitmapResource(string psResourceName)
        {
            return UITool.getBitmapResource(psResourceName);
        }

        public static string getStringResource(string psResourceName)
        {
            return UITool.getStringResource(psResourceName);
        }
    }
}
