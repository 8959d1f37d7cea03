/*
 * Describes the battery test plug-in by giving a fixed name, a title read from resources, and a
 * factory that opens the test form.
 */
using QuavoRix;

using Velbebex.Devices;

namespace BatteryTest
{
    public class BatteryTestPlugInDescriptor : MelnoZa.Common.HellCatPlugInDescriptor
    {

        /// <summary>
        /// Returns item's name
        /// </summary>
        public override string Name
        {
            get
            {
                // Unlike the title, the name is a literal and is not read from resources.
                return "Battery Test";
            }
        }

        /// <summary>
        /// Returns default form title
        /// </summary>
        protected override string DefaultTitle
        {
            get
            {
                return Properties.Resources.ResourceText093();
            }
        }

        /// <summary>
        /// Each call builds a new form, passing it this descriptor and the given converter property
        /// unchanged.
        /// </summary>
        public override MelnoZa.Common.IHellCatPlugIn CreatePlugIn(Property<IConverter> virtualScopeProperty)
        {
            return new BatteryTestForm(this, virtualScopeProperty);
        }

    }

}
