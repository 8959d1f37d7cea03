/*
 * Holds a world manufacturer identifier code and its manufacturer name as read-only strings, and
 * builds one from an XML element by reading its "Code" and "TATUI" child elements.
 */
using System;
using System.Xml;

namespace Velbebex.Automotive.Vin.Database
{
  public class WorldManufacturerIdentifier : Object
  {
    #region constructors
    public WorldManufacturerIdentifier(string wmi, string manufacturer)
    {
      _wmi = wmi;
      _manufacturer = manufacturer;
    }
    #endregion

    #region публичные свойства
    public string Wmi
    {
      get { return _wmi; }
    }

    public string Manufacturer
    {
      get { return this._manufacturer; }
    }
    #endregion

    #region публичные методы
    /// <summary>
    /// A missing child element is not an error: its value stays an empty string, so an element with
    /// neither child yields two empty strings.
    /// </summary>
    static public WorldManufacturerIdentifier LoadXML(XmlElement element)
    {
      string manufacturer = String.Empty;
      string wmi = String.Empty;

      XmlNode? nodeWmi;
      nodeWmi = element.SelectSingleNode("Code");

      if (nodeWmi != null)
      {
        wmi = nodeWmi.InnerText;
      }

      XmlNode? nodeTatui;
      // SelectSingleNode returns only the first matching child, and InnerText joins all text
      // nested inside it.
      nodeTatui = element.SelectSingleNode("TATUI");

      if (nodeTatui != null)
      {
        manufacturer = nodeTatui.InnerText;
      }

      return (new WorldManufacturerIdentifier(wmi, manufacturer));
    }
    #endregion

    #region внутренние переменные
    readonly private string _wmi;
    readonly private string _manufacturer;
    #endregion
  }
}
