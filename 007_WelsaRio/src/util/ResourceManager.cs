/*
 * Forwards image, bitmap and text lookups unchanged to UITool, which reads them as pack-URI
 * resources of the assembly named in UITool.ASSEMBLYNAME.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WelsaRio.util
{
    public class ResourceManager {
		public static ImageSource getImageResource(string psResourceName) {
			return UITool.getImageResource(psResourceName);
		}
        public static BitmapSource getBitmapResource(string psResourceName) {
			return UITool.getBitmapResource(psResourceName);
        }
        public static string getStringResource(string psResourceName) {
			return UITool.getStringResource(psResourceName);
        }
    }
}
