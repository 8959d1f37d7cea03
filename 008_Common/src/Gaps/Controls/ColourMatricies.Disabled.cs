using System.Drawing.Imaging;

namespace MelnoZa.Common.Controls
{
	public static partial class ColourMatricies
	{
		/// <summary>Grey scale at half opacity: the look of a disabled image.</summary>
		public static ColorMatrix DisabledColourMatrix
		{
			get
			{
				return new ColorMatrix(new float[][] {
					new float[] { 0.3f, 0.3f, 0.3f, 0, 0 },
					new float[] { 0.59f, 0.59f, 0.59f, 0, 0 },
					new float[] { 0.11f, 0.11f, 0.11f, 0, 0 },
					new float[] { 0, 0, 0, 0.5f, 0 },
					new float[] { 0, 0, 0, 0, 1 }
				});
			}
		}
	}
}
