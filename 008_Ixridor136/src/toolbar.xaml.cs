/*
 * A strip of image buttons in a WPF user control. A left click selects one button and paints its
 * panel white, hovering paints other panels orange, and a right click reports the button through
 * SpecialSelectionChanged along with its image and mouse event. Each button's StackPanel and its
 * first Image share a Tag equal to the button's position, and every handler reads that Tag to find
 * the panel to paint. The images at positions 6 to 9 show modes 1 to 4. Dragging one onto another,
 * once a confirmation dialog is accepted, asks IxridorDevice to copy the source flight mode to the
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Ixridor_1_3_6.component;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.util;

namespace Ixridor_1_3_6
{
    /// <summary>
    /// toolbar with buttons
    /// with events when button is clicked and the toolbar has is selection changed
    /// 
    /// </summary>
    public partial class Toolbar : UserControl
    {
        /// <summary>
        /// -1 means no button is under the pointer; OnEnter sets it and OnLeave resets it to -1.
        /// </summary>
        private int highlightedindex = -1;
        private int selectedindex;
        /// <summary>
        /// Stays -1 until the first right click, then keeps the position of the last right-clicked
        /// button.
        /// </summary>
        private int specialselectedindex = -1;

        /// <summary>
        /// Window-relative point of the last left press; null when no drag can start. OnMouseUp,
        /// OnDrop and the end of a drag reset it to null.
        /// </summary>
        private Point? dragStartPoint = null;
        /// <summary>
        /// True only while DoDragDrop runs in OnMouseMove; OnEnter and OnLeave skip their hover
        /// painting then, so they cannot overwrite the drag highlights.
        /// </summary>
        private bool dragAndDropActive = false;

        /// <summary>
        /// panelList and imageList run in parallel: entry i of each belongs to the button whose Tag
        /// is i.
        /// </summary>
        private List<StackPanel> panelList = new List<StackPanel>();
        private List<Image> imageList = new List<Image>();
        public event EventHandler SelectionChanged;
        public event EventHandler<SpecialEventArgs> SpecialSelectionChanged;
        public event EventHandler SelectionHighlighted;

        /// <summary>
        /// Alpha 0, so an unselected panel shows whatever is behind it.
        /// </summary>
        private SolidColorBrush opaque = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        private SolidColorBrush selected = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        private SolidColorBrush highlighted = new SolidColorBrush(Color.FromArgb(255, 255, 180, 35));
        /// <summary>
        /// The same colour as highlighted at about half opacity (130 of 255), used to mark drop
        /// targets during a drag.
        /// </summary>
        private SolidColorBrush drag_highlighted = new SolidColorBrush(Color.FromArgb(130, 255, 180, 35));
        public class SpecialEventArgs : EventArgs{
            public int selectedID;
            public Image selectedImage;
            public MouseButtonEventArgs mouseEvent;
        }

        public Toolbar()
        {
            InitializeComponent();

            int i = 0;
            // Children that are not StackPanels are skipped and take no index, so the Tags count
            // only buttons; each StackPanel's first child must be an Image or the cast throws.
            foreach(Object o in this.buttonPanel.Children){
                if(o is StackPanel){
                    StackPanel sp = (StackPanel)o;
                    panelList.Add(sp);
                    Image img = (Image)sp.Children[0];
                    imageList.Add(img);
                    panelList[i].Tag = i;
                    imageList[i].Tag = i;
                    i++;
                }
            }

            // No handler can be subscribed yet inside the constructor, so the SelectionChanged
            // raised by select here reaches nobody.
            select(0);
            this.selectMode(3);
        }

        /// <summary>
        /// set Tooltip of each button
        /// The string array contains all labels in ascending order
        /// </summary>
        /// <param name="tooltips"></param>
        public void setToolTip(string[] tooltips)
        {
            int i = 0;
            foreach (StackPanel s in panelList)
            {
                // Entry i goes to panel i, so the array needs at least as many entries as there
                // are panels or the indexing throws; extra entries are ignored.
                s.ToolTip = UITool.createTooltip(tooltips[i], "", "");
                i++;
            }
        }

        /// <summary>
        /// set the image identified by the index to a highlighted image
        /// </summary>
        /// <param name="index"></param>
        public void selectMode(int index)
        {
            // Index 0 is treated as mode 1; any value below 0 or above 4 matches no image, so
            // every mode image is shown in its plain form.
            if (index == 0) index = 1;
            for (int i = 1; i <= 4; i++)
            {
                // Mode i sits at image i+5, and the chosen mode loads the file with an "s" suffix.
                // For index 3, image 8 loads res/menu_mode3s.png, while images 6, 7 and 9 load the
                // plain files.
                this.imageList[i+5].Source = ResourceManager.getImageResource("res/menu_mode" + i + ((index == i) ? "s" : "") + ".png");
            }

        }

        private void select(int index)
        {
            // Exactly one panel ends up white, and the event fires even when the index did not
            // change.
            selectedindex = index;

            for (int i = 0; i < panelList.Count; i++)
            {
                if (i==selectedindex)
                {
                    panelList[i].Background = selected;
                }
                else
                {
                    panelList[i].Background = opaque;
                }
            }

            fireSelectionChanged();
        }

        public int selectedIndex
        {
            get { return selectedindex; }
            set {
                // Setting this property repaints the panels and raises SelectionChanged, just as a
                // left click does.
                select(value);
            }
        }
        public int specialSelectedIndex
        {
            get { return specialselectedindex; }
        }
        public int highlightedIndex
        {
            get { return highlightedindex; }
        }

        public void hideTab(int id, bool hide)
        {
            // Collapsed takes the panel out of the layout instead of leaving a gap.
            panelList[id].Visibility = hide ? Visibility.Collapsed : Visibility.Visible;
        }

        private void OnEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if(!dragAndDropActive){
                int id = (int)((Image)sender).Tag;
                // The selected panel keeps its white background while hovered.
                if (id != selectedindex)
                    panelList[id].Background = highlighted;
                this.highlightedindex = id;
                fireSelectionHighlighted();
            }
            
        }

        private void OnLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!dragAndDropActive)
            {
                int id = (int)((Image)sender).Tag;
                if (id != selectedindex)
                    panelList[id].Background = opaque;
                this.highlightedindex = -1;
                fireSelectionHighlighted();
            }
        }

        private void Image_DragLeave(object sender, DragEventArgs e)
        {
            
        }       

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                int id = (int)((Image)sender).Tag;
                // A left release selects the button; a right release only records and reports it
                // and leaves the selection unchanged.
                select(id);
            }
            else if (e.ChangedButton == MouseButton.Right)
            {
                this.specialselectedindex = (int)((Image)sender).Tag;
                fireSpecialSelectionChanged(this.specialselectedindex, (Image)sender, e);
            }            

            // abort possible drag event
            Mouse.Capture(null);
            dragStartPoint = null;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Capturing the mouse on the pressed image keeps move and up events coming to it
                // after the pointer leaves, so OnMouseMove can measure the drag distance.
                Mouse.Capture((Image)sender);
                dragStartPoint = e.GetPosition(null);
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (dragStartPoint != null)
            {
                Point mousePos = e.GetPosition(null);
                Vector diff = dragStartPoint.Value - mousePos;
                // A drag starts only after the pointer has moved farther than the system minimum
                // drag distance on either axis with the left button still down, so small movements
                // during a click do not start one.
                if (e.LeftButton == MouseButtonState.Pressed &&
                    (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    
                    int id = (int)((Image)sender).Tag;
                    this.panelList[id].Background = highlighted;

                    dragAndDropActive = true; 
                    // The payload under the "flightphase" format is the source Tag, which the drop
                    // handlers read back.
                    DataObject dragData = new DataObject("flightphase", id);
                    // DoDragDrop blocks until the drop ends or is cancelled, so the source panel
                    // is restored and hover painting re-enabled only after that.
                    DragDrop.DoDragDrop(((Image)sender), dragData, DragDropEffects.Copy);
                    dragStartPoint = null;
                    this.panelList[id].Background = opaque;
                    dragAndDropActive = false;
                }         
            }
        }

        private void OnDropEnter(object sender, DragEventArgs e)
        {
            // Data without the flightphase format, or a drop onto the element that started it, is
            // refused.
            if (!e.Data.GetDataPresent("flightphase") || sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void OnDragLeave(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("flightphase"))
            {
                int sourceItem = (int)e.Data.GetData("flightphase");
                int highlightedItem = (int)((Image)sender).Tag;
                // The source panel keeps its drag highlight; only other panels are cleared.
                if (highlightedItem != sourceItem)
                    this.panelList[highlightedItem].Background = opaque;
            }            
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("flightphase"))
            {
                // Subtracting 5 turns Tags 6 to 9 into mode numbers 1 to 4, and the +5 below turns
                // them back into list indices.
                int sourceItem = (int)e.Data.GetData("flightphase") - 5;
                int highlightedItem = (int)((Image)sender).Tag - 5;
                if (sourceItem==highlightedItem)
                {
                    // A drop onto the dragged item itself is refused, and its background is left
                    // as it is.
                    e.Effects = DragDropEffects.None;
                    return;
                }
                this.panelList[highlightedItem+5].Background = drag_highlighted;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }           
            
        }
        /// <summary>
        /// drop event to edit mode
        /// copies from sourceItem to targetItem 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("flightphase"))
            {                
                int sourceItem = (int)e.Data.GetData("flightphase") - 5;
                int targetItem = (int)((Image)sender).Tag - 5;

                QuestionWindow warningWindow = new QuestionWindow();
                // The dialog is placed 160 pixels right of and below the owner window's top-left
                // corner, in screen coordinates.
                Point parentpoint = Window.GetWindow(this).PointToScreen(new Point(0,0));
                warningWindow.Left = parentpoint.X + 160;
                warningWindow.Top = parentpoint.Y + 160;
                warningWindow.Header = (string)FindResource("MODE_COPY_TITLE");
                // The text shows mode numbers: dragging Tag 7 onto Tag 9 fills in 2 for $FROM$ and
                // 4 for $TO$.
                warningWindow.Content = ((string)FindResource("MODE_COPY_TEXT")).Replace("$FROM$", sourceItem.ToString()).Replace("$TO$", targetItem.ToString());
                warningWindow.Owner = System.Windows.Window.GetWindow(this);
                warningWindow.ShowDialog();
                
                // The copy runs only when the dialog is confirmed, but both panels are cleared
                // either way.
                if (warningWindow.WasOK)
                {
                    IxridorDevice.getInstance().copyFlightMode(sourceItem, targetItem);
                }
                

                this.panelList[sourceItem+5].Background = opaque;
                this.panelList[targetItem+5].Background = opaque;
            }
            dragStartPoint = null;
        }

        



        private void fireSelectionChanged()
        {
            // A null delegate means there are no subscribers, and the event is skipped.
            if (this.SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        private void fireSpecialSelectionChanged(int selectedID, Image selectedImage, MouseButtonEventArgs mouseEvent)
        {
            if (this.SpecialSelectionChanged != null)
            {
                SpecialEventArgs spe = new SpecialEventArgs();
                spe.selectedID = selectedID;
                spe.selectedImage = selectedImage;
                spe.mouseEvent = mouseEvent;
                SpecialSelectionChanged(this, spe);
            }
        }

        private void fireSelectionHighlighted()
        {
            if (this.SelectionHighlighted != null)
            {
                SelectionHighlighted(this, EventArgs.Empty);
            }
        }
        
    }
}
