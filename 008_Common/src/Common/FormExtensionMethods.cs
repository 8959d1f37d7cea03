namespace MelnoZa.Common;

public static class FormExtensionMethods
{
	public static void KeepHidden(this Form form)
	{
		form.Region = new Region(Rectangle.Empty);
		form.ShowInTaskbar = false;
	}

	public static void CenterWithin(this Form form, Form formToCenterWithin)
	{
		// When the form is larger than the target, the offset goes negative and the form extends
		// past the target's left or top edge.
		var left = (formToCenterWithin.Width - form.Width) / 2 + formToCenterWithin.Left;
		var top = (formToCenterWithin.Height - form.Height) / 2 + formToCenterWithin.Top;
		form.SetBounds(left, top, form.Width, form.Height);
	}

	public static void CenterWithin(this Form form, Screen screen)
	{
		var workingArea = screen.WorkingArea;
		var left = (workingArea.Width - form.Width) / 2 + workingArea.Left;
		var top = (workingArea.Height - form.Height) / 2 + workingArea.Top;
		form.SetBounds(left, top, form.Width, form.Height);
	}
}
