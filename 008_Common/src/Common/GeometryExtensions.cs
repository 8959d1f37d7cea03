namespace MelnoZa.Common;

public static class GeometryExtensions
{
	public static PointF ToPointF(this Point point)
	{
		return new PointF(point.X, point.Y);
	}

	public static float DistanceTo(this PointF point, PointF other)
	{
		return (float)Math.Sqrt(Math.Pow(point.X - other.X, 2.0) + Math.Pow(point.Y - other.Y, 2.0));
	}

	public static Rectangle ToRectangle(this RectangleF rect)
	{
		// Each field rounds on its own with Math.Round's default banker's rounding, so 2.5 becomes
		// 2.
		return new Rectangle((int)Math.Round(rect.X), (int)Math.Round(rect.Y), (int)Math.Round(rect.Width), (int)Math.Round(rect.Height));
	}
}
