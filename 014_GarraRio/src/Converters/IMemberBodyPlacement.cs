using System;
using System.Windows;
using GarraRio.Wpf.Viewports;

namespace Converters
{
	/// <summary>
	/// Placement of a member body view
	/// </summary>
	internal interface IMemberBodyPlacement
	{
		/// <summary>
		/// This interface only reads placement values; Arrange is its only action.
		/// </summary>
		Point AnchorPoint { get; }

		Point OffsetPoint { get; }

		Guid MemberId { get; }

		MemberBodyView BodyView { get; }

		void Arrange();
	}
}
