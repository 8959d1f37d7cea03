
/*
 * Immutable record of a device's identifying strings, plus a derived model number.
 */
namespace Velbebex.Devices
{
    public sealed record VelbebexDeviceInformation( string ProductFamily, string ProductType, string ProductVariant, string Batch, string Serial, string DisplayName)
    {
        

        /// <summary>
        /// ProductType + ProductVariant
        /// </summary>
        public string FullModelNumber { get { string val = ProductType; if(!string.IsNullOrEmpty(this.ProductVariant)) { val += "-" + ProductVariant; } return val; } }
    }
}
