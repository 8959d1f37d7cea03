using System.Drawing.Imaging;

namespace MelnoZa.Common.Controls
{
	/// <summary>
	/// Provides pre-configured <see cref="ColorMatrix"/> transformations for image styling and processing.
	/// </summary>
	/// <remarks>
	/// This class offers commonly-used matrices and image attributes that can be applied to images
	/// to show enabled and disabled states.
	/// </remarks>
	/// <example>
	/// <code>
	/// // Apply disabled effect
	/// var attributes = ColourMatricies.DisabledImageAttributes;
	/// graphics.DrawImage(originalImage, rect, 0, 0, originalImage.Width, originalImage.Height, 
	///                    GraphicsUnit.Pixel, attributes);
	/// </code>
	/// </example>
	public static partial class ColourMatricies
	{

		/// <summary>
		/// Each get builds a new matrix, so callers may change it without affecting others.
		/// </summary>
		public static ColorMatrix SlightlyLighterColorMatrix
		{
			get
			{
				var cm = new ColorMatrix();
				cm.Matrix00 = cm.Matrix11 = cm.Matrix22 = 1f;
				// Alpha is scaled by 1.07 while RGB stays unchanged; alpha 200 becomes 214.
				cm.Matrix33 = 1.07f;
				return cm;
			}
		}

		/// <summary>
		/// A new ImageAttributes is created on every get; it is disposable and belongs to the
		/// caller.
		/// </summary>
		public static ImageAttributes DisabledImageAttributes
		{
			get
			{
				ImageAttributes imageAttributes = new ImageAttributes();
				imageAttributes.SetColorMatrix(DisabledColourMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				return imageAttributes;
			}
		}
		public static ColorMatrix EnabledColourMatrix
		{
			get
			{
				// Identity matrix: drawing with it leaves the image unchanged.
				ColorMatrix enabledMatrix = new ColorMatrix(new float[][] {
					new float[] { 1, 0, 0, 0, 0 },      // Row 0: Red channel unchanged
					new float[] { 0, 1, 0, 0, 0 },      // Row 1: Green channel unchanged
					new float[] { 0, 0, 1, 0, 0 },      // Row 2: Blue channel unchanged
					new float[] { 0, 0, 0, 1, 0 },      // Row 3: Alpha (opacity) unchanged
					new float[] { 0, 0, 0, 0, 1 }       // Row 4: Translation (brightness offset)
				});
				return enabledMatrix;
			}
		}
		public static ImageAttributes EnabledImageAttributes
		{
			get
			{
				ImageAttributes imageAttributes = new ImageAttributes();
				imageAttributes.SetColorMatrix(EnabledColourMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				return imageAttributes;
			}
		}
	}
}
