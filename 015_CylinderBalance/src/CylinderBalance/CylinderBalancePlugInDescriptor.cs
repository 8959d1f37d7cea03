/*
 * Describes the cylinder-balance plug-in to the host: its quoted symbol name, a default title
 * taken from the report heading's resource string, and a factory that builds the plug-in from this
 * descriptor and the virtual-scope property.
 */
using MelnoZa.Common;
using Velbebex.Devices;
using QuavoRix;
using CylinderBalance.Properties;

namespace CylinderBalance
{
    public class CylinderBalancePlugInDescriptor : HellCatPlugInDescriptor
    {
        public override string Name
        {
            get { return QuavoRix.Symbols.QuotedSymbol("CylinderBalance"); }
        }

        protected override string DefaultTitle
        {
            get { return Resources.ResourceText120();}
        }

        public override MelnoZa.Common.IHellCatPlugIn CreatePlugIn(QuavoRix.Property<Velbebex.Devices.IConverter> virtualScopeProperty)
        {
            return new CylinderBalance(this, virtualScopeProperty);
        }
    }
}
