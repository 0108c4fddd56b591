/*
 * Asks the user a question and records the answer: the caller sets Header and Content, shows the
 * window, and after it closes reads WasOK, which only the OK handler sets to true. A mouse press
 * starts a drag by storing the pointer's screen point and the window position and by capturing the
 * mouse. Each move then offsets the window by the pointer's travel until the button is released.
 * Each activation places the dialog centred over its Owner, 150 units below the owner's top.
 */
namespace CockpitSX.component
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Question Dialog.
    /// </summary>
    public partial class QuestionWindow : Window
    {
        /// <summary>
        /// Acts as the drag flag: it is Arrow between press and release and null otherwise, and
        /// OnMouseMove moves the window only while it is Arrow.
        /// </summary>
        private Cursor currentCursor;

        private Point pos;
        /// <summary>
        /// Window position at the press; each move is computed from these and the press point
        /// rather than step by step, so every move sets an absolute position.
        /// </summary>
        private double orgLeft;
        private double orgTop;

        public QuestionWindow()
        {
            this.InitializeComponent();
            // CockpitSXInterface.dict is merged so the dialog picks up the application's shared
            // resources.
            this.Resources.MergedDictionaries.Add(CockpitSXInterface.dict);

            this.WasOK = false;

            // Runs on each activation, not only the first, so the dialog returns to its
            // owner-relative spot whenever it regains focus.
            this.Activated += new System.EventHandler(this.OnActivated);
        }

        public string Content
        {
            get
            {
                return this.content.Content.ToString();
            }
            set
            {
                this.content.Content = value;
            }
        }

        public string Header
        {
            get
            {
                return this.header.Content.ToString();
            }
            set
            {
                this.header.Content = value;
            }
        }

        public bool WasOK
        {
            get;
            set;
        }

        void OnOKClick(object sender, RoutedEventArgs e)
        {
            this.WasOK = true;
            this.Close();
        }

        void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.WasOK = false;
            this.Close();
        }

        void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.currentCursor = System.Windows.Input.Cursors.Arrow;

            this.pos = this.PointToScreen(Mouse.GetPosition(this));
            orgLeft = Left;
            orgTop = Top;
            Mouse.Capture(this.header);
        }

        void OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            this.currentCursor = null;
        }

        void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Cursor = this.getCursor(e.GetPosition(this));

            if (this.currentCursor == System.Windows.Input.Cursors.Arrow)
            {
                // Example: pressed at (500, 300) with the window at (400, 200); the pointer now at
                // (520, 290) gives Left 420 and Top 190.
                Point p = this.PointToScreen(Mouse.GetPosition(this));
                if (p != this.pos)
                {
                    // move window 

                    double newLeft = orgLeft + p.X - pos.X;
                    double newTop = orgTop + p.Y - pos.Y;

                    // negative wird nicht akzeptiert
                    if (newLeft < 0)
                    {
                        newLeft = 0;
                    }
                    if (newTop < 0)
                    {
                        newTop = 0;
                    }

                    Left = newLeft;
                    Top = newTop;
                }
            }
        }

        void OnActivated(object sender, System.EventArgs e)
        {
            if (Owner != null)
            {
                var pos = Owner.PointToScreen(new Point(0, 0));
                // Example: an owner at screen (100, 50) that is 800 wide, with a dialog 400 wide,
                // gives Left 100 + 400 - 200 = 300 and Top 200.
                Left = pos.X + (Owner.ActualWidth / 2) - this.ActualWidth / 2;
                Top = pos.Y + (150);
            }
        }

        private Cursor getCursor(Point pos)
        {
            return System.Windows.Input.Cursors.Arrow;
        }
    }
}
