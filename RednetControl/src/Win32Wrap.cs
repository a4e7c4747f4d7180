using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace RednetControl
{
    /// <summary>
    /// Hosts a Win32 child window of a fixed size, into which the native settings panel puts
    /// itself. The native window draws over any WPF content, so it is clipped to the part of it
    /// that the device scroller shows.
    /// </summary>
    class Win32Wrap : HwndHost
    {
        public delegate void Win32HostWindowReady(object sender);
        public event Win32HostWindowReady _Win32HostWindowReady;

        /// <summary>
        /// The hosted window takes the mouse wheel; Down is true when the wheel turns toward the user.
        /// </summary>
        public delegate void MouseWheelHandler(object sender, bool Down);
        public event MouseWheelHandler _MouseWheel;

        public IntPtr hwndHostWindow = IntPtr.Zero;

        private int _Width;
        private int _Height;
        private ScrollViewer _Scroller;

        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;
        private const int WS_CLIPCHILDREN = 0x02000000;
        private const int WM_MOUSEWHEEL = 0x020A;

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateWindowEx(int dwExStyle, string lpClassName, string lpWindowName, int dwStyle,
            int x, int y, int nWidth, int nHeight, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam);

        [DllImport("user32.dll")]
        private static extern bool DestroyWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool bRedraw);

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

        public Win32Wrap(int Width, int Height, ScrollViewer scroller)
        {
            _Width = Width;
            _Height = Height;
            _Scroller = scroller;
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            hwndHostWindow = CreateWindowEx(0, "static", "", WS_CHILD | WS_VISIBLE | WS_CLIPCHILDREN,
                0, 0, _Width, _Height, hwndParent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);

            if (_Win32HostWindowReady != null)
                _Win32HostWindowReady(this);

            return new HandleRef(this, hwndHostWindow);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            DestroyWindow(hwnd.Handle);
            hwndHostWindow = IntPtr.Zero;
        }

        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if ((msg == WM_MOUSEWHEEL) && (_MouseWheel != null))
            {
                // The high word of wParam is the signed wheel delta; negative turns toward the user.
                _MouseWheel(this, (short)((wParam.ToInt64() >> 16) & 0xFFFF) < 0);
                handled = true;
                return IntPtr.Zero;
            }
            return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
        }

        /// <summary>
        /// Called whenever layout or scrolling moves the window: cuts it to the scroller's viewport.
        /// </summary>
        protected override void OnWindowPositionChanged(Rect rcBoundingBox)
        {
            base.OnWindowPositionChanged(rcBoundingBox);

            PresentationSource source = PresentationSource.FromVisual(this);
            if ((hwndHostWindow == IntPtr.Zero) || (source == null) || !_Scroller.IsAncestorOf(this))
                return;

            Rect visible = _Scroller.TransformToDescendant(this).TransformBounds(new Rect(0, 0, _Scroller.ViewportWidth, _Scroller.ViewportHeight));
            visible.Intersect(new Rect(0, 0, ActualWidth, ActualHeight));

            IntPtr region;
            if (visible.IsEmpty)
            {
                region = CreateRectRgn(0, 0, 0, 0);
            }
            else
            {
                Matrix toDevice = source.CompositionTarget.TransformToDevice;
                Point topLeft = toDevice.Transform(visible.TopLeft);
                Point bottomRight = toDevice.Transform(visible.BottomRight);
                region = CreateRectRgn((int)topLeft.X, (int)topLeft.Y, (int)Math.Ceiling(bottomRight.X), (int)Math.Ceiling(bottomRight.Y));
            }
            // The window owns the region from here on.
            SetWindowRgn(hwndHostWindow, region, true);
        }
    }
}
