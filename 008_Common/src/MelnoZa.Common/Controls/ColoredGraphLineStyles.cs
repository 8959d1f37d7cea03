using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using Velbebex.Collections.Generic.SparseArrayTools;

namespace MelnoZa.Common.Controls
{
	/// <summary>
	/// Provides consistent color/line styles for graph displays, keyed by scope channel index.
	/// 
	/// A fixed set of default colors is assigned to the first channel indexes, the virtual channels associated
	/// with the triaxial physical channels get subdued colors, and any other channel receives a random color
	/// (avoiding greyish, too dark and too bright colors) the first time its style is requested.
	/// </summary>
	public static class ColoredGraphLineStyles
	{
		private static readonly SparseArray<GraphLineStyle> colorList;
		private static readonly Random random;
		private static readonly Lock thread_sync;

		static ColoredGraphLineStyles()
		{
			random = new Random();
			thread_sync = new Lock();
			// A null slot means no style yet; GetLineStyle fills such slots on first request.
			colorList = new SparseArray<GraphLineStyle>((GraphLineStyle)null, 0) { ExpandOnWrite = true };

			// Defaults must be in place before any caller can reach GetLineStyle, which the static
			// constructor guarantees.
			PopulateDefaultColors();
		}

		public static GraphLineStyle GetLineStyle(ScopeChannelIndex index)
		{
			// The lock makes the read-then-assign atomic, so two threads asking for the same
			// unassigned channel get the same random style.
			using (thread_sync.EnterScope())
			{
				GraphLineStyle lineStyle = colorList[(int)index];
				if (lineStyle == null)
				{
					lineStyle = GetNewRandomStyle();
					colorList[(int)index] = lineStyle;
				}
				return lineStyle;
			}
		}
		public static System.Drawing.Color GetColor(ScopeChannelIndex index)
		{
			return GetLineStyle(index).Color;
		}
		/// <summary>
		/// Assigns more subtle colors to the virtual channels associated with the triaxial physical channels
		/// </summary>
		public static void ApplySubtleColoredTriaxialLineStyles()
		{
			using (thread_sync.EnterScope())
			{
				// Each association list must hold at least three indexes, or the third assignment
				// throws.
				var accelAssociations = ChannelIndexesNamesAndNumbers.GetAssociatedVirtualChannelIndexesForPhysicalChannel(ScopeChannelIndex.ACCEL_X);
				colorList[(int)accelAssociations[0]] = new GraphLineStyle(Color.FromArgb(120, 0, 0, 120), DashStyle.Solid, 1f);//blue (dull)
				colorList[(int)accelAssociations[1]] = new GraphLineStyle(Color.FromArgb(120, 0, 121, 120), DashStyle.Solid, 1f);//teal (dull)
				colorList[(int)accelAssociations[2]] = new GraphLineStyle(Color.FromArgb(120, 0, 122, 120), DashStyle.Solid, 1f);//teal (dull)

				var gyroAssociations = ChannelIndexesNamesAndNumbers.GetAssociatedVirtualChannelIndexesForPhysicalChannel(ScopeChannelIndex.GYRO_X);
				colorList[(int)gyroAssociations[0]] = new GraphLineStyle(Color.FromArgb(120, 120, 0, 0), DashStyle.Solid, 1f);//red (dull)
				colorList[(int)gyroAssociations[1]] = new GraphLineStyle(Color.FromArgb(120, 120, 18, 123), DashStyle.Solid, 1f);//purple (dull)
				colorList[(int)gyroAssociations[2]] = new GraphLineStyle(Color.FromArgb(120, 120, 61, 120), DashStyle.Solid, 1f);//mauve (dull)

				var magAssociations = ChannelIndexesNamesAndNumbers.GetAssociatedVirtualChannelIndexesForPhysicalChannel(ScopeChannelIndex.MAGNETIC_FIELD_X);
				colorList[(int)magAssociations[0]] = new GraphLineStyle(Color.FromArgb(120, 0, 124, 0), DashStyle.Solid, 1f);//green (dull)
				colorList[(int)magAssociations[1]] = new GraphLineStyle(Color.FromArgb(120, 99, 125, 0), DashStyle.Solid, 1f);//yellowish green (dull)
				colorList[(int)magAssociations[2]] = new GraphLineStyle(Color.FromArgb(120, 0, 99, 64), DashStyle.Solid, 1f);//pine green (dull)

				var windAssociations = ChannelIndexesNamesAndNumbers.GetAssociatedVirtualChannelIndexesForPhysicalChannel(ScopeChannelIndex.WIND_N);
				colorList[(int)windAssociations[0]] = new GraphLineStyle(Color.FromArgb(120, 120, 126, 0), DashStyle.Solid, 1f);//olive (dull)
				colorList[(int)windAssociations[1]] = new GraphLineStyle(Color.FromArgb(120, 127, 53, 0), DashStyle.Solid, 1f);//orange (dull)
				colorList[(int)windAssociations[2]] = new GraphLineStyle(Color.FromArgb(120, 128, 129, 57), DashStyle.Solid, 1f);//olive (dull)
			}
		}
		/// <summary>
		/// Defaults are appended in order, so the channel index of each colour is its position
		/// here. The triaxial styles are applied afterwards, so they win if any index overlaps.
		/// </summary>
		private static void PopulateDefaultColors()
		{
			colorList.Add(new GraphLineStyle(Color.Blue, DashStyle.Solid, 1f));
			colorList.Add(new GraphLineStyle(Color.Red, DashStyle.Solid, 1f));
			colorList.Add(new GraphLineStyle(Color.Green, DashStyle.Solid, 1f));
			colorList.Add(new GraphLineStyle(Color.Orange, DashStyle.Solid, 1f));
			colorList.Add(new GraphLineStyle(Color.Violet, DashStyle.Solid, 1f));
			colorList.Add(new GraphLineStyle(Color.Indigo, DashStyle.Solid, 1f));
			colorList.Add(new GraphLineStyle(Color.Lime, DashStyle.Solid, 1f));

			ApplySubtleColoredTriaxialLineStyles();
		}

