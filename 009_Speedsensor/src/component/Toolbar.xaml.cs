/*
 * Runs a row of image buttons whose selected button gets a white background and whose hovered
 * button gets an amber one. The constructor takes every StackPanel inside buttonPanel, keeps it
 * and its first child Image in two parallel lists, and tags both with the panel's position. The
 * mouse handlers read that tag from the Image to find the panel to repaint. Selection changes
 * raise SelectionChanged, and hover changes raise SelectionHighlighted. Listeners then read
 * selectedIndex or highlightedIndex.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Speedsensor.util;
using Speedsensor.communication;
using Speedsensor.component;
using Speedsensor.pages.information;
using System.Windows.Resources;
using Speedsensor.pages.firmwareupdate;

namespace Speedsensor.component {
    public partial class Toolbar: UserControl {

        /// <summary>
        /// Stays -1 whenever the pointer is over no button, because OnLeave resets it.
        /// </summary>
        private int highlightedindex = -1;
		private int selectedindex;
		
		/// <summary>
		/// Entry i of imageList is the first child of panelList[i], and both carry Tag i.
		/// </summary>
		private List<StackPanel> panelList = new List<StackPanel>();
		private List<Image> imageList = new List<Image>();

		private SolidColorBrush opaque = new SolidColorBrush(Color.FromArgb (0x00, 0x00, 0x00, 0x00));
		private SolidColorBrush selected = new SolidColorBrush(Color.FromArgb (0xFF, 0xFF, 0xFF, 0xFF));
		private SolidColorBrush highlighted = new SolidColorBrush(Color.FromArgb (0xFF, 0xFF, 0xB4, 0x23));
		
		public Toolbar () {
			InitializeComponent ();
			
			int i = 0;
			// Only StackPanel children are counted, so a tag is a position among the panels and
			// not among all children; a panel whose first child is not an Image throws
			// InvalidCastException.
			foreach (UIElement element in buttonPanel.Children) {
				if (element is StackPanel) {
					panelList.Add ((StackPanel)element);
					imageList.Add ((Image)((StackPanel)element).Children[0]);
					
					panelList[i].Tag = i;
					imageList[i].Tag = i;
					i++;
				}
			}
			
			select (0);
		}

		/// <summary>
		/// The index is not range-checked: an out-of-range value matches no panel, so every panel
		/// turns transparent and the event still fires.
		/// </summary>
		private void select (int index) {
			selectedindex = index;
			
			for (int i = 0; i< panelList.Count; i++) {
				if (i == selectedindex) {
					panelList[i].Background = selected;
				} else {
					panelList[i].Background = opaque;
				}
			}
			fireSelectionChanged ();
		}
		
		private void OnEnter (object sender, MouseEventArgs e) {
			int index = (int)((Image)sender).Tag;
			// The selected panel keeps its white background while hovered.
			if (index != selectedindex) {
				panelList[index].Background = highlighted;
			}
			
			highlightedindex = index;
			fireSelectionHighlighted ();
		}
		
		private void OnLeave (object sender, MouseEventArgs e) {
			int index = (int)((Image)sender).Tag;
			if (index != selectedindex) {
				panelList[index].Background = opaque;
			}
			
			highlightedindex = -1;
			fireSelectionHighlighted ();
		}
		
		private void OnMouseUp (object sender, MouseButtonEventArgs e) {
			int index = (int)((Image)sender).Tag;
			select (index);
		}
		
		private void fireSelectionChanged () {
		    if (SelectionChanged != null) {
				SelectionChanged(this, EventArgs.Empty);
			}
		}
		
		private void fireSelectionHighlighted () {
		    if (SelectionHighlighted != null) {
				SelectionHighlighted(this, EventArgs.Empty);
			}
		}
		
		public event EventHandler SelectionChanged;
		
		public event EventHandler SelectionHighlighted;
		
		public int selectedIndex {
			get { return selectedindex; }
			// Goes through select, so assigning the current value still repaints and raises
			// SelectionChanged.
			set { select (value); }
		}
		
		public int highlightedIndex {
			get { return highlightedindex; }
		}
    }
}
