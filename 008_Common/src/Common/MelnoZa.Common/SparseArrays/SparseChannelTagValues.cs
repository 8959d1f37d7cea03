/*
 * Wraps a ChannelTags instance as a read-only enumerable view that yields each sparse target
 * channel tag with its array index, delegating straight to SparseTargetChannels.
 */
using System.Collections;
using Velbebex.Collections.Generic.SparseArrayTools;

namespace MelnoZa.Common;

public readonly struct SparseChannelTagValues : IEnumerable<ArrayIndexAndValue<ChannelTag>>
{
  private readonly ChannelTags _channelTagsArray;
  internal SparseChannelTagValues(ChannelTags d) => _channelTagsArray = d;

  public IEnumerator<ArrayIndexAndValue<ChannelTag>> GetEnumerator() =>
    _channelTagsArray.SparseTargetChannels.SparseValuesWithIndexes.GetEnumerator();

  IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
