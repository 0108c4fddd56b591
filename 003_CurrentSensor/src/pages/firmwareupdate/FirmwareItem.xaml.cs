/*
 * One selectable row of a firmware list, showing a version and a filename. Hovering paints it
 * highlighted. A mouse press selects it and raises SelectionChanged. Only a selected row shows the
 * install button, whose click is passed on as Clicked. Nothing here deselects a row; that is left
 * to whatever code assigns Selected = false.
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
using System.Threading;
using CurrentSensor.util;
using CurrentSensor.communication;
using CurrentSensor.component;
using System.Windows.Resources;
using System.IO;

namespace CurrentSensor.pages.firmwareupdate {
    public partial class FirmwareItem: UserControl {
		private SolidColorBrush opaque = new SolidColorBrush(Color.FromArgb (0x00, 0x00, 0x00, 0x00));
		private SolidColorBrush highlighted = new SolidColorBrush(Color.FromArgb (0xFF, 0xFF, 0xB4, 0x23));
    	
		public FirmwareItem () {
			InitializeComponent ();
			
			// CurrentSensorInterface.dict must be loaded before any item is created, because it is
			// merged here as it stands.
			this.Resources.MergedDictionaries.Add(CurrentSensorInterface.dict);
		}
		
		public string Version {
			get { return version.Content.ToString(); }
			set { version.Content = value; }
		}
		public string Filename {
			get { return filename.Content.ToString(); }
			set { filename.Content = value; }
		}
    	
		private bool selected = false;
		public bool Selected {
			get { return selected; }
			set {
				selected = value;
				
				// Background, install button and filename span change together, so the row's look
				// always follows Selected.
				this.Background = value ? highlighted : opaque;
				install.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
				// While unselected, the filename also takes the install button's column; when
				// selected, it gives that column back.
				Grid.SetColumnSpan(filename, value ? 1 : 2);
			}
		}

		private void OnMouseEnter (object sender, MouseEventArgs e) {
		    this.Background = highlighted;
		}
		
		private void OnMouseLeave (object sender, MouseEventArgs e) {
			// Leaving only drops the highlight when the row is not selected.
			this.Background = Selected ? highlighted : opaque;
		}
		
		private void OnMouseDown(object sender, MouseButtonEventArgs e) {
			Selected = true;
			this.Background = highlighted;
			if (SelectionChanged != null) {
				SelectionChanged(this, EventArgs.Empty);
			}
		}
		
		private void OnInstallClicked (object sender, RoutedEventArgs e) {
		    if (Clicked != null) {
				Clicked(this, EventArgs.Empty);
			}
		}
		
		public event EventHandler Clicked;
		
		public event EventHandler SelectionChanged;
    }
}
