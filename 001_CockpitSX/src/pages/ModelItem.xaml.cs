/*
 * Shows one model file as a row with its number, name, type and link id, plus delete and edit
 * icons that swap to highlighted images under the pointer. Delete asks for confirmation, removes
 * the file and then takes the row out of its parent panel. Edit opens an EditModelData page for
 * the file. The properties write straight into the labels, so they read back what is displayed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CockpitSX.component;
using CockpitSX.util;
using Launcher;

namespace CockpitSX.pages
{
    /// <summary>
    /// Interaction logic for ModelItem.xaml
    /// </summary>
    public partial class ModelItem : System.Windows.Controls.UserControl
    {

        public ModelItem()
        {
            this.InitializeComponent();
            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);
            // The edit icon starts hidden and appears only when EditVisible is set to true.
            btnEdit.Visibility = Visibility.Hidden;
        }

        private void OnDeleteMouseEnter(object sender, MouseEventArgs e)
        {
            // btnPlay is the delete icon; the Play name does not match its role here.
            btnPlay.Source = ResourceManager.getImageResource("/res/delete_highlight.png");
        }

        private void OnDeleteMouseLeave(object sender, MouseEventArgs e)
        {
            btnPlay.Source = ResourceManager.getImageResource("/res/delete.png");
        }

        private void OnDeleteMouseUp(object sender, MouseButtonEventArgs e)
        {
            QuestionWindow dialog = new QuestionWindow();
            Point matrix = Window.GetWindow(CockpitSXInterface.launcher.getMainWindow()).PointToScreen(new Point(0, 0));
            dialog.Left = matrix.X + 160;
            dialog.Top = matrix.Y + 160;

            dialog.Header = (string)this.FindResource("MODELEDITOR_DELETE_TITLE");
            // $NR$ and $NAME$ in the localized text are replaced with this row's number and name.
            dialog.Content = ((string)FindResource("MODELEDITOR_DELETE_TEXT")).Replace("$NR$", Number.ToString()).Replace("$NAME$", Name); ;
            dialog.Owner = Window.GetWindow(this);
            dialog.ShowDialog();
            if (dialog.WasOK) {
                // If File.Delete throws, the removal is skipped and the exception is dropped, so
                // the row stays listed. The parent must be a StackPanel for the cast to succeed.
                try {
                    File.Delete(Filename);
                    ((StackPanel)this.Parent).Children.Remove(this);
                } catch { }
            }
        }


        private void OnEditMouseEnter(object sender, MouseEventArgs e)
        {
            btnEdit.Source = ResourceManager.getImageResource("/res/edit_highlight.png");
        }

        private void OnEditMouseLeave(object sender, MouseEventArgs e)
        {
            btnEdit.Source = ResourceManager.getImageResource("/res/edit.png");
        }

        private void OnEditMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The number is passed along only for display on the edit page.
            EditModelData easy = new EditModelData(Filename, Number);
            CockpitSXInterface.mainFrame.switchTo(easy);
        }




        public string Name
        {
            get { return this.lblName.Content.ToString(); }
            // Both tooltips read Name after the label is set, so they contain the new name.
            set { this.lblName.Content = value;
            btnPlay.ToolTip = UITool.createTooltip(((string)FindResource("MODELEDITOR_TOOLTIP_DELETE")).Replace("$NAME$", Name));
            btnEdit.ToolTip = UITool.createTooltip(((string)FindResource("MODELEDITOR_TOOLTIP_EDIT")).Replace("$NAME$", Name));
            }
        }

        public string ModelID
        {
            get { return this.lblModelID.Content.ToString(); }
            set { this.lblModelID.Content = value; }
        }

        public string ModelIDTooltip
        {
            set
            {
                this.lblModelID.ToolTip = UITool.createTooltip(value);
            }
        }

        public string Type
        {
            get { return this.lblType.Content.ToString(); }
            set { this.lblType.Content = value; }
        }

        public int Number
        {
            // Parsed back from the label text, so it throws if the label does not hold a whole
            // number.
            get { return Convert.ToInt32(this.lblNumber.Content.ToString()); }
            set { this.lblNumber.Content = value.ToString(); }
        }

        public Boolean EditVisible
        {
            // Reads only the delete icon's visibility; the setter keeps both icons in step.
            get { return btnPlay.Visibility == Visibility.Visible; }
            set { 
                btnEdit.Visibility = value ? Visibility.Visible : Visibility.Hidden;
                btnPlay.Visibility = value ? Visibility.Visible : Visibility.Hidden; 
            }
        }

        public String Filename
        {
            get;
            set;
        }
        
    }
}
