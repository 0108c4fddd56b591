/*
 * One captioned text row in the model data editor: Description is the caption label, and Value is
 * the text box's contents.
 */
using System.Windows;
using System.Windows.Controls;

namespace CockpitSX.pages.modeleditor
{
    /// <summary>
    /// Interaction logic for EditModelDataItem.xaml
    /// </summary>
    public partial class EditModelDataItem : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Registered as an attached property named Description with the default "def". Its
        /// callback copies each new value into the label through the Description property. Setting
        /// Description in code writes the label only and leaves this property's value unchanged.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty =
        DependencyProperty.RegisterAttached("Description", typeof(string), typeof(EditModelDataItem),

        new FrameworkPropertyMetadata("def", new PropertyChangedCallback(OnDescriptionChanged)));

        public EditModelDataItem()
        {
            this.InitializeComponent();
        }

        private static void OnDescriptionChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((EditModelDataItem)source).Description = (string)e.NewValue;
        }

        public string Description
        {
            get { return this.lblDescription.Content.ToString(); }
            set { this.lblDescription.Content = value; }
        }

        public string Value
        {
            get { return this.tbValue.Text; }
            set { this.tbValue.Text = value; }
        }
    }
}
