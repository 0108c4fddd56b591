/*
 * Label-based toggle that behaves like a radio button. A mouse press selects it and highlights it,
 * clears every sibling CleanRadioButton in the same parent Panel that has an equal GroupName, then
 * raises Checked. Only the background shows the state: hovering always shows the highlight brush,
 * and leaving restores highlight or grey from the selection flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixridor_1_1_1.component
{
    public class CleanRadioButton : Label
    {

        /// <summary>
        /// Selection flag that OnMouseLeave reads to choose the resting background.
        /// </summary>
        private bool selected;

        private SolidColorBrush bg_opaque = new SolidColorBrush(Color.FromArgb(255, 180, 180, 180));
        private SolidColorBrush bg_selected = new SolidColorBrush(Color.FromArgb(100, 255, 180, 35));
        private SolidColorBrush bg_highlighted = new SolidColorBrush(Color.FromArgb(255, 255, 180, 35));

        public CleanRadioButton()
        {
            Background = bg_opaque;
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            Content = "TEXT";
            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;
            MouseDown += OnMouseDown;
            FontSize = 14.4;
        }

        public Boolean IsChecked
        {
            get
            {
                return selected;
            }
            set
            {
                selected = value;
                // Reapplies the resting brush for the new state. With true, OnMouseDown then also
                // unchecks group siblings and raises Checked; with false the button only greys out
                // and no event is raised.
                OnMouseLeave(null, EventArgs.Empty);
                if (value)
                {
                    OnMouseDown(null, EventArgs.Empty);
                }
            }
        }

        public String GroupName
        {
            get;
            set;
        }

        private void OnMouseEnter(object sender, EventArgs args)
        {
            Background = bg_highlighted;
        }
        private void OnMouseLeave(object sender, EventArgs args)
        {
            Background = selected ? bg_highlighted : bg_opaque;
        }
        private void OnMouseDown(object sender, EventArgs args)
        {
            selected = true;
            Background = bg_highlighted;

            if (Parent is Panel)
            {
                foreach (UIElement element in ((Panel)Parent).Children)
                {
                    // Uses string equality, so all buttons whose GroupName is null count as one
                    // group. Siblings are cleared through IsChecked = false, which does not
                    // re-enter this method.
                    if (element != this && element is CleanRadioButton && ((CleanRadioButton)element).GroupName == GroupName)
                    {
                        ((CleanRadioButton)element).IsChecked = false;
                    }
                }
            }

            if (Checked != null)
            {
                Checked(this, EventArgs.Empty);
            }
        }

        public event EventHandler Checked;

    }
}
