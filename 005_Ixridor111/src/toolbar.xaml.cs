/*
 * Drives a toolbar of image buttons. Each StackPanel child of buttonPanel gets its position as
 * Tag, and the mouse handlers turn that index into a selection, a hover highlight or a right-click
 * request, each reported through an event. Panels 5 to 8 carry mode icons: selectMode swaps their
 * images, and dragging one onto another asks for confirmation and copies one mode to the other on
 * the device. A mouse-down capture, the stored drag start point and the dragAndDropActive flag
 * together decide when a click becomes a drag, and they keep hover colouring out of the way while
 * dragging.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Input;
using Ixridor_1_1_1.util;
using Ixridor_1_1_1.component;
using Ixridor_1_1_1.communication;

namespace Ixridor_1_1_1
{
    /// <summary>
    /// Interaction logic for Toolbar.xaml
    /// </summary>
    public partial class Toolbar : UserControl
    {
        /// <summary>
        /// Parallel lists: the panel at each index and its first child image share that index,
        /// which is also both elements' Tag.
        /// </summary>
        private List<StackPanel> panelList = new List<StackPanel>();
        private List<Image> imageList = new List<Image>();

        /// <summary>
        /// Index of the clicked panel; highlightedindex and specialselectedindex use -1 for none.
        /// </summary>
        private int selectedindex;
        private int highlightedindex = -1;
        private int specialselectedindex = -1;

        /// <summary>
        /// Background brushes: alpha 0 leaves a panel transparent, white marks the selection,
        /// orange marks hover, and the half-transparent orange marks a drop target.
        /// </summary>
        private SolidColorBrush opaque = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        private SolidColorBrush selected = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        private SolidColorBrush highlighted = new SolidColorBrush(Color.FromArgb(255, 255, 180, 35));
        private SolidColorBrush drag_highlighted = new SolidColorBrush(Color.FromArgb(130, 255, 180, 35));

        public Toolbar()
        {
            InitializeComponent();

            int count = 0;
            // Children that are not StackPanels are skipped, so count numbers only the panels;
            // each panel's first child must be an Image or the cast throws.
            foreach (UIElement element in buttonPanel.Children)
            {
                if (element is StackPanel)
                {
                    StackPanel panel = (StackPanel)element;
                    Image image = (Image)panel.Children[0];

                    panelList.Add(panel);
                    imageList.Add(image);

                    panelList[count].Tag = count;
                    imageList[count].Tag = count;

                    count++;
                }
            }

            // No handlers can be attached yet during construction, so select only paints panel 0
            // and raises nothing; selectMode(3) gives mode 3's icon the selected look.
            select(0);
            selectMode(3);
        }

        public event EventHandler SelectionChanged;

        public event EventHandler<SpecialEventArgs> SpecialSelectionChanged;

        public event EventHandler SelectionHighlighted;

        /// <summary>
        /// Tooltips are matched to panels by position, so the array needs at least one entry per
        /// panel or indexing throws.
        /// </summary>
        public void setToolTip(string[] tooltips)
        {
            int count = 0;
            foreach (StackPanel p in panelList)
            {
                p.ToolTip = UITool.createTooltip(tooltips[count]);
                count++;
            }
        }
        /// <summary>
        /// Mode numbers 1 to 4 map to images 5 to 8, and the matching one gets the "s" icon:
        /// selectMode(2) loads "res/menu_mode2s.png" for image 6 and plain icons for the rest.
        /// Index 0 is treated as 1, and a value above 4 leaves all four plain.
        /// </summary>
        public void selectMode(int index)
        {
            if (index == 0)
            {
                index = 1;
            }
            for (int i = 1; i <= 4; i++)
            {
                imageList[i + 4].Source = ResourceManager.getImageResource("res/menu_mode" + i + (index == i ? "s" : "") + ".png");
            }
        }

        /// <summary>
        /// Repaints every panel, white for the chosen index and transparent for the rest, then
        /// raises SelectionChanged even if the index did not change.
        /// </summary>
        private void select(int index)
        {
            selectedindex = index;
            for (int i = 0; i < panelList.Count; i++)
            {
                if (i == selectedindex)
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

        /// <summary>
        /// Hover is ignored during a drag so the drag colouring stays. The selected panel keeps its
        /// white background but still becomes the highlighted index.
        /// </summary>
        private void OnEnter(object sender, MouseEventArgs e)
        {
            if (!dragAndDropActive)
            {
                Image image = (Image)sender;
                int index = (int)image.Tag;
                if (index != selectedindex)
                {
                    panelList[index].Background = highlighted;
                }
                highlightedindex = index;
                fireSelectionHighlighted();
            }
        }

        /// <summary>
        /// Mirrors OnEnter: restores the transparent background unless the panel is selected, and
        /// resets highlightedindex to -1.
        /// </summary>
        private void OnLeave(object sender, MouseEventArgs e)
        {
            if (!dragAndDropActive)
            {
                Image image = (Image)sender;
                int index = (int)image.Tag;
                if (index != selectedindex)
                {
                    panelList[index].Background = opaque;
                }
                highlightedindex = -1;
                fireSelectionHighlighted();
            }
        }


        /// <summary>
        /// The left button selects. The right button records the index and raises
        /// SpecialSelectionChanged with the image and the mouse event. Either way, capture is
        /// released and any pending drag start is cleared.
        /// </summary>
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                Image image = (Image)sender;
                int index = (int)image.Tag;
                select(index);
            }
            else if (e.ChangedButton == MouseButton.Right)
            {
                specialselectedindex = (int)((Image)sender).Tag;
                fireSpecialSelectionChanged(specialselectedindex, (Image)sender, e);
            }
            Mouse.Capture(null);
            dragStartPoint = null;
        }

        /// <summary>
        /// Set by a left press and cleared on release or when a drag ends; while it is null, no
        /// drag can start.
        /// </summary>
        Point? dragStartPoint = null;

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Capturing keeps move and up events going to this image even after the pointer
                // leaves it; the start point is kept in window coordinates for the drag distance
                // test.
                Mouse.Capture((Image)sender);

                dragStartPoint = new Point?(e.GetPosition(null));
            }
        }

        private bool dragAndDropActive = false;

        /// <summary>
        /// Once the pointer has moved past the system drag thresholds from the stored start, the
        /// panel is highlighted and a drag starts, carrying the panel's index under the
        /// "flightphase" format.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (dragStartPoint.HasValue)
            {
                Point position = e.GetPosition(null);
                Vector diff = dragStartPoint.Value - position;
                if (e.LeftButton == MouseButtonState.Pressed &&
                    Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    Image image = (Image)sender;
                    int index = (int)image.Tag;

                    panelList[index].Background = highlighted;

                    dragAndDropActive = true;

                    DataObject dragData = new DataObject("flightphase", index);

                    // DoDragDrop blocks until the drop finishes or is cancelled, so the clean-up
                    // below runs only afterwards; the flag set just before keeps OnEnter and
                    // OnLeave from repainting in the meantime.
                    DragDrop.DoDragDrop(image, dragData, DragDropEffects.Copy);

                    dragStartPoint = null;

                    panelList[index].Background = opaque;

                    dragAndDropActive = false;
                }
            }
        }


        private void OnDropEnter(object sender, DragEventArgs e)
        {
            // Refuses data without the "flightphase" format and drops onto the element the drag
            // came from.
            if (!e.Data.GetDataPresent("flightphase") || sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Clears the drop-target tint when the pointer leaves, except on the source panel, which
        /// keeps its drag highlight.
        /// </summary>
        private void OnDragLeave(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("flightphase"))
            {
                int fromindex = (int)e.Data.GetData("flightphase");

                Image image = (Image)sender;
                int index = (int)image.Tag;

                if (index != fromindex)
                {
                    panelList[index].Background = opaque;

                }
            }

        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("flightphase"))
            {
                // Both indices are shifted down by 4 into mode numbers, so tag 6 becomes mode 2.
                // The same mode refuses the drop; any other mode tints its panel, at index + 4, as
                // a drop target.
                int fromindex = (int)e.Data.GetData("flightphase") - 4;

                Image image = (Image)sender;
                int index = (int)image.Tag - 4;



              
                if (fromindex == index)
                {
                    e.Effects = DragDropEffects.None;
                }
                else
                {
                    panelList[index + 4].Background = drag_highlighted;
                }
            }
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("flightphase"))
            {
                // Uses the same shift as OnDragOver, so dragging image 5 onto image 7 asks to copy
                // mode 1 to mode 3.
                int fromindex = (int)e.Data.GetData("flightphase") - 4;

                Image image = (Image)sender;
                int index = (int)image.Tag - 4;

                QuestionWindow questionWindow = new QuestionWindow();

                // The modal question window is placed 160 units right of and below the owning
                // window's top-left screen point, and its text gets the two mode numbers in place
                // of $FROM$ and $TO$.
                Point pt = Window.GetWindow(this).PointToScreen(new Point(0, 0));

                questionWindow.Left = pt.X+160;
                questionWindow.Top = pt.Y+160;
                questionWindow.Header = (string)this.FindResource("MODE_COPY_TITLE");
                questionWindow.Content = ((string)this.FindResource("MODE_COPY_TEXT")).Replace("$FROM$", "" + (fromindex)).Replace("$TO$", ""+ (index));
                questionWindow.Owner = Window.GetWindow(this);
                questionWindow.ShowDialog();

                // The copy runs only on confirmation; both panels are cleared either way.
                if (questionWindow.WasOK)
                {                    
                    IxridorDevice.getInstance().copyFlightMode(fromindex, index);
                }

                panelList[fromindex + 4].Background = opaque;
                panelList[index + 4].Background = opaque;                                         
            }

            // Resets the start point so a later move does not start another drag.
            dragStartPoint = null;
        }



        /// <summary>
        /// Each raiser checks for subscribers first, so it does nothing when none are attached.
        /// </summary>
        private void fireSelectionChanged()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        private void fireSpecialSelectionChanged(int selectedID, Image selectedImage, MouseButtonEventArgs mouseEvent)
        {
            if (SpecialSelectionChanged != null)
            {
                SpecialEventArgs args = new SpecialEventArgs();
                args.selectedID = selectedID;
                args.selectedImage = selectedImage;
                args.mouseEvent = mouseEvent;
                SpecialSelectionChanged(this, args);
            }
        }

        private void fireSelectionHighlighted()
        {
            if (SelectionHighlighted != null)
            {
                SelectionHighlighted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Setting goes through select, so it repaints the panels and raises SelectionChanged.
        /// </summary>
        public int selectedIndex
        {
            get
            {
                return selectedindex;
            }
            set
            {
                select(value);
            }
        }

        /// <summary>
        /// Last right-clicked index, which stays -1 until the first right-click.
        /// </summary>
        public int specialSelectedIndex
        {
            get
            {
                return specialselectedindex;
            }
        }

        public int highlightedIndex
        {
            get
            {
                return highlightedindex;
            }
        }

        /// <summary>
        /// Payload of SpecialSelectionChanged: the right-clicked index, its image and the mouse
        /// event that triggered it.
        /// </summary>
        public class SpecialEventArgs : EventArgs
        {
            public int selectedID;
            public Image selectedImage;
            public MouseButtonEventArgs mouseEvent;
        }

        private void Image_DragLeave(object sender, DragEventArgs e)
        {

        }

    }
}
