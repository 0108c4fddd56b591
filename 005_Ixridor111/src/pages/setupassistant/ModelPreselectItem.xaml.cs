using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixridor_1_1_1.pages.setupassistant {
    public partial class ModelPreselectItem : UserControl {
        
        private ModelPreselect parent;

        public ModelPreselectItem(ModelPreselect parent) {
            this.parent = parent;
            InitializeComponent();
        }

        public string filename { get; set; }

        public void setImage(ImageSource image) {
            modelImage.Source = image;
        }

        public void setName(string text) {
            modelName.Content = text;
        }

        public void setDescription(string text) {
            modelDescriptionText.Text = text;
        }

        public void highlight(bool highlight) {
            this.Background = new SolidColorBrush(highlight ? Color.FromRgb(242, 168, 56) : Colors.White);
            modelDescription.Background = new SolidColorBrush(highlight ? Color.FromRgb(255, 235, 204) : Colors.White);
            modelName.Background = modelDescription.Background;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e) {
            parent.highlight(this);
        }
    }
}
