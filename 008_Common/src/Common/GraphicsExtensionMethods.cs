namespace MelnoZa.Common;

public static class GraphicsExtensionMethods
{
	/// <summary>
	/// If either endpoint fails, nothing is drawn, and the caller gets no exception or return
	/// value.
	/// </summary>
	public static void SafeDrawLine(this Graphics g, Pen pen, int x1, int y1, int x2, int y2)
	{
		SafeDrawLine(g, pen, new Point(x1, y1), new Point(x2, y2));
	}

	public static void SafeDrawLine(this Graphics g, Pen pen, Point pt1, Point pt2)
	{
		if (pt1.IsValidPoint() && pt2.IsValidPoint())
		{
			g.DrawLine(pen, pt1, pt2);
		}
	}

	public static void SafeDrawLine(this Graphics g, Pen pen, PointF pt1, PointF pt2)
	{
		if (pt1.IsValidPoint() && pt2.IsValidPoint())
		{
			g.DrawLine(pen, pt1, pt2);
		}
	}

	public static void SafeDrawLine(this Graphics g, Pen pen, float x1, float y1, float x2, float y2)
	{
		SafeDrawLine(g, pen, new PointF(x1, y1), new PointF(x2, y2));
	}

	/// <summary>
	/// Right and Bottom are X+Width and Y+Height, so a rectangle at X=999,990 with Width 20 is
	/// skipped because Right is 1,000,010.
	/// </summary>
	public static void SafeDrawRectangle(this Graphics g, Pen pen, Rectangle rect)
	{
		if (rect.IsValidRectangle())
		{
			g.DrawRectangle(pen, rect);
		}
	}

	public static void SafeFillRectangle(this Graphics g, Brush brush, Rectangle rect)
	{
		if (rect.IsValidRectangle())
		{
			g.FillRectangle(brush, rect);
		}
	}

	/// <summary>
	/// The bounds are inclusive, so exactly ±1,000,000 passes; NaN fails the first comparison and
	/// is rejected.
	/// </summary>
	private static bool IsValidXValue(float d)
	{
		if (d >= -1000000f)
		{
			return d <= 1000000f;
		}

		return false;
	}

	private static bool IsValidYValue(float d)
	{
		if (d >= -1000000f)
		{
			return d <= 1000000f;
		}

		return false;
	}

	private static bool IsValidXValue(int d)
	{
		if (d >= -1000000)
		{
			return d <= 1000000;
		}

		return false;
	}

	private static bool IsValidYValue(int d)
	{
		if (d >= -1000000)
		{
			return d <= 1000000;
		}

		return false;
	}

	private static bool IsValidPoint(this PointF d)
	{
		if (IsValidXValue(d.X))
		{
			return IsValidYValue(d.Y);
		}

		return false;
	}

	private static bool IsValidPoint(this Point d)
	{
		if (IsValidXValue(d.X))
		{
			return IsValidYValue(d.Y);
		}

		return false;
	}

	/// <summary>
	/// Only the edges are checked, not the size, so a negative Width still passes if both edges are
	/// in range.
	/// </summary>
	private static bool IsValidRectangle(this Rectangle d)
	{
		if (IsValidXValue(d.Left))
		{
			if (IsValidXValue(d.Right))
			{
				if (IsValidYValue(d.Top))
				{
					return IsValidYValue(d.Bottom);
				}

				return false;
			}

			return false;
		}

		return false;
	}
}
