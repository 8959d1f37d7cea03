/*
 * Registers the starter test with the host by giving its name and default title and creating a
 * StarterTestForm bound to this descriptor and the scope property.
 */
using QuavoRix;
using MelnoZa.Common;
using Velbebex.Devices;

namespace StarterTest
{
  public class StarterTestPlugInDescriptor : HellCatPlugInDescriptor
  {
    public override string Name => "Zalnodex AT Starter Test 2.1";
    protected override string DefaultTitle => "Starter";

    /// <inheritdoc />
    public override
      IHellCatPlugIn
      CreatePlugIn(Property<IConverter> virtualScopeProperty)
    {
			return new StarterTestForm(this, virtualScopeProperty);
    }
  }
}
