using System;

namespace MelnoZa.Common.Controls
{
   /// <summary>
   /// The animations available when showing a popup.
   /// </summary>
   [Flags]
   public enum PopupAnimations
   {
      None = 0,
      LeftToRight = 0x00000001,
      RightToLeft = 0x00000002,
      TopToBottom = 0x00000004,
      BottomToTop = 0x00000008,
      Center = 0x00000010,
      /// <summary>
      /// Style flags sit apart from the direction bits, so one of each can be combined.
      /// </summary>
      Slide = 0x00040000,
      Blend = 0x00080000,
      Roll = 0x00100000,
      SystemDefault = 0x00200000
   }
}
