/*
 * Shows the flaps page as a vertical list: a base-settings header at child index 0, then phase
 * items for phases 1 to 4 at indices 1 to 4. A child's index equals the phase number. select and
 * getSelected keep exactly one entry highlighted and report its index, and SelectionChange tells
 * listeners about user-driven changes. Device status marks the phase matching flaps_mode as
 * active. A configuration change hides phases 2 to 4 when the flaps phase switch setting is 3.
 * Phase items can also be dragged onto one another to copy one phase's settings to another after
 * confirmation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using Ixridor_1_3_6.util;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using Ixridor_1_3_6.communication;
using Ixridor_1_3_6.component;
using System.Windows.Threading;
using Ixridor_1_3_6.communication.messages;

namespace Ixridor_1_3_6.pages.flaps
{
    /// <summary>
    /// Interaction logic for FlapsPanel.xaml
    /// </summary>
    public partial class FlapsPanel : UserControl
    {
        public PageSwitchInterface pageswitch;

        public FlapsPanel(PageSwitchInterface pageswitch)
        {
            this.pageswitch = pageswitch;
            InitializeComponent();

            if (IxridorInterface.dict != null)
            {
                this.Resources.MergedDictionaries.Add(IxridorInterface.dict);
            }

            // The add order fixes the index scheme that select, getSelected and onStatusData
            // depend on.
            contentPanel.Children.Add(new FlapsSettings());

            for (int i = 1; i < 1+4; i++)
            {
                contentPanel.Children.Add(new FlapsPhaseItem(i));
            }
            
            // The initial selection is the base settings. It is made before the device handlers
            // are attached.
            select(0);

            // Both device handlers post their work to the Dispatcher, so the UI is touched on its
            // own thread whichever thread raises these events.
            IxridorDevice.getInstance().StatusDataAvailable += new EventHandler(onStatusData);
            IxridorDevice.getInstance().SystemConfigChanged += new EventHandler(onSettingsChanged);
        }

        /// <summary>
        /// The sel argument is a child index: 0 for the base settings, 1 to 4 for phases. Every
        /// entry is updated, so any previous selection is cleared. With noEvent set, the change is
        /// applied silently.
        /// </summary>
        public void select(int sel, bool noEvent=false)
        {
            for(int i=0; i<contentPanel.Children.Count; i++)
            {
                if (contentPanel.Children[i] is FlapsSettings)
                {
                    ((FlapsSettings)contentPanel.Children[i]).setSelected(i == sel);
                }
                if (contentPanel.Children[i] is FlapsPhaseItem)
                {
                    ((FlapsPhaseItem)contentPanel.Children[i]).setSelected(i == sel);
                }
            }

            if (!noEvent)
            {
                if (SelectionChange != null)
                {
                    // The event is queued at ApplicationIdle priority rather than raised inline,
                    // so listeners run after pending layout and input work.
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        SelectionChange(this, new EventArgs());
                    }), DispatcherPriority.ApplicationIdle);
                }
            }
        }

        /// <summary>
        /// This returns the index of the first selected entry. It returns 0 when none is selected,
        /// which cannot be told apart from the base settings being selected.
        /// </summary>
        public int getSelected()
        {
            for (int i = 0; i < contentPanel.Children.Count; i++)
            {
                if (contentPanel.Children[i] is FlapsSettings && ((FlapsSettings)contentPanel.Children[i]).isSelected())
                {
                    return i;
                }
                if (contentPanel.Children[i] is FlapsPhaseItem && ((FlapsPhaseItem)contentPanel.Children[i]).isSelected())
                {
                    return i;
                }
            }

            return 0;
        }


        public void onStatusData(object sender, EventArgs args)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                StatusMessage msg = IxridorDevice.getInstance().statusData;

                if (msg != null)
                {
                    for (int i = 0; i < contentPanel.Children.Count; i++)
                    {
                        if (contentPanel.Children[i] is FlapsPhaseItem)
                        {
                            ((FlapsPhaseItem)contentPanel.Children[i]).setActive(msg.flaps_mode == i);
                        }
                    }
                }
            }));
        }

        public void onSettingsChanged(object sender, EventArgs args)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // A flaps_phase_switch value of 3 counts as assisted flaps, and any other value as
                // normal.
                long assistedFlaps = (IxridorDevice.getInstance().getConfigValue("system.flaps_phase_switch") == 3) ? 1 : 0;
                int flapsIndx = 0;
                           
                for (int i = 0; i < contentPanel.Children.Count; i++)
                {
                    if (contentPanel.Children[i] is FlapsPhaseItem)
                    {
                        // flapsIndx counts phase items only, so the first phase item is always
                        // left as it is and only phases 2 to 4 are hidden or shown.
                        if(flapsIndx>0)
                            contentPanel.Children[i].Visibility = ((assistedFlaps==1) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible);

                        flapsIndx++;
                    }
                }

                // If a hidden phase was selected, the selection moves to phase 1 without raising
                // SelectionChange.
                if (assistedFlaps==1 && getSelected() > 1)
                {
                    select(1, true);
                }
            }));
        }     

        public event EventHandler SelectionChange;

        /// <summary>
        /// Base-settings header. It shares the phase items' highlight colour but has no drag
        /// support.
        /// </summary>
        class FlapsSettings : Grid
        {
            bool selected;

            public FlapsSettings()
            {
                this.Margin = new Thickness(0, 2, 0, 5);

                TextBlock headerBlock = new TextBlock(new Bold(new Run(" " + StringResource.getResourceString("FLAPS_BASECONFIG"))));
                headerBlock.TextWrapping = TextWrapping.Wrap;
                headerBlock.FontSize = 14.4;
                headerBlock.Padding = new Thickness(5, 3, 0, 5);
                headerBlock.MouseDown += new System.Windows.Input.MouseButtonEventHandler(onMouseDown);

                Children.Add(headerBlock);

                this.Background = new SolidColorBrush(Color.FromRgb(230, 230, 230));

                MouseEnter += new System.Windows.Input.MouseEventHandler(onMouseEnter);
                MouseLeave += new System.Windows.Input.MouseEventHandler(onMouseLeave);
                MouseDown += new System.Windows.Input.MouseButtonEventHandler(onMouseDown);
            }

            /// <summary>
            /// The double cast requires this grid to sit in a StackPanel that is the direct child
            /// of a FlapsPanel. Any other parent makes the cast throw.
            /// </summary>
            public void onMouseDown(object sender, System.Windows.Input.MouseEventArgs args)
            {
                ((FlapsPanel)((StackPanel)this.Parent).Parent).select(0);
            }

            public void onMouseEnter(object sender, System.Windows.Input.MouseEventArgs args)
            {
                this.Background = new SolidColorBrush(Color.FromArgb(255, 255, 180, 35));
            }

            public void onMouseLeave(object sender, System.Windows.Input.MouseEventArgs args)
            {
                if (!selected)
                {
                    this.Background = new SolidColorBrush(Color.FromRgb(230, 230, 230));
                }
            }

            /// <summary>
            /// Selection reuses the hover handlers: selecting applies the hover colour, and
            /// deselecting restores grey because selected is already false by then.
            /// </summary>
            public void setSelected(bool selected)
            {
                this.selected = selected;

                if (selected)
                {
                    onMouseEnter(null, null);
                }
                else
                {
                    onMouseLeave(null, null);
                }
            }

            public bool isSelected()
            {
                return selected;
            }
        }

        /// <summary>
        /// One flaps phase entry. The header text block carries the selection and hover colour. The
        /// grid's own background turns black while the phase is active, and the header's 3-pixel
        /// right margin leaves a strip of that background visible. The entry is both a drag source
        /// and a drop target for copying phases.
        /// </summary>
        class FlapsPhaseItem : Grid
        {
            /// <summary>
            /// This holds the press position in screen-independent window coordinates, and is null
            /// when no left press is pending. A drag can only start while it is set.
            /// </summary>
            Point? dragStartPoint = null;
            /// <summary>
            /// While a drag is running, hover handlers leave the background alone so the drag
            /// colouring isn't overwritten.
            /// </summary>
            bool dragAndDropActive = false;

            SolidColorBrush bg_opaque = new SolidColorBrush(Color.FromArgb(255, 230, 230, 230));
            SolidColorBrush bg_selected = new SolidColorBrush(Color.FromArgb(255, 255, 180, 35));
            SolidColorBrush bg_highlighted = new SolidColorBrush(Color.FromArgb(255, 255, 180, 35));
            SolidColorBrush bg_drag_highlighted = new SolidColorBrush(Color.FromArgb(255, 255, 211, 119));

            TextBlock headerBlock;

            int flapsPhase;
            bool selected=false;
            bool active = false;

            public FlapsPhaseItem(int flaps)
            {
                flapsPhase = flaps;

                this.Margin = new Thickness(0, 2, 0, 0);
                this.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

                headerBlock = new TextBlock(new Bold(new Run(" " + StringResource.getString("FLAPS_PHASELABEL_" + flaps) + " ")));                
                headerBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                headerBlock.TextWrapping = TextWrapping.Wrap;
                headerBlock.FontSize = 14.4;
                headerBlock.Margin = new Thickness(0, 0, 3, 0);
                headerBlock.Padding = new Thickness(5, 3, 0, 5);
                headerBlock.MouseDown += new System.Windows.Input.MouseButtonEventHandler(onMouseDown);
                headerBlock.Background = new SolidColorBrush(Color.FromRgb(230, 230, 230));                

                Children.Add(headerBlock);

                MouseEnter += new System.Windows.Input.MouseEventHandler(onMouseEnter);
                MouseLeave += new System.Windows.Input.MouseEventHandler(onMouseLeave);
                MouseDown += new System.Windows.Input.MouseButtonEventHandler(onMouseDown);
                MouseUp += new System.Windows.Input.MouseButtonEventHandler(onMouseUp);
                MouseMove += new System.Windows.Input.MouseEventHandler(onMouseMove);
                
                Drop += new DragEventHandler(OnDrop);
                DragEnter += new DragEventHandler(OnDropEnter);
                DragOver += new DragEventHandler(OnDragOver);
                DragLeave += new DragEventHandler(OnDragLeave);
                AllowDrop = true;
            }

            /// <summary>
            /// A left-button release selects this phase. Both the mouse capture and the pending
            /// press position are released on any button.
            /// </summary>
            public void onMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs args)
            {
                if (args.ChangedButton == MouseButton.Left)
                {
                    ((FlapsPanel)((StackPanel)this.Parent).Parent).select(flapsPhase);
                }
                Mouse.Capture(null);
                dragStartPoint = null;
            }

            public void onMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs args)
            {
                if (args.ChangedButton == MouseButton.Left)
                {
                    // The mouse is captured so that moves and the release still reach this item
                    // after the pointer leaves it.
                    Mouse.Capture(this);
                    dragStartPoint = args.GetPosition(null);
                }
            }

            public void onMouseMove(object sender, System.Windows.Input.MouseEventArgs args)
            {
                if (dragStartPoint != null)
                {
                    Point curPos = args.GetPosition(null);
                    Vector diff = dragStartPoint.Value - curPos;

                    // The thresholds are the system's minimum drag distances, so small jitters
                    // during a click don't start a drag.
                    if (args.LeftButton == MouseButtonState.Pressed &&
                        Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        setBackground(bg_highlighted);
                                                
                        dragAndDropActive = true;
                        DataObject data = new DataObject("flapsphase", flapsPhase);
                        // DoDragDrop does not return until the drag ends, so the lines after it
                        // run once the drop or cancel is complete and restore the normal colour.
                        DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
                        dragStartPoint = null;

                        dragAndDropActive = false;
                        setBackground((selected)?bg_selected:bg_opaque);                        
                    }
                }
            }

            public void onMouseEnter(object sender, System.Windows.Input.MouseEventArgs args)
            {
                if (!dragAndDropActive)
                {
                    setBackground(bg_selected);
                }
            }

            public void onMouseLeave(object sender, System.Windows.Input.MouseEventArgs args)
            {
                if (!dragAndDropActive)
                {
                    if(!selected)
                        setBackground(bg_opaque);

                    if (!active)
                        this.Background = headerBlock.Background;
                }
            }

            /// <summary>
            /// A drag without phase data, or one whose source is this element, is marked as not
            /// droppable.
            /// </summary>
            private void OnDropEnter(object sender, DragEventArgs e)
            {
                if (!e.Data.GetDataPresent("flapsphase") ||
                    sender == e.Source)
                {
                    e.Effects = DragDropEffects.None;
                }
            }

            private void OnDragLeave(object sender, DragEventArgs e)
            {
                // When a drag from another phase leaves, the header goes back to plain grey. When
                // this phase's own drag leaves, the highlight stays as it is.
                if (e.Data.GetDataPresent("flapsphase"))
                {
                    int fromFlapsPhase = (int)e.Data.GetData("flapsphase");
                    if (flapsPhase != fromFlapsPhase)
                    {
                        setBackground(bg_opaque);
                    }
                }
            }

            /// <summary>
            /// Dropping onto the source phase itself is refused. Any other phase shows the lighter
            /// drag colour while the drag is over it.
            /// </summary>
            private void OnDragOver(object sender, DragEventArgs e)
            {
                if (e.Data.GetDataPresent("flapsphase"))
                {
                    int sourceFlapsPhase = (int)e.Data.GetData("flapsphase");
                    if (sourceFlapsPhase == flapsPhase)
                    {
                        e.Effects = DragDropEffects.None;
                    }
                    else
                    {
                        setBackground(bg_drag_highlighted);
                    }
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
            }

            private void OnDrop(object sender, DragEventArgs e)
            {
                if (e.Data.GetDataPresent("flapsphase"))
                {
                    int sourceFlapsPhase = (int)e.Data.GetData("flapsphase");
                    // Dropping a phase onto itself does nothing. Otherwise the copy of source onto
                    // target needs confirmation in a modal dialog.
                    if (sourceFlapsPhase != flapsPhase)
                    {
                        QuestionWindow window = new QuestionWindow();
                        Point pt = Window.GetWindow(this).PointToScreen(new Point(0, 0));
                        window.Left = pt.X + 160;
                        window.Top = pt.Y + 160;
                        
                        window.Header = (String)FindResource("FLAPS_PHASE_COPY_TITLE");
                        window.Content = ((string)FindResource("FLAPS_PHASE_COPY_TEXT")).Replace("$FROM$", sourceFlapsPhase.ToString()).Replace("$TO$", flapsPhase.ToString());
                        window.Owner = Window.GetWindow(this);
                        window.ShowDialog();

                        if (window.WasOK)
                        {
                            IxridorDevice.getInstance().copyFlapsPhase(sourceFlapsPhase, flapsPhase);
                        }
                    }
                }
                // The colour is reset and the press position cleared whether or not a copy
                // happened.
                setBackground((selected) ? bg_selected : bg_opaque);
                dragStartPoint = null;
            }

            /// <summary>
            /// The header always takes the brush. The grid follows it only while the phase is
            /// inactive, so the black active marker survives hover and selection changes.
            /// </summary>
            public void setBackground(SolidColorBrush brush)
            {
                headerBlock.Background = brush;
                if (!active)
                {
                    this.Background = headerBlock.Background;
                }
            }

            public void setSelected(bool selected)
            {
                // The check skips work when nothing changes, so repeated select calls don't
                // recolour unchanged items.
                if (this.selected != selected)
                {
                    this.selected = selected;

                    if (selected)
                    {
                        onMouseEnter(null, null);
                    }
                    else
                    {
                        onMouseLeave(null, null);
                    }
                }
            }

            public bool isSelected()
            {
                return selected;
            }

            /// <summary>
            /// An active phase gets a black grid background. Deactivating copies the header's
            /// current brush back, so the colour matches the current selection or hover.
            /// </summary>
            public void setActive(bool active)
            {
                this.active = active;
                if (active)
                {
                    this.Background = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                }
                else
                {
                    this.Background = headerBlock.Background;
                }
            }
        }
    }
}
