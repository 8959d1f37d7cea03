/*
 * A dialog window base that centres on its owner and routes clicks on a template part named
 * DismissButton to the overridable OnDismiss, which does nothing by default. Once its native
 * window handle exists, it hooks the window procedure to mark one case of the hit-test message as
 * handled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace GarraRio.Wpf.Controls
{

    /// <summary>
    /// A customised window template for dialogs.
    /// Provides the same functionality as that of a <see cref="Window"/> with the addition of 
    /// a dismiss button in its template that calls <see cref="OnDismiss"/>.
    /// </summary>
    internal class DismissableDialogWindow : Window
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A template without this part is accepted; the method then returns and no dismiss
            // click is wired.
            var button = GetTemplateChild("DismissButton") as Button;

            if (button == null)
                return;

            button.Click += DismissButtonOnClick;
        }

        private void DismissButtonOnClick(object sender, RoutedEventArgs e)
        {
            OnDismiss();
        }

        protected virtual void OnDismiss()
        {
        }

        public DismissableDialogWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The hook needs a native handle, and that is only ensured once SourceInitialized
            // fires, so the hook is added there.
            SourceInitialized += OnSourceInitialized;
        }

        protected override void OnClosed(EventArgs e)
        {
            SourceInitialized -= OnSourceInitialized;
            base.OnClosed(e);
        }

        private void OnSourceInitialized(object sender, EventArgs e)
        {
            var helper = new WindowInteropHelper(this);
            helper.EnsureHandle();
            // The hook is added only when a non-zero handle was obtained.
            if (helper.Handle.ToInt32() != 0)
            {
                HwndSource.FromHwnd(helper.Handle).AddHook(WindowProc);
            }
        }

        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // When the low 16 bits of wParam equal 8, handled is set, so WPF stops processing this
            // message and returns zero to Windows; all other messages pass through with handled
            // left false.
            if (msg == 0x84) // WM_NCHITTEST
            {
                if ((wParam.ToInt32() & 0xFFFF) == 8)
                {
                    handled = true;
                }
            }
            return IntPtr.Zero;
        }
    }
}
