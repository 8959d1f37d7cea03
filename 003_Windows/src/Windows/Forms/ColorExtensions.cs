/*
 * Extension helpers that derive new colors channel by channel: brightness methods scale or offset
 * red, green and blue and keep alpha, Add sums two colors as opaque, and LinearInterpolate blends
 * all four channels. KnownColor overloads convert with Color.FromKnownColor and defer to the Color
 * versions.
 */
using System.Drawing;
using Velbebex.Numerics;

namespace Velbebex.Windows.Forms
{
	public static class ColorExtensions
	{
		public const int MaximumColorIntensity = 255;
		public const int MinimumColorIntensity = 0;

		public static Color MultiplyBrightness(this Color color, double brightnessMultiplier)
		{
			// Clamping before Floor keeps each channel within 0 to 255; e.g. R 200 times 1.5 is
			// 300, clamped to 255, and R 101 times 0.5 is 50.5, floored to 50.
			int newRed = (int)Math.Floor(((double)color.R * brightnessMultiplier).Clamp(MinimumColorIntensity, MaximumColorIntensity));
			int newGreen = (int)Math.Floor(((double)color.G * brightnessMultiplier).Clamp(MinimumColorIntensity, MaximumColorIntensity));
			int newBlue = (int)Math.Floor(((double)color.B * brightnessMultiplier).Clamp(MinimumColorIntensity, MaximumColorIntensity));

			return Color.FromArgb(color.A, newRed, newGreen, newBlue);
		}

		public static Color MultiplyBrightness(this KnownColor knownColor, double brightnessMultiplier)
		{
			return MultiplyBrightness(Color.FromKnownColor(knownColor), brightnessMultiplier);
		}

		public static Color AdjustBrightness(this Color color, int valueToAddToColorComponentValues)
		{
			int newRed = ((int)color.R + valueToAddToColorComponentValues).Clamp(MinimumColorIntensity, MaximumColorIntensity);
			int newGreen = ((int)color.G + valueToAddToColorComponentValues).Clamp(MinimumColorIntensity, MaximumColorIntensity);
			int newBlue = ((int)color.B + valueToAddToColorComponentValues).Clamp(MinimumColorIntensity, MaximumColorIntensity);

			return Color.FromArgb(color.A, newRed, newGreen, newBlue);
		}

		public static Color AdjustBrightness(this KnownColor knownColor, int valueToAddToColorComponentValues)
		{
			return AdjustBrightness(Color.FromKnownColor(knownColor), valueToAddToColorComponentValues);
		}

		public static Color Add(this Color color1, Color color2)
		{
			const int maximumIntensity = 255;

			int newRed = ((int)color1.R + color2.R).ClampToMaximum(maximumIntensity);
			int newGreen = ((int)color1.G + color2.G).ClampToMaximum(maximumIntensity);
			int newBlue = ((int)color1.B + color2.B).ClampToMaximum(maximumIntensity);

			// Alpha of both inputs is ignored and the result is opaque; only an upper cap is
			// applied because two byte values never sum below zero.
			return Color.FromArgb(alpha: maximumIntensity, red: newRed, green: newGreen, blue: newBlue);
		}

		public static Color LinearInterpolate(this Color start, Color end, double strength)
		{
			// Strength is not limited, so values outside 0 to 1 can give components outside 0 to
			// 255, which Color.FromArgb rejects with an ArgumentException; the casts truncate,
			// e.g. R from 10 to 20 at 0.25 is 12.5, stored as 12.
			return Color.FromArgb
			((int)(start.A + (end.A - start.A) * strength),
			(int)(start.R + (end.R - start.R) * strength),
			(int)(start.G + (end.G - start.G) * strength),
			(int)(start.B + (end.B - start.B) * strength));
		}

		public static Color LinearInterpolate(this KnownColor start, KnownColor end, double strength)
		{
			var color = Color.FromKnownColor(start);
			var other = Color.FromKnownColor(end);

			return color.LinearInterpolate(other, strength);
		}

		public static Color LinearInterpolate(this KnownColor start, Color end, double strength)
		{
			return Color.FromKnownColor(start).LinearInterpolate(end, strength);
		}
	}
}
