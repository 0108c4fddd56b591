/*
 * A selectable list row that shows a firmware version and its changelog, with an install button.
 * Clicking the row selects it and raises SelectionChanged, and the install button raises Clicked;
 * both pass the row as sender. Hovering highlights the row, and leaving it restores the colour
 * that matches Selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Collections.Generic;

using ProfiTX.util;

namespace ProfiTX.pages
{
	/// <summary>
	/// Interaction logic for FirmwareItem.xaml
	/// </summary>
	public partial class FirmwareItem : UserControl
	{
		private EventHandler clickedHandler;
		private EventHandler selectionChangedHandler;
		private bool selected;
		/// <summary>
		/// Alpha is 0, so this brush is fully transparent.
		/// </summary>
		private SolidColorBrush opaque = new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x00, 0x00));
		private SolidColorBrush highlighted = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xB4, 0x23));

		public FirmwareItem()
		{
			InitializeComponent();
			Resources.MergedDictionaries.Add(ProfiTXInterface.dict);
		}

		public string Path { get; set; }

		public string Version
		{
			get { return version.Content.ToString(); }
			set { version.Content = value; }
		}

		public string Changelog
		{
			get { return changelog.Content.ToString(); }
			set { changelog.Content = value; }
		}

		public bool Selected
		{
			get { return selected; }
			set		
			{
				selected = value;
				// Besides setting the background, selecting the row shows the install button and
				// narrows the changelog to one column. Deselecting hides the button and lets the
				// changelog span two columns.
				Background = value ? highlighted : opaque;
				install.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
				Grid.SetColumnSpan(changelog, value ? 1 : 2);
			}
		}

		private void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			Background = highlighted;
		}

		private void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			Background = Selected ? highlighted : opaque;
		}

		private void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Nothing in this class sets Selected back to false, so deselecting the other rows is
			// left to whoever handles SelectionChanged.
			Selected = true;
			Background = highlighted;
			if (selectionChangedHandler != null) selectionChangedHandler(this, EventArgs.Empty);
		}

		private void OnInstallClicked(object sender, RoutedEventArgs e)
		{
			if (clickedHandler != null) clickedHandler(this, EventArgs.Empty);
		}

		public event EventHandler Clicked
		{
			// Handlers are kept in a private delegate that is combined by hand, so they are
			// invoked only through OnInstallClicked.
			add { clickedHandler = (EventHandler)Delegate.Combine(clickedHandler, value); }
			remove { clickedHandler = (EventHandler)Delegate.Remove(clickedHandler, value); }
		}

		public event EventHandler SelectionChanged
		{
			add { selectionChangedHandler = (EventHandler)Delegate.Combine(selectionChangedHandler, value); }
			remove { selectionChangedHandler = (EventHandler)Delegate.Remove(selectionChangedHandler, value); }
		}
	}
}
