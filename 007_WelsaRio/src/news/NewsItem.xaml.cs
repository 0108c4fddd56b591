/*
 * View for one news entry; NewsPage fills its named parts.
 */
using System.Windows;
using System.Windows.Controls;
	
namespace WelsaRio.news
{
	public partial class NewsItem : UserControl
	{
		public NewsItem()
		{
			this.InitializeComponent();
		}
	}
}
