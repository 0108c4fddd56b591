/*
 * Holds the program's numeric version, shown by the about dialog.
 */
namespace WelsaRio
{
    public class Version
    {
        public Version()
        {
        }

        public static int VERSION = 555;
    }
}
