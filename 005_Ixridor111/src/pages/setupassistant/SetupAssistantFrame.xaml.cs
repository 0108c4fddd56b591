using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Ixridor_1_1_1.util;

namespace Ixridor_1_1_1.pages.setupassistant {
    public partial class SetupAssistantFrame : UserControl {
        private int selectedPage;
        private bool backEnabled;
        private bool nextEnabled;
        private List<SetupAssistantPageInterface> pages = new List<SetupAssistantPageInterface>();

        public SetupAssistantFrame() {
            InitializeComponent();
            canExitWithPageChange = false;
        }

        public bool canExitWithPageChange { get; set; }

        public event EventHandler Closing;

        public void showPage(int id) {
            if (id < 0 || id >= this.pages.Count) {
                return;
            }
            SetupAssistantPageInterface page = this.pages[id];
            if (contentScroller.Content is SetupAssistantPageInterface) {
                ((SetupAssistantPageInterface)contentScroller.Content).deactivated();
            }
            selectedPage = getPageID(page);
            contentScroller.Content = page;
            lblPageName.Content = page.getName();

            if (hasLastPage()) {
                enableBackButton(true);
            } else {
                enableBackButton(canExitWithPageChange);
            }
            if (hasNextPage()) {
                enableNextButton(true);
            } else {
                enableNextButton(canExitWithPageChange);
            }
            page.activated();
        }

        public bool hasNextPage() {
            return selectedPage + 1 < this.pages.Count;
        }

        public void showNextPage() {
            if (hasNextPage()) {
                int index = selectedPage;
                while (index < this.pages.Count - 1) {
                    index++;
                    if (this.pages[index].canEnter()) {
                        showPage(index);
                        break;
                    }
                }
                selectedPage = index;
                return;
            }
            if (canExitWithPageChange) {
                close();
            }
        }

        public bool hasLastPage() {
            return selectedPage > 0;
        }

        public void showLastPage() {
            if (hasLastPage()) {
                int index = selectedPage;
                while (index > 0) {
                    index--;
                    if (this.pages[index].canEnter()) {
                        showPage(index);
                        break;
                    }
                }
                selectedPage = index;
                return;
            }
            if (canExitWithPageChange) {
                close();
            }
        }

        public void addPage(SetupAssistantPageInterface page) {
            this.pages.Add(page);
            enableBackButton(hasLastPage());
            enableNextButton(hasNextPage());
        }

        public void insertPage(SetupAssistantPageInterface page, int pos) {
            this.pages.Insert(pos, page);
            enableBackButton(hasLastPage());
            enableNextButton(hasNextPage());
        }

        public int getPageID(SetupAssistantPageInterface findpage) {
            return this.pages.IndexOf(findpage);
        }

        public void deletePage(int id) {
            this.pages.RemoveAt(id);
            enableBackButton(hasLastPage());
            enableNextButton(hasNextPage());
        }

        public void deletePage(SetupAssistantPageInterface findpage) {
            deletePage(getPageID(findpage));
        }

        public void deletePagesFrom(int id) {
            this.pages.RemoveRange(id, this.pages.Count - id);
            enableBackButton(hasLastPage());
            enableNextButton(hasNextPage());
        }

        public void deletePagesFrom(SetupAssistantPageInterface findpage) {
            deletePagesFrom(getPageID(findpage));
            enableBackButton(hasLastPage());
            enableNextButton(hasNextPage());
        }

        public int getPageCount() {
            return this.pages.Count;
        }

        public void enableBackButton(bool enable) {
            backEnabled = enable;
            if (!hasLastPage() && !canExitWithPageChange) {
                backEnabled = false;
            }
            btnBack.Source = ResourceManager.getImageResource(backEnabled ? "/res/setupassistant/arrow_left.png" : "/res/setupassistant/arrow_left_disabled.png");
        }

        public void enableNextButton(bool enable) {
            nextEnabled = enable;
            if (!hasNextPage() && !canExitWithPageChange) {
                nextEnabled = false;
            }
            btnNext.Source = ResourceManager.getImageResource(nextEnabled ? "/res/setupassistant/arrow_right.png" : "/res/setupassistant/arrow_right_disabled.png");
        }

        public void close() {
            ((Grid)this.Parent).Children.Remove(this);
            IxridorInterface.window.setupAssistandEnded();
            if (Closing != null) {
                Closing(this, EventArgs.Empty);
            }
        }

        private void OnBackMouseEnter(object sender, MouseEventArgs e) {
            if (backEnabled) {
                btnBack.Source = ResourceManager.getImageResource("/res/setupassistant/arrow_left_highlight.png");
            }
        }

        private void OnBackMouseLeave(object sender, MouseEventArgs e) {
            if (backEnabled) {
                btnBack.Source = ResourceManager.getImageResource("/res/setupassistant/arrow_left.png");
            }
        }

        private void OnNextMouseEnter(object sender, MouseEventArgs e) {
            if (nextEnabled) {
                btnNext.Source = ResourceManager.getImageResource("/res/setupassistant/arrow_right_highlight.png");
            }
        }

        private void OnNextMouseLeave(object sender, MouseEventArgs e) {
            if (nextEnabled) {
                btnNext.Source = ResourceManager.getImageResource("/res/setupassistant/arrow_right.png");
            }
        }

        private void OnBackMouseDown(object sender, MouseButtonEventArgs e) {
            if (backEnabled) {
                showLastPage();
            }
        }

        private void OnNextMouseDown(object sender, MouseButtonEventArgs e) {
            if (nextEnabled) {
                showNextPage();
            }
        }
    }
}
