/*
 * Describes the propshaft balancing plug-in to its host through a fixed identifier, a name and a
 * localized default title from the resources. It also provides a factory that creates a
 * BalanceInterplayPlugIn bound to this descriptor and the given virtual scope property.
 */
using System;
using QuavoRix;
using MelnoZa.Common;
using Velbebex.Devices;

namespace PropshaftBalancing
{
    public class PropshaftBalancingPlugInDescriptor : HellCatPlugInDescriptor
    {
        private readonly Guid pluginId = new Guid(au.amv(36365));

        public PropshaftBalancingPlugInDescriptor()
        {
        }

        public override string Name => au.amv(36448);

        protected override string DefaultTitle => Properties.Resources.PlugInTitle;

        public override IHellCatPlugIn CreatePlugIn(Property<IConverter> virtualScopeProperty)
        {
            return new BalanceInterplayPlugIn(this, virtualScopeProperty);
        }
    }
}
