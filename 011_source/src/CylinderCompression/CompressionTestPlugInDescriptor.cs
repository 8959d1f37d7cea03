/*
 * Registers the cylinder compression test as a plug-in, with a fixed name and a resource-based
 * default title.
 */
using QuavoRix;
using MelnoZa.Common;
using Velbebex.Devices;
using System.Windows.Forms;

namespace CylinderCompression
{
    public class CompressionTestPlugInDescriptor : HellCatPlugInDescriptor
    {
        public override string Name
        {
            get
            {
                return "CYLINDER COMPRESSION TEST";
            }
        }

        protected override string DefaultTitle
        {
            get
            {
                return CylinderCompression.Properties.Resources.GetResourceText98();
            }
        }

        /// <summary>
        /// Each call builds a new CompressionTest that gets this descriptor and the given virtual
        /// scope property.
        /// </summary>
        public override IHellCatPlugIn CreatePlugIn(Property<IConverter> virtualScopeProperty)
        {
            return new CompressionTest(this, virtualScopeProperty);
        }
    }
}
