using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MelnoZa.Common.Controls
{
    /// <summary>
    /// Wraps the user32 AnimateWindow call for WinForms controls, so it only works where user32.dll
    /// is present.
    /// </summary>
    internal static class Animation
    {
        /// <summary>
        /// Possible flags for the AnimateWindow function.
        /// </summary>
        [Flags]
        internal enum AnimateWindowFlags
        {
            /// <summary>
            /// Uses slide or roll animation effects.
            /// </summary>
            ROLL = 0x00000000,

            /// <summary>
            /// Activates the window.
            /// Do not use this value with HIDE.
            /// </summary>
            ACTIVATE = 0x00020000,

            /// <summary>
            /// Uses a fade effect.
            /// This flag can be ignored unless HIDE is specified.
            /// </summary>
            BLEND = 0x00080000,

            /// <summary>
            /// Uses a slide animation.
            /// </summary>
            SLIDE = 0x00040000,

            /// <summary>
            /// Hides the window. By  default, the window is shown.
            /// </summary>
            HIDE = 0x00010000,

            /// <summary>
            /// Animates the window from left to right.
            /// Can be combined with ROLL, SLIDE, or CENTER.
            /// This flag is ignored when used with CENTER.
            /// </summary>
            HOR_POSITIVE = 0x00000001,

            /// <summary>
            /// Animates the window from right to left.
            /// Can be combined with ROLL, SLIDE, or CENTER.
            /// This flag is ignored when used with CENTER.
            /// </summary>
            HOR_NEGATIVE = 0x00000002,

            /// <summary>
            /// Makes the window appear to collapse inward if HIDE is used or expand outward if the HIDE is not used.
            /// The various inward/outward combinations are as follows:
            ///    Expand Inward Outward In-Position
            /// HIDE  AW_CENTER AW_CENTER|AW_HIDE
            /// None  AW_HIDE|AW_CENTER AW_CENTER
            /// CENTER cannot be combined with HOR_POSITIVE or HOR_NEGATIVE.
            /// </summary>
            CENTER = 0x00000010,

            /// <summary>
            /// Animates the window from bottom to top by rolling or siding.
            /// This flag can be combined with ROLL or SLIDE,
            /// but is ignored when used with CENTER.
            /// </summary>
            VER_POSITIVE = 0x00000004,

            /// <summary>
            /// Animates the window from top to bottom by rolling or siding.
            /// This flag can be combined with ROLL or SLIDE,
            /// but is ignored when used with CENTER.
            /// </summary>
            VER_NEGATIVE = 0x00000008,

            /// <summary>
            /// Activates window content as it is being animated
            /// </summary>
            ACTIVE = 0x000FFFFF
        }

        /// <summary>
        /// The AnimationWindow function enables you to produce special effects when showing or hiding windows.
        /// </summary>
        /// <param name="hWnd">Handle to the window to animate</param>
        /// <param name="dwTime">Specifies how long it takes to play the animationin ms. </param>
        /// <param name="dwFlags">Specifies the type of animation</param>
        /// <returns>The return value indicates whether the function succeeded. </returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        [System.Security.SuppressUnmanagedCodeSecurity] // We won't use this maliciously
        private static extern int AnimateWindow(HandleRef hWnd, int dwTime, AnimateWindowFlags dwFlags);

        /// <summary>
        /// Start an animation
        /// </summary>
        /// <param name="control">Control to be animated</param>
        /// <param name="time">Time in ms for animation to run</param>
        /// <param name="flags">Animation to perform</param>
        internal static void Start(Control control, int time, AnimateWindowFlags flags)
        {
                // A SecurityException from the native call is swallowed, so a denied animation
                // leaves the control unanimated instead of failing the caller. Other exceptions
                // still propagate, and the int result is discarded.
                try
                {
                    // Reading Handle creates the window handle if it does not exist yet, so call
                    // this on the control's UI thread. HandleRef keeps the control reachable until
                    // the native call returns. Flags combine bitwise: SLIDE | HOR_POSITIVE gives
                    // 0x00040001. The time is passed through unchanged in milliseconds, and the
                    // call returns only after the animation has played, so 300 blocks the caller
                    // for about 300 ms.
                    AnimateWindow(new HandleRef(control, control.Handle), time, flags);
                }
                catch (System.Security.SecurityException)
                { 
                }
        }
    }
}
