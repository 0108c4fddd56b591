/*
 * Row with a label and a text box: Description sets the label text and Value reads or writes the
 * box.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ProfiTX.pages.modeleditor
{
    public partial class EditModelDataItem : UserControl
    {
        /// <summary>
        /// Registered under the name Description with the default "def". Changes are copied into
        /// the label by OnDescriptionChanged, while the CLR Description property writes the label
        /// directly and leaves this property untouched.
        /// </summary>
        public static readonly DependencyProperty InputNameProperty =
            DependencyProperty.RegisterAttached("Description",
            typeof(String), typeof(EditModelDataItem),
            new FrameworkPropertyMetadata("def", OnDescriptionChanged));

        private static void OnDescriptionChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            // Изменение значения зависимого свойства
            ((EditModelDataItem)source).Description = (String)e.NewValue;
        }

        public EditModelDataItem()
        {
            InitializeComponent();
        }

        public String Description
        {
            get
            {
                return lblDescription.Content.ToString();
            }
            set
            {
                lblDescription.Content = value;
            }
        }

        /// <summary>
        /// Reads and writes the text box directly, so EditModelData saves whatever text the box
        /// currently holds.
        /// </summary>
        public String Value
        {
            get
            {
                return tbValue.Text;
            }
            set
            {
                tbValue.Text = value;
            }
        }
    }
}