		/// <summary>
		/// Rejects all-dark, all-bright and near-grey colours. Example: (40, 60, 50) is 10+10+0 =
		/// 20 from grey 50, under the spread of 60, so it is rejected; (0, 125, 0) is at least 125
		/// from every grey and passes.
		/// </summary>
		private static bool IsMatchTooClose(int red, int green, int blue)
		{
			const int requiredIntensitySpread = 60;
			const int minIntensity = 6;
			const int maxIntensity = 125;

			bool allTooDark = red < minIntensity && green < minIntensity && blue < minIntensity;
			bool allTooBright = red > maxIntensity && green > maxIntensity && blue > maxIntensity;

			if (allTooDark || allTooBright)
				return true;

			// Greys 0 to 130 cover the full range GetNewRandomStyle draws from.
			for (int grey = 0; grey < maxIntensity + 6; grey++)
			{
				if (Math.Abs(red - grey) + Math.Abs(green - grey) + Math.Abs(blue - grey) < requiredIntensitySpread)
					return true;
			}

			return false;
		}

		private static GraphLineStyle GetNewRandomStyle()
		{
			const int minIntensity = 0;
			const int maxIntensity = 125;

			int randomRed, randomGreen, randomBlue;
			randomRed = randomGreen = randomBlue = 0;

			// After 40 rejected draws the last candidate is kept anyway, so the loop always ends
			// but the colour may still be greyish.
			int attempts = 40;
			while (attempts-- > minIntensity)
			{
				// The upper bound of Next is exclusive, so each component is 0 to 130.
				randomRed = random.Next(minIntensity, maxIntensity + 6);
				randomGreen = random.Next(minIntensity, maxIntensity + 6);
				randomBlue = random.Next(minIntensity, maxIntensity + 6);
				if (IsMatchTooClose(randomRed, randomGreen, randomBlue))
					continue;
				break;
			}
			// Alpha 120 keeps random lines as translucent as the triaxial ones.
			return new GraphLineStyle(Color.FromArgb(120, randomRed, randomGreen, randomBlue), DashStyle.Solid, 1f);
		}
	}
}
