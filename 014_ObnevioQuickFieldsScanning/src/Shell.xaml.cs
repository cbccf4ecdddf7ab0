/*
 * Drives a borderless main window that draws its own title bar and resize grips. Title bar mouse
 * handlers tell a double-click (maximize or restore) from a drag, restoring a maximized window
 * under the cursor before DragMove. A window-procedure hook, attached once the native handle
 * exists, rewrites the maximize size so a maximized window fills the current monitor's work area.
 * Layout is loaded from ShellViewModel when it becomes the DataContext and saved back when closing
 * is not cancelled; the view model's IsMaximized is kept in step with each state change.
 */
using Obnevio.QuickFields.ExceptionHandling;
using Obnevio.QuickFields.Extensions;
using Obnevio.QuickFields.Models;
using Obnevio.QuickFields.Scanning.ViewModels;
using Obnevio.QuickFields.Views;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace Obnevio.QuickFields.Scanning
{
    public partial class Shell : Window
    {
        #region Nested classes and structs

        /// <summary>
        /// Mirrors the Win32 POINT layout of two ints so MINMAXINFO can be marshalled from the
        /// message pointer.
        /// </summary>
        public struct POINT
        {
            public int x;
            public int y;

            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// A class, so it is passed by reference to GetMonitorInfo, which fills rcMonitor and
        /// rcWork; cbSize must hold the marshalled size before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));

            public RECT rcMonitor = new RECT();

            public RECT rcWork = new RECT();

            public int dwFlags = 0;
        }

        /// <summary>
        /// Four ints in Win32 order, marshalled in place inside MONITORINFO.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 0)]
        public struct RECT
        {
            /// <summary>
            /// Win32
            /// </summary>
            public int left;
            /// <summary>
            /// Win32
            /// </summary>
            public int top;
            /// <summary>
            /// Win32
            /// </summary>
            public int right;
            /// <summary>
            /// Win32
            /// </summary>
            public int bottom;

            /// <summary>
            /// Win32
            /// </summary>
            public static readonly RECT Empty;

            /// <summary>
            /// Win32
            /// </summary>
            public int Width
            {
                // Left may be greater than right on right-to-left layouts; the absolute value
                // keeps the width positive there.
                get { return Math.Abs(right - left); }  // Abs needed for BIDI OS
            }
            /// <summary>
            /// Win32
            /// </summary>
            public int Height
            {
                get { return bottom - top; }
            }

            /// <summary>
            /// Win32
            /// </summary>
            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }


            /// <summary>
            /// Win32
            /// </summary>
            public RECT(RECT rcSrc)
            {
                this.left = rcSrc.left;
                this.top = rcSrc.top;
                this.right = rcSrc.right;
                this.bottom = rcSrc.bottom;
            }

            /// <summary>
            /// Win32
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    // A zero or negative span on either axis counts as empty, e.g. left 10, right
                    // 10.
                    return left >= right || top >= bottom;
                }
            }
            /// <summary>
            /// Return a user friendly representation of this struct
            /// </summary>
            public override string ToString()
            {
                // A default RECT, with every field zero, prints as RECT {Empty}.
                if (this == RECT.Empty) { return "RECT {Empty}"; }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            /// <summary>
            /// Determine if 2 RECT are equal (deep compare)
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is RECT)) { return false; }
                return (this == (RECT)obj);
            }

            /// <summary>Return the HashCode for this struct (not garanteed to be unique)</summary>
            public override int GetHashCode()
            {
                // The sum of the four fields, so equal rectangles give equal hashes, matching the
                // == operator.
                return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            }


            /// <summary> Determine if 2 RECT are equal (deep compare)</summary>
            public static bool operator ==(RECT rect1, RECT rect2)
            {
                return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom);
            }


            /// <summary> Determine if 2 RECT are different(deep compare)</summary>
            public static bool operator !=(RECT rect1, RECT rect2)
            {
                return !(rect1 == rect2);
            }
        }

        /// <summary>
        /// Five POINTs in the same order as the Win32 structure; WmGetMinMaxInfo reads it from and
        /// writes it back to the message's lParam.
        /// </summary>
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        /// <summary>
        /// Fills the MONITORINFO object passed in for the given monitor handle.
        /// </summary>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        /// <summary>
        /// Returns the monitor handle for a window; the flags choose the fallback when the window
        /// is on no monitor.
        /// </summary>
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, Int32 flags);

        #endregion

        #region Members

        /// <summary>
        /// True from a mouse press on a resize grip until its release; Resizing_Form only resizes
        /// while it is set.
        /// </summary>
        bool ResizeInProcess = false;
        /// <summary>
        /// A small box around the last title bar press; non-null means a press is pending that may
        /// turn into a drag.
        /// </summary>
        Rect? dragBounds;
        /// <summary>
        /// Stops the layout from being loaded again when the DataContext changes after the first
        /// ShellViewModel.
        /// </summary>
        bool layoutLoaded = false;

        #endregion

        public Shell()
        {
            InitializeComponent();
            // Handlers are attached here before the view-model constructor sets DataContext, so
            // that assignment reaches Window_DataContextChanged.
            this.Loaded += Window_Loaded;
            SourceInitialized += Window_SourceInitialized;
            this.DataContextChanged += Window_DataContextChanged;
            this.PreviewKeyDown += Shell_PreviewKeyDown;          
        }

        /// <summary>
        /// Setting DataContext here fires DataContextChanged, which loads the saved window layout.
        /// </summary>
        public Shell(ShellViewModel viewModel) : this()
        {
            this.DataContext = viewModel;
        }

        #region Events

        private void TitleBarMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void TitleBarMaximize_Click(object sender, RoutedEventArgs e)
        {
            // Only Normal becomes Maximized; Maximized or Minimized both go to Normal.
            if (this.WindowState == System.Windows.WindowState.Normal)
            {
                WindowState = System.Windows.WindowState.Maximized;
                UpdateVisibilityOfResizeRectangles();
            }
            else
            {
                this.WindowState = System.Windows.WindowState.Normal;
                UpdateVisibilityOfResizeRectangles();

            }
            var viewModel = (this.DataContext as ShellViewModel);
            viewModel.IsMaximized = (this.WindowState == System.Windows.WindowState.Maximized);
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ClickCount == 2) //Double click toggles maximize / restore
                {
                    TitleBarMaximize_Click(null, null);
                }
                else
                {
                    Point point = e.GetPosition(this);
                    // Centers a box of the system's minimum drag distances on the press; e.g. with
                    // both at 4 and a press at (100, 10), the box is (98, 8, 4, 4).
                    dragBounds = new Rect(point.X - (SystemParameters.MinimumHorizontalDragDistance / 2),
                        point.Y - (SystemParameters.MinimumVerticalDragDistance / 2),
                        SystemParameters.MinimumHorizontalDragDistance,
                        SystemParameters.MinimumVerticalDragDistance);
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            Point point = e.GetPosition(this);
            if (dragBounds != null)
            {
                //Clicking caption area but don't release the mouse yet...
                if (!dragBounds.Value.Contains(point))//User moved the mouse away and didn't double click
                {
                    if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                    {
                        Point center = new Point(dragBounds.Value.X + dragBounds.Value.Width / 2, dragBounds.Value.Y + dragBounds.Value.Height / 2);
                        dragBounds = null; //Clear the double-click timeout
                        if (WindowState == WindowState.Maximized)
                        {
                            Point mousePos = center;
                            Point mouseScreen = this.PointToScreen(mousePos);
                            // Restores the window so the cursor keeps its relative horizontal
                            // spot; e.g. ActualWidth 1920, restored width 960 and press X 1000
                            // give ratio 0.5, so the cursor lands 500 pixels into the restored
                            // window.
                            double restoreRatio = this.RestoreBounds.Width / this.ActualWidth;
                            Point restorePoint = new Point(mousePos.X * restoreRatio, mousePos.Y);
                            this.Left = mouseScreen.X - restorePoint.X;
                            this.Top = mouseScreen.Y - restorePoint.Y;

                            WindowState = System.Windows.WindowState.Normal;
                            var viewModel = (this.DataContext as ShellViewModel);
                            viewModel.IsMaximized = false;
                            UpdateVisibilityOfResizeRectangles();
                        }
                        try
                        {
                            // DragMove throws if the left button has been released meanwhile; that
                            // case is ignored.
                            DragMove();
                        }
                        catch (Exception)
                        {
                            //Eat this exception
                        }
                    }
                }

            }

        }

        private void TitleBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing the box on release, and on MouseLeave below, stops a later move without a
            // fresh press from starting a drag.
            dragBounds = null;
        }

        private void UpdateVisibilityOfResizeRectangles()
        {
            try
            {
                // FindName works only once the template is applied, which is why this first runs
                // from Loaded; missing parts stay null and are skipped.
                var leftSizeGrip = this.Template.FindName("leftSizeGrip", this) as Rectangle;
                var rightSizeGrip = this.Template.FindName("rightSizeGrip", this) as Rectangle;
                var topSizeGrip = this.Template.FindName("topSizeGrip", this) as Rectangle;
                var bottomSizeGrip = this.Template.FindName("bottomSizeGrip", this) as Rectangle;

                var topLeftSizeGrip = this.Template.FindName("topLeftSizeGrip", this) as Rectangle;
                var bottomRightSizeGrip = this.Template.FindName("bottomRightSizeGrip", this) as Rectangle;
                var topRightSizeGrip = this.Template.FindName("topRightSizeGrip", this) as Rectangle;
                var bottomLeftSizeGrip = this.Template.FindName("bottomLeftSizeGrip", this) as Rectangle;

                // Hidden rather than Collapsed keeps the grips' space in the layout while
                // maximized or minimized.
                var visibility = WindowState == System.Windows.WindowState.Normal ? Visibility.Visible : Visibility.Hidden;

                if (leftSizeGrip != null) leftSizeGrip.Visibility = visibility;
                if (rightSizeGrip != null) rightSizeGrip.Visibility = visibility;
                if (topSizeGrip != null) topSizeGrip.Visibility = visibility;
                if (bottomSizeGrip != null) bottomSizeGrip.Visibility = visibility;

                if (topLeftSizeGrip != null) topLeftSizeGrip.Visibility = visibility;
                if (bottomRightSizeGrip != null) bottomRightSizeGrip.Visibility = visibility;
                if (topRightSizeGrip != null) topRightSizeGrip.Visibility = visibility;
                if (bottomLeftSizeGrip != null) bottomLeftSizeGrip.Visibility = visibility;
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateVisibilityOfResizeRectangles();
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            // The native handle exists only from SourceInitialized on, so the hook is attached
            // here.
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
        }

        /// <summary>
        /// Once the DataContext has been set, wire up the window layout info from the view model config file
        /// </summary>
        void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!layoutLoaded && this.DataContext is ShellViewModel)
            {
                var viewModel = this.DataContext as ShellViewModel;
                LoadWindowLayout(viewModel);
            }
        }

        private void Shell_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // When Alt is held, WPF reports Key.System and puts the real key in SystemKey.
            Key key = (e.Key == Key.System ? e.SystemKey : e.Key);

            // Only the Alt key itself is swallowed, which stops its default keyboard navigation;
            // Alt combined with another key arrives with that key and passes through.
            if (key == Key.LeftAlt || key == Key.RightAlt)
            {
                //Disable ALT key navigation
                e.Handled = true;
            }
        }

        #endregion

        #region OS Interaction

        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // Only this message is answered here, and only after WmGetMinMaxInfo has rewritten
                // its structure; every other message goes on to normal handling.
                case 0x0024:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
            }
            return (IntPtr)0;
        }

        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {

            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            // Picks the monitor the window is on, or the nearest one, so the maximize size follows
            // the window across screens.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // Position is relative to the monitor's origin; e.g. a monitor at (0,0,1920,1080)
                // with work area (0,0,1920,1040) gives position (0,0) and size 1920×1040, leaving
                // the taskbar visible.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }
            // Writes the structure back, changed or not, so the system reads the adjusted maximize
            // values.
            Marshal.StructureToPtr(mmi, lParam, true);
        }                       

        #region Window Resize via Ribbon
        private void Resize_Init(object sender, MouseButtonEventArgs e)
        {
            if (sender is Rectangle)
            {
                // Capturing the mouse keeps move events coming to the thin grip when the pointer
                // leaves it.
                this.ResizeInProcess = true;
                (sender as Rectangle).CaptureMouse();
            }
        }

        private void Resize_End(object sender, MouseButtonEventArgs e)
        {
            if (sender is Rectangle)
            {
                this.ResizeInProcess = false;
                (sender as Rectangle).ReleaseMouseCapture();
            }
        }

        private void Resizing_Form(object sender, MouseEventArgs e)
        {
            try
            {
                if (this.ResizeInProcess)
                {
                    var rectangle = (sender as Rectangle);
                    // The grip's Tag supplies the window to resize; exceptions from this handler
                    // go to the application's handler.
                    var window = (rectangle.Tag as Window);

                    if (sender is Rectangle)
                    {
                        rectangle.CaptureMouse();

                        // Grip names are matched by substring, so a corner grip such as
                        // topLeftSizeGrip runs both its top and its left branch.
                        if (rectangle.Name.ToLower().Contains("right"))
                        {
                            // The right edge follows the cursor plus a 5 pixel margin; e.g. cursor
                            // X 795 gives width 800, then clamped to MinWidth and MaxWidth.
                            double width = e.GetPosition(window).X;
                            width += 5;
                            if (width < window.MinWidth) { width = window.MinWidth; }
                            if (width > window.MaxWidth) { width = window.MaxWidth; }
                            window.Width = width;
                        }
                        if (rectangle.Name.ToLower().Contains("left"))
                        {
                            double width = e.GetPosition(window).X;
                            width -= 5;
                            // Cursor X is relative to the current left edge; e.g. width 800 and
                            // cursor X -15 give width -20, a new width of 820, and Left moved 20
                            // pixels left so the right edge stays put.
                            double actualWidth = window.Width - width;
                            if (actualWidth < window.MinWidth) { actualWidth = window.MinWidth; }
                            if (actualWidth > window.MaxWidth) { actualWidth = window.MaxWidth; }
                            window.Left -= actualWidth - window.Width;
                            window.Width = actualWidth;
                        }
                        if (rectangle.Name.ToLower().Contains("bottom"))
                        {
                            double height = e.GetPosition(window).Y;
                            height += 5;
                            if (height < window.MinHeight) { height = window.MinHeight; }
                            if (height > window.MaxHeight) { height = window.MaxHeight; }
                            window.Height = height;
                        }
                        if (rectangle.Name.ToLower().Contains("top"))
                        {
                            double height = e.GetPosition(window).Y;
                            height -= 5;
                            // Same as the left edge, along the vertical axis: Top moves by the
                            // height change so the bottom edge stays fixed.
                            double actualHeight = window.Height - height;
                            if (actualHeight < window.MinHeight) { actualHeight = window.MinHeight; }
                            if (actualHeight > window.MaxHeight) { actualHeight = window.MaxHeight; }
                            window.Top -= actualHeight - window.Height;
                            window.Height = actualHeight;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.HandleApplicationException();
            }
        }
        #endregion

        private void TitleBar_MouseLeave(object sender, MouseEventArgs e)
        {
            this.dragBounds = null;
        }

        #region Closing
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var viewModel = this.DataContext as ShellViewModel;
            // The view model decides whether the application may exit; a false result cancels the
            // close and nothing is saved.
            if (!viewModel.ExitApplication(false))
            {
                e.Cancel = true;
            }
            if (!e.Cancel)
            {
                //Capture the window size and layout on close
                WindowLayoutInfo info = WindowLayoutInfo.CreateFromWindow(this);
                // No layout is saved when CreateFromWindow returns null.
                if (info != null)
                {
                    viewModel.SaveWindowLayout(info);
                }
            }

        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Close raises Closing, so the button goes through the same exit check and layout
            // saving.
            this.Close();
        }
        #endregion

        private void LoadWindowLayout(ShellViewModel viewModel)
        {
            WindowLayoutInfo windowLayoutInfo = viewModel.LoadWindowLayout();
            if (windowLayoutInfo == null)
            {
                // Default to a maximized window
                Left = System.Windows.SystemParameters.WorkArea.Left + 100;
                Top = System.Windows.SystemParameters.WorkArea.Top + 100;
                Width = System.Windows.SystemParameters.WorkArea.Width - 200;
                Height = System.Windows.SystemParameters.WorkArea.Height - 200;
                WindowState = WindowState.Maximized;
                viewModel.IsMaximized = true;
            }
            else
            {
                // Load from options
                windowLayoutInfo.ApplyToWindow(this);
                // IsMaximized is only set when the saved state is Maximized; otherwise it keeps
                // its current value.
                if (windowLayoutInfo.WindowState == WindowState.Maximized)
                {
                    viewModel.IsMaximized = true;
                }
            }

            UpdateVisibilityOfResizeRectangles();

            // Set last, so an exception before this point leaves a later DataContext change free
            // to try again.
            this.layoutLoaded = true;
        }
        #endregion
    }
}
