using em = MelnoZa.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Velbebex.Collections.Generic;
using Velbebex.Collections.Generic.SparseArrayTools;
using MelnoZa.Common;

namespace MelnoZa.Common
{
	/// <summary>IEnumerable version of channel tags (meta data)</summary>
	public class ChannelTags : IEnumerable<ChannelTag>
	{
		/// <summary>Empty instance</summary>
		public static readonly ChannelTags Empty = new ChannelTags(string.Empty);
		/// <summary>Sparse array of target channels</summary>
		readonly SparseArray<ChannelTag> _sparse_target_channels;

		/// <summary>Creates a new empty sparse array of target channels.</summary>
		static SparseArray<ChannelTag> NewInternal() { return new SparseArray<ChannelTag>(ChannelTag.SparseEmptyValue, 0); }

		/// <summary>Target channel string ctor</summary>
		public ChannelTags(string channelTagNotation)
		{
			// An empty notation skips the conversion and gets a fresh array of initial size 0. The
			// static Empty instance is built through this path.
			if (channelTagNotation.Length == 0) { _sparse_target_channels = NewInternal(); return; }
			// Each character of the notation becomes one ChannelTag, so the notation's length sets
			// how many tags are built.
			_sparse_target_channels = (from c in channelTagNotation select new ChannelTag(c)).ToSparseArray(ChannelTag.SparseEmptyValue);
		}
		/// <summary>Clone or create ctor</summary>
		ChannelTags(SparseArray<ChannelTag> array) { _sparse_target_channels = array; }

		/// <summary>Gets the number of elements contained in the bit flag ChannelTags.</summary>
		public int Count
		{
			get { return _sparse_target_channels.Length; }
		}

		/// <summary>Raw values of all channels, includes empty spaces</summary>
		public SparseChannelTagValues SparseValues
		{
			// A new wrapper is created on every access.
			get { return new SparseChannelTagValues(this); }
		}
		/// <summary>Gets the array of target channels.</summary>
		internal SparseArray<ChannelTag> SparseTargetChannels
		{
			get { return _sparse_target_channels; }
		}

		/// <summary>Gets the <see cref="MelnoZa.Common.ChannelTag"/> for the specified sparse index.</summary>
		public ChannelTag this[int index]
		{
			get { return SparseTargetChannels[index]; }
		}

		/// <summary>Adds two channel tag collections together.</summary>
		/// <param name="channelTags1">The channel tags1.</param>
		/// <param name="channelTags2">The channel tags2.</param>
		/// <returns></returns>
		public static ChannelTags operator + (ChannelTags channelTags1, ChannelTags channelTags2)
		{
			// Both operators fill a new array, leaving the operands' arrays untouched. Left-hand
			// tags come first, then right-hand ones.
			var spare = NewInternal();
			spare.AddRange(channelTags1.SparseTargetChannels);
			spare.AddRange(channelTags2.SparseTargetChannels);
			return new ChannelTags(spare);
		}
		
		/// <summary>Add tag collection with one channel</summary>
		/// <param name="channelTags">The channel tags.</param>
		/// <param name="channelTag">The channel.</param>
		/// <returns></returns>
		public static ChannelTags operator + (ChannelTags channelTags, ChannelTag channelTag)
		{
			var spare = NewInternal();
			spare.AddRange(channelTags.SparseTargetChannels);
			spare.Add(channelTag);
			return new ChannelTags(spare);
		}

		/// <summary>Creates a new ChannelTags from an params array of channel tags.</summary>
		/// <param name="channelTags">The channelTags array.</param>
		/// <returns></returns>
		public static ChannelTags FromArray(params ChannelTag[] channelTags)
		{
			return new ChannelTags(channelTags.ToSparseArray(ChannelTag.SparseEmptyValue));
		}
		
		/// <summary>Creates a new ChannelTags from a SparseArray of channel tags.</summary>
		/// <param name="channelTags">The channelTags array.</param>
		/// <returns></returns>
		public static ChannelTags FromSparseArray(SparseArray<ChannelTag> channelTags)
		{
			return new ChannelTags(channelTags.Clone(true, ChannelTag.SparseEmptyValue));
		}

