/*
 * A selectable tile that shows one model's image, name and description inside a ModelPreselect
 * list. A mouse press hands the tile back to its owner, which decides what to highlight.
 * highlight() then recolours the tile. The filename and assistantInfo properties carry data for
 * the owner and are not read here.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixridor_1_3_6.pages.setupassistant
{
    /// <summary>
    /// Interaction logic for modelpreselectitem.xaml
    /// </summary>
    public partial class ModelPreselectItem : UserControl
    {
        private ModelPreselect parent;
     
        public ModelPreselectItem(ModelPreselect parent)
        {
            this.parent = parent;
            InitializeComponent();
        }

        public void setImage(System.Windows.Media.ImageSource image)
        {
            modelImage.Source = image;
        }

        public void setName(string text)
        {
            modelName.Content = text;
        }

        public void setDescription(string text)
        {
            modelDescriptionText.Text = text;
        }

        public void highlight(bool highlight)
        {
            // A highlighted tile gets an orange control background and a pale orange description
            // area; otherwise both are white. The name label reuses the description brush, so it
            // always matches that area.
            Background = new System.Windows.Media.SolidColorBrush(highlight ? System.Windows.Media.Color.FromRgb(0xf2, 0xa8, 0x38) : System.Windows.Media.Colors.White);
            modelDescription.Background = new System.Windows.Media.SolidColorBrush(highlight ? System.Windows.Media.Color.FromRgb(0xff, 0xeb, 0xcc) : System.Windows.Media.Colors.White);
            modelName.Background = modelDescription.Background;
        }

        private void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            parent.highlight(this);
        }

        public string filename { get; set; }
        
        public string assistantInfo { get; set; }
    }
}
