/*
 * Adapts the audio conversion control to the page interface and offers it only as the easy page;
 * the expert page and the sidebar are null.
 */
using System.Windows;
using System.Windows.Controls;
using NAudio.Wave;

using ProfiTX.pages;
using ProfiTX.component;
using ProfiTX.util;
using ProfiTX.util.audio;

namespace ProfiTX.pages
{
    public class AudioConvertPage : PageInterface
    {
    	public static PageSwitchInterface pageSwitch;
    	private AudioConvert audio;

        public AudioConvertPage(PageSwitchInterface pageSwitch)
        {
    		// Each new instance overwrites this static field, so it holds the switch that was
    		// passed last.
    		AudioConvertPage.pageSwitch = pageSwitch;
            audio = new AudioConvert(pageSwitch);
        }

        public string getName()
        {
            return StringResource.getResourceString("PAGE_AUDIOEDIT");
        }

        public UserControl getEasyPage()
        {
            return audio;
        }

        public UserControl getExpertPage()
        {
            return null;
        }

        public UserControl getSidebar()
        {
            return null;
        }
    }
}
