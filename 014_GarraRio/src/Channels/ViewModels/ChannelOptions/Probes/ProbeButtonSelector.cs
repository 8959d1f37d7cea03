/*
 * Picks a data template for a probe button view model by its runtime type, looking the template up
 * with a view class name as the resource key. The type checks are separate ifs rather than
 * else-ifs, so an item matching several takes the last match, and an item matching none gets null.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Velbebex.ViewModels.ChannelOptions.Probes;

namespace GarraRio.Wpf.ChannelOptions.Probes
{
    internal sealed class ProbeButtonSelector : DataTemplateSelector
    {
        public override DataTemplate? SelectTemplate(object? item, DependencyObject? container)
        {
            var selectedTemplate = default(DataTemplate?);

            var itemElement = container as FrameworkElement;

            if(item is BuiltInOrIntelligentProbeParentButtonViewModel || item is IntelligentX1ProbeParentButtonViewModel)
            {
                // The container must be a FrameworkElement here. FindResource throws when the key
                // is not found, and the as cast gives null when the resource is not a
                // DataTemplate.
                selectedTemplate = itemElement!.FindResource(nameof(X1ProbeParentButtonView)) as DataTemplate;
            }

            if (item is X1ProbeParentButtonViewModel)
            {
                selectedTemplate = itemElement!.FindResource(nameof(VelbebexConnectProbeOptionView)) as DataTemplate;
            }

            if (item is CustomProbeParentButtonViewModel)
            {
                selectedTemplate = itemElement!.FindResource(nameof(ProbeChildButtonView)) as DataTemplate;
            }

            return selectedTemplate;
        }
    }
}
