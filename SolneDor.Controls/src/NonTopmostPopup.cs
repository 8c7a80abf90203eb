using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace SolneDor.Controls
{
    /// <summary>
    /// A popup that does not stay above other applications' windows: WPF makes every popup window topmost, this one
    /// is set back to not topmost when it opens (unless Topmost is set), so the mini archive of a camera tile does not
    /// cover a window the user switches to.
    /// </summary>
    public class NonTopmostPopup : Popup
    {
        public static readonly DependencyProperty TopmostProperty =
            DependencyProperty.Register(nameof(Topmost), typeof(bool), typeof(NonTopmostPopup), new FrameworkPropertyMetadata(false, OnTopmostChanged));

        private static readonly IntPtr HwndTopmost = new IntPtr(-1);
        private static readonly IntPtr HwndNoTopmost = new IntPtr(-2);
        private const uint SwpNoSize = 0x0001;
        private const uint SwpNoMove = 0x0002;
        private const uint SwpNoActivate = 0x0010;
        private const uint SwpNoOwnerZOrder = 0x0200;
        private const uint SwpNoSendChanging = 0x0400;

        public bool Topmost
        {
            get { return (bool)GetValue(TopmostProperty); }
            set { SetValue(TopmostProperty, value); }
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            ApplyTopmost();
        }

        private static void OnTopmostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var popup = (NonTopmostPopup)d;
            if (popup.IsOpen)
            {
                popup.ApplyTopmost();
            }
        }

        private void ApplyTopmost()
        {
            if (Child == null)
            {
                return;
            }
            var source = PresentationSource.FromVisual(Child) as HwndSource;
            if (source == null || source.Handle == IntPtr.Zero)
            {
                return;
            }
            try
            {
                SetWindowPos(source.Handle, Topmost ? HwndTopmost : HwndNoTopmost, 0, 0, 0, 0,
                    SwpNoSize | SwpNoMove | SwpNoActivate | SwpNoOwnerZOrder | SwpNoSendChanging);
            }
            catch (Exception)
            {
                // Without the window API (not on Windows) the popup just stays as WPF made it.
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);
    }
}
