/*
 * Describes a voltage range by index, numeric range and text, and writes itself as XML.
 */
using System;
using Velbebex.Numerics;
using System.Xml;

namespace MelnoZa.Common.Interfaces
{
   public interface IVoltageRange
   {
      int Index { get; set; }
      NumericRange<double> Range { get; set; }
      string Text { get; set; }
      void SaveAsXml (XmlWriter xmlWriter);

   }
}
