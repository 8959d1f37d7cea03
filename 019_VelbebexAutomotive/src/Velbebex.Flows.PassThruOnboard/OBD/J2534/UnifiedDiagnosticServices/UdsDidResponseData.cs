/*
 * Pairs a Did with its raw response bytes, both fixed at construction and exposed through
 * read-only properties.
 */
using Velbebex.Automotive.OBD.J2534.WwhObd;
using Velbebex.Common;

namespace Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices
{
  public class UdsDidResponseData
  {
    private readonly Did id;
    private readonly byte[] responseData;

    public UdsDidResponseData(Did did, byte[] didValue)
    {
      id=did;
      responseData=didValue;
    }

    public Did Did
    {
      get => id;
    }

    /// <summary>
    /// Returns the very array given to the constructor, not a copy, so changes made through either
    /// reference are shared.
    /// </summary>
    public byte[] ResponseData
    {
      get => responseData;
    }
  }
}