		/// <summary>Indexes the valid.</summary>
		/// <param name="index">The index.</param>
		/// <returns></returns>
		public bool IndexValid(int index)
		{
			// Bounds follow Count, so a valid index lies in 0 to Count - 1. Any index is false
			// when Count is 0.
			return index >= 0 && index < Count;
		}

		/// <summary>Replaces the channel tag at the specified sparse index with the specified channel tag. Returns a new ChannelTags instance.</summary>
		/// <param name="index">The index.</param>
		/// <param name="channelTag">The channel tag.</param>
		/// <returns></returns>
		public ChannelTags ReplaceChannelTagAtIndex(int index, ChannelTag channelTag)
		{
			var spare = SparseTargetChannels.Clone(false);
			spare[index] = channelTag;
			return new ChannelTags(spare);
		}

		/// <summary>Returns the first sparse index where the specified target channel appeared in the target channel collection or -1 if not found.</summary>
		/// <param name="channelTag">The channel tag to find.</param>
		/// <returns></returns>
		public int IndexOf(ChannelTag channelTag)
		{
			return SparseTargetChannels.IndexOf(channelTag);
		}

		/// <summary>Converts target channel array to string.</summary>
		public override string ToString()
		{
			return this.ToString(null);
		}

		/// <summary>Converts target channel array to string with the specified separator inserted between channels.</summary>
		/// <param name="separator">The separator.</param>
		/// <returns></returns>
		public string ToString(char? separator)
		{
			// This is only a starting capacity guess of four characters per tag, for example 20
			// for five tags. The builder grows if the text is longer.
			StringBuilder sb = new StringBuilder(SparseTargetChannels.Length * 4);
			bool is_first_iteration = true;
			foreach (ChannelTag n in SparseTargetChannels)
			{
				// The separator goes only between tags, never before the first or after the last.
				// A null separator, as ToString() passes, joins tags with nothing between them.
				// Three tags with ',' give the three tag texts joined by two commas.
				if (!is_first_iteration&&separator.HasValue) { sb.Append(separator.Value); }
				sb.Append(n.ToString());
				is_first_iteration = false;
			}
			return sb.ToString();
		}

		/// <summary>FirstOrDefault that operates on sparse values only</summary>
		public ChannelTag FirstOrDefaultSparseValue(Func<ChannelTag, bool> predicate)
		{
			// Enumeration stops at the first match. If nothing matches, the result is
			// default(ChannelTag).
			return SparseValuesWhere(predicate).FirstOrDefault();
		}

		/// <summary>Where that operates on sparse values only</summary>
		public IEnumerable<ChannelTag> SparseValuesWhere(Func<ChannelTag, bool> predicate)
		{
			ChannelTags this_collection = this;
			// Values are read through SparseValues rather than the plain enumerator. The predicate
			// runs lazily, once per item, only while the caller enumerates.
			foreach (var indexAndValue in this_collection.SparseValues)
			{
				var channelTag = indexAndValue.Value;
				if (!predicate(channelTag)) { continue; }
				yield return channelTag;
			}
		}
		/// <summary>Gets the enumerator.</summary>
		/// <returns></returns>
		public IEnumerator<ChannelTag> GetEnumerator()
		{
			ChannelTags this_collection = this;
			foreach (var channelTag in this_collection.SparseTargetChannels)
			{
				yield return channelTag;
			}
		}
		System.Collections.IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>Extension methods for ChannelTagType</summary>
	public static class ChannelTagTypeExtensionMethods
	{
		/// <summary>Determines whether this ChannelTagType supports numbers.</summary>
		/// <param name="tagType">Type of the tag.</param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool SupportsNumbers(this ChannelTagType tagType)
		{
			// Only J2534Output supports numbers. Every other ChannelTagType returns false.
			return tagType == ChannelTagType.J2534Output;
		}
	}
}
