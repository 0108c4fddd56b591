/*
 * Hosts an ordered list of setup assistant pages, shows one at a time in a scroller, and provides
 * back and next arrow images. Navigation scans from the current index and skips pages whose
 * canEnter returns false. showPage deactivates the outgoing page, displays the new one, sets the
 * arrows and only then activates it. Pages can share values through CustomData. When
 * canExitWithPageChange is true, moving past either end, or finding no enterable page ahead,
 * closes the frame: it leaves its parent Grid, notifies the main window and raises Closing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Ixridor_1_3_6.util;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixridor_1_3_6.pages.setupassistant
{
    /// <summary>
    /// Interaction logic for setupassistantframe.xaml
    /// </summary>
    public partial class SetupAssistantFrame : UserControl
    {
        /// <summary>
        /// Diese Eigenschaft kann von Seiten genutzt werden
        /// um daten zwischen zu speichern.
        /// </summary>
        public Dictionary<string, Object> CustomData = new Dictionary<string, object>();

        private List<SetupAssistantPageInterface> pages = new List<SetupAssistantPageInterface>();
        /// <summary>
        /// Index into pages of the shown page; hasNextPage and hasLastPage are derived from it.
        /// </summary>
        private Int32 selectedPage = 0;
        /// <summary>
        /// Mirror the arrow states so hover and click handlers can ignore a disabled arrow.
        /// </summary>
        private bool backEnabled = false;
        private bool nextEnabled = false;

        public SetupAssistantFrame()
        {
            InitializeComponent();
            // Exiting through the arrows is off until a caller turns it on.
            canExitWithPageChange = false;
        }
        
        // diese Methode soll eine Seite mit bestimmter ID einlesen
        public void showPage(int id, bool movedForward)
        {
            // Out-of-range ids are ignored, and the current page stays shown.
            if (id < 0 || id >= pages.Count)
                return;

            SetupAssistantPageInterface page = pages[id];
            
            // The old page is deactivated first, so for example a sensor page resets its axes and
            // unsubscribes before the next page activates.
            if(contentScroller.Content is SetupAssistantPageInterface)
               ((SetupAssistantPageInterface)contentScroller.Content).deactivated(movedForward);
        
            // Taken from IndexOf, which returns the first occurrence if the same page instance was
            // added twice.
            selectedPage = getPageID(page);
            contentScroller.Content = page;
            lblPageName.Content = page.getName();

            // At either end, an arrow stays enabled only if the frame may exit by page change.
            if (hasLastPage())
                enableBackButton(true);
            else
                enableBackButton(canExitWithPageChange);

            if (hasNextPage())
                enableNextButton(true);
            else
                enableNextButton(canExitWithPageChange);
            
            page.activated();
        }

        public bool hasNextPage()
        {
            return selectedPage + 1 < pages.Count;
        }

        public void showNextPage()
        {
            if (hasNextPage())
            {
                Int32 p = selectedPage;
                bool found = false;
                // Scans forward for the next enterable page. With 5 pages, selectedPage 1 and page
                // 2 refusing entry, page 3 is shown.
                while(p < pages.Count-1)
                {
                    ++p;
                    if(pages[p].canEnter())
                    {
                        found = true;
                        showPage(p, true);
                        break;
                    }
                }
                if (!found && canExitWithPageChange)
                    close();
                // When nothing was found, p has reached pages.Count - 1, so the index moves to the
                // last page even though the displayed page did not change.
                selectedPage = p;
            }
            else if (canExitWithPageChange)
                close();        
        }

        public bool hasLastPage()
        {
            return selectedPage > 0;
        }

        public void showLastPage()
        {
            if (hasLastPage())
            {
                Int32 p = selectedPage;
                // Scans backward the same way; if no earlier page accepts entry, p ends at 0.
                while(p > 0)
                {
                    --p;
                    if(pages[p].canEnter())
                    {
                        showPage(p, false);
                        break;
                    }
                }
                selectedPage = p;
            }else if (canExitWithPageChange)
                close();
        }

        public Grid getRootGrid()
        {
            return rootGrid;
        }

        /// <summary>
        /// fügt eine neue Seite an die letzte Stelle der Liste
        /// </summary>
        /// <param name="page">Die neue Seite</param>
        public void addPage(SetupAssistantPageInterface page)
        {
            pages.Add(page);
            // Arrow states are recomputed because a new page can create a next page.
            enableBackButton(hasLastPage());
            enableNextButton(hasNextPage());
        }

        /// <summary>
        /// fügt eine neue Seite an bestimmter stelle in der Liste an.
        /// </summary>
        /// <param name="page">Die neue Seite</param>
        /// <param name="pos">Position in der Liste</param>
        public void insertPage(SetupAssistantPageInterface page, int pos)
        {
            // pos must lie in 0..Count, or List.Insert throws.
            pages.Insert(pos, page);
            enableBackButton(hasLastPage());
            enableNextButton(hasNextPage());
        }

        public int getPageID(SetupAssistantPageInterface findpage)
        {
            return pages.IndexOf(findpage);
        }

        /// <summary>
        /// entfernt die Seite mit der bestimmten ID aus der Liste
        /// </summary>
        /// <param name="id">id der Seite</param>
        public void deletePage(int id)
        {
            // RemoveAt throws for an id outside the list.
            pages.RemoveAt(id);
            enableBackButton(hasLastPage());
            enableNextButton(hasNextPage()); 
        }

        /// <summary>
        /// entfernt die angegebenen Seite aus der Liste
        /// </summary>
        /// <param name="findpage">Die zu entfernte Seite</param>
        public void deletePage(SetupAssistantPageInterface findpage)
        {
            // An unknown page yields -1 from IndexOf, which RemoveAt rejects with an exception.
            deletePage(getPageID(findpage));
        }

        /// <summary>
        /// entfernt alle Seiten von der ID an in der Liste
        /// </summary>
        /// <param name="id">ID der Seite ab der gelöscht wird</param>
        public void deletePagesFrom(int id)
        {
            // Removes everything from id to the end; for example, with 6 pages and id 4, pages 4
            // and 5 are removed.
            pages.RemoveRange(id, pages.Count - id);
            enableBackButton(hasLastPage());
            enableNextButton(hasNextPage());
        }

        /// <summary>
        /// entfernt alle Seiten von der übergebenen Seitendatei an in der Liste
        /// die Übergebene Seite wird auch gelöscht.
        /// </summary>
        /// <param name="findpage">Seite ab der gelöscht wird</param>
        public void deletePagesFrom(SetupAssistantPageInterface findpage)
        {
            deletePagesFrom(getPageID(findpage));
            enableBackButton(hasLastPage());
            enableNextButton(hasNextPage());
        }

        public int getPageCount()
        {
            return pages.Count;
        }

        public void enableBackButton(bool enable)
        {
            backEnabled = enable;
            // Without a previous page, the arrow is forced off unless exiting is allowed, whatever
            // the caller asked for.
            if (!hasLastPage() && !canExitWithPageChange)
                backEnabled = false;

            btnBack.Source = ResourceManager.getImageResource(backEnabled?"/res/setupassistant/arrow_left.png" : "/res/setupassistant/arrow_left_disabled.png");
        }

        public void enableNextButton(bool enable)
        {
            nextEnabled = enable;
            if (!hasNextPage() && !canExitWithPageChange)
                nextEnabled = false;

            btnNext.Source = ResourceManager.getImageResource(nextEnabled ? "/res/setupassistant/arrow_right.png" : "/res/setupassistant/arrow_right_disabled.png");
        }

        public void close()
        {
            // The cast means the frame must be hosted directly in a Grid.
            if (Parent != null)
                ((Grid)Parent).Children.Remove(this);

            IxridorInterface.window.setupAssistandEnded();
            if (Closing != null)
                Closing(this, EventArgs.Empty);
        }

        private void OnBackMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hover images only change on enabled arrows, so a disabled arrow keeps its greyed
            // image.
            if (backEnabled)
                btnBack.Source = ResourceManager.getImageResource("/res/setupassistant/arrow_left_highlight.png");
        }

        private void OnBackMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (backEnabled)
                btnBack.Source = ResourceManager.getImageResource("/res/setupassistant/arrow_left.png");
        }

        private void OnNextMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (nextEnabled)
                btnNext.Source = ResourceManager.getImageResource("/res/setupassistant/arrow_right_highlight.png");
        }

        private void OnNextMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (nextEnabled)
                btnNext.Source = ResourceManager.getImageResource("/res/setupassistant/arrow_right.png");
        }

        private void OnBackMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks on a disabled arrow do nothing.
            if (backEnabled)
                showLastPage();
        }

        private void OnNextMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (nextEnabled)
                showNextPage();
        }

        public bool canExitWithPageChange { get; set; }

        public event EventHandler Closing;

    }
}
