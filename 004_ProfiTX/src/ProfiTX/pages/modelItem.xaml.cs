/*
 * Displays one model as a row with labels for number, name, flags, ID and type, plus edit and
 * delete icons. The properties read and write the labels directly, so the labels are the only
 * store of those values; only Filename is kept in a plain property. The delete icon asks for
 * confirmation, deletes the file and removes the row from its parent StackPanel. The edit icon
 * opens EditModelData for the row's file and number. Hover handlers swap each icon for its
 * highlighted image.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using ProfiTX.util;
using ProfiTX.component;
using System.Windows.Input;

namespace ProfiTX.pages
{ 
    public partial class ModelItem : UserControl
    {
        public ModelItem()
        {
            InitializeComponent();
            this.Resources.MergedDictionaries.Add(ProfiTXInterface.dict);
        }

        #region Event Handler
        private void OnDeleteMouseEnter(object sender, MouseEventArgs e)
        {
            // btnPlay is the delete icon here; enter and leave swap its image.
            btnPlay.Source = ResourceManager.getImageResource("/res/delete_highlight.png");
        }

        private void OnDeleteMouseLeave(object sender, MouseEventArgs e)
        {
            btnPlay.Source = ResourceManager.getImageResource("/res/delete.png");
        }

        private void OnDeleteMouseUp(object sender, MouseButtonEventArgs e)
        {
            QuestionWindow dlg = new QuestionWindow();
            // Places the dialog 160 units right of and below the main window's screen origin, as
            // EditModelData does.
            Point point = Window.GetWindow(ProfiTXInterface.launcher.getMainWindow()).PointToScreen(new Point(0,0));    
            dlg.Left = point.X + 160;
            dlg.Top = point.Y + 160;
            dlg.Header = (String)this.FindResource("MODELEDITOR_DELETE_TITLE");
            // The placeholders $NR$ and $NAME$ in the localized text are replaced with this row's
            // number and name.
            dlg.Content = ((String)this.FindResource("MODELEDITOR_DELETE_TEXT"))
                .Replace("$NR$",Number.ToString()).Replace("$NAME$",Name);
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();
            if (dlg.WasOK)
            {
                try
                {
                    // The row is removed only after File.Delete returns. Any exception from either
                    // step is discarded, leaving the row in place. The cast requires the parent to
                    // be a StackPanel.
                    File.Delete(this.Filename);
                    ((StackPanel)Parent).Children.Remove(this);
                }
                catch { }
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
            // The number is read from its label, so -1 is passed if it was never set.
            EditModelData dlg = new EditModelData(this.Filename, this.Number);
            ProfiTXInterface.mainFrame.switchTo(dlg);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The getter returns an empty string while the label is unset.
        /// </summary>
        public String Name
        {
            get
            {
                if (lblName.Content == null)
                    return "";

                return lblName.Content.ToString();
            }
            // Setting the name rebuilds both icon tooltips, replacing $NAME$ with the new name
            // read back through the getter.
            set
            {
                lblName.Content = value;
                btnPlay.ToolTip = UITool.createTooltip(((String)this.FindResource("MODELEDITOR_TOOLTIP_DELETE")).Replace("$NAME$",Name), "", "");
                btnEdit.ToolTip = UITool.createTooltip(((String)this.FindResource("MODELEDITOR_TOOLTIP_EDIT")).Replace("$NAME$",Name), "", "");
            }
        }

        /// <summary>
        /// Write-only tooltip setters like this one wrap the text with UITool.createTooltip and
        /// pass empty second and third arguments.
        /// </summary>
        public String NameTooltip
        {
            set
            {
                lblName.ToolTip = UITool.createTooltip(value, "", "");
            }
        }

        public String Flags
        {
            get
            {
                if (lblFlags.Content == null)
                    return "";

                return lblFlags.Content.ToString();
            }
            set
            {
                lblFlags.Content = value;
            }
        }

        public String FlagsTooltip
        {
            set
            {
                this.lblFlags.ToolTip = UITool.createTooltip(value, "", "");
            }
        }

        public String ModelID     
        {
            get
            {
                if (lblModelID.Content == null)
                    return "";

                return lblModelID.Content.ToString();
            }
            set
            {
                lblModelID.Content = value;
            }
        }

        public String ModelIDTooltip
        {
            set  
            {
                this.lblModelID.ToolTip = UITool.createTooltip(value, "", "");
            }
        }

        public String Type
        {
            get
            {
                if (lblType.Content == null)
                    return "";

                return lblType.Content.ToString();
            }
            set
            {
                lblType.Content = value;
            }
        }

        public String TypeTooltip
        {
            set
            {
                this.lblType.ToolTip = UITool.createTooltip(value, "", "");
            }
        }

        /// <summary>
        /// Stored as text in the label and parsed back by the getter, which returns -1 for an empty
        /// label; setting 7 stores "7" and reads back 7.
        /// </summary>
        public int Number
        {
            get
            {
                if (lblNumber.Content == null)
                    return -1;

                return Convert.ToInt32(lblNumber.Content.ToString());
            }
            set
            {
                lblNumber.Content = value.ToString();
            }
        }

        public String NumberTooltip
        {
            set
            {
                this.lblNumber.ToolTip = UITool.createTooltip(value, "", "");
            }
        }

        /// <summary>
        /// Shows or hides the edit and delete icons together; Hidden keeps their layout space. The
        /// getter checks only the delete icon, which matches while only this setter changes them.
        /// </summary>
        public bool EditVisible
        {
            set
            {
                this.btnEdit.Visibility = value ? Visibility.Visible : Visibility.Hidden;
                this.btnPlay.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
            get
            {
                return this.btnPlay.Visibility == Visibility.Visible;
            }

        }

        /// <summary>
        /// Path of the model file that delete removes and edit opens.
        /// </summary>
        public String Filename  { get; set;}
        #endregion



    }
}
