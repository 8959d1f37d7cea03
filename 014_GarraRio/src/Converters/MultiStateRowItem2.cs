/*
 * Empty subclass of MultiStateRowItemBase with no added behaviour.
 */
using GarraRio.Wpf.Controls.MultiState;

namespace Converters;

internal class MultiStateRowItem2 : MultiStateRowItemBase
{
}
