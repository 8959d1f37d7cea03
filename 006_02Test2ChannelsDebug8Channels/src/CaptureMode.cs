/*
 * Declares three capture modes: single value, block and streaming.
 */
using Velbebex.Devices.Triggers;
using Velbebex.Common;
using System.Diagnostics.CodeAnalysis;

namespace Velbebex.Devices
{
    public enum CaptureModes
    {
        /// <summary>
        /// First member, so numeric value 0 and the enum's default.
        /// </summary>
        SingleValue,
        Block,
        Streaming

    }
}
