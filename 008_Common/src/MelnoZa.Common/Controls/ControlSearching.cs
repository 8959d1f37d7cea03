using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace MelnoZa.Common.Controls
{
	/// <summary>
	/// Provides advanced control location mechanisms for Windows Forms controls.
	/// Supports recursive type-based searching with configurable depth and matching options.
	/// </summary>
	public static class ControlSearching
	{
		/// <summary>
		/// Specifies the search depth for control location operations.
		/// </summary>
		public enum SearchDepth
		{
			/// <summary>
			/// Search only immediate child controls of the parent control.
			/// </summary>
			ImmediateChildControls,

			/// <summary>
			/// Search recursively through all levels of nested child controls.
			/// </summary>
			Recursive
		}

		/// <summary>
		/// Specifies how type matching should be performed during control location operations.
		/// </summary>
		public enum TypeMatching
		{
			/// <summary>
			/// Match only controls of the exact specified type.
			/// </summary>
			MatchExactTypeOnly,

			/// <summary>
			/// Match controls of the specified type and any derived/subclassed types.
			/// </summary>
			MatchExactAndInherited
		}

		/// <summary>
		/// Locates all child controls of the specified type within the parent control.
		/// </summary>
		/// <typeparam name="T">The type of controls to locate. Must inherit from <see cref="Control"/>.</typeparam>
		/// <param name="parentControl">The parent control to search within.</param>
		/// <param name="searchDepth">The depth to search for matching controls. Defaults to <see cref="SearchDepth.Recursive"/>.</param>
		/// <param name="typeMatching">How to match control types. Defaults to <see cref="TypeMatching.MatchExactAndInherited"/>.</param>
		/// <param name="maxListSize">Maximum number of controls to return. Null for unlimited. Defaults to null.</param>
		/// <returns>A list of controls matching the specified criteria. Empty list if no matches found.</returns>
		/// <remarks>
		/// This method performs a recursive search through the control hierarchy, checking each control against
		/// the specified type matching criteria. The search can be limited to immediate children only or
		/// extended to all nested levels based on the searchDepth parameter.
		/// </remarks>
		public static List<T> FindChildControlsOfType<T>(Control parentControl,
			SearchDepth searchDepth = SearchDepth.Recursive,
			TypeMatching typeMatching = TypeMatching.MatchExactAndInherited,
			int? maxListSize = null)
			where T : Control
		{
			// One list is shared through the whole recursion, so the size limit counts matches
			// from every level.
			List<T> list = new List<T>();
			FindChildControlsOfTypeRecurse(parentControl, searchDepth, typeMatching, maxListSize, list);
			return list;
		}

		/// <summary>
		/// Locates the first child control of the specified type within the parent control.
		/// </summary>
		/// <typeparam name="T">The type of control to locate. Must inherit from <see cref="Control"/>.</typeparam>
		/// <param name="parentControl">The parent control to search within.</param>
		/// <param name="searchDepth">The depth to search for matching controls. Defaults to <see cref="SearchDepth.Recursive"/>.</param>
		/// <param name="typeMatching">How to match control types. Defaults to <see cref="TypeMatching.MatchExactAndInherited"/>.</param>
		/// <returns>The first control matching the specified criteria, or null if no match is found.</returns>
		/// <remarks>
		/// This is a convenience method that returns the first matching control found during the search.
		/// Internally calls <see cref="FindChildControlsOfType"/> with a maximum list size of 1.
		/// </remarks>
		public static T FindChildControlOfType<T>(Control parentControl,
			SearchDepth searchDepth = SearchDepth.Recursive,
			TypeMatching typeMatching = TypeMatching.MatchExactAndInherited)
			where T : Control
		{
			// With a limit of 1 the walk stops after the first hit. A parent is tested before its
			// children, and siblings are visited in Controls order.
			List<T> list = FindChildControlsOfType<T>(parentControl, searchDepth, typeMatching, 1);
			if (list.Count == 0)
				return null;
			return list[0];
		}

		private static void FindChildControlsOfTypeRecurse<T>(
			Control parentControl,
			SearchDepth searchDepth,
			TypeMatching typeMatching,
			int? maxListSize,
			List<T> list)
			where T : Control
		{
			Type type = typeof(T);
			// A null parentControl throws NullReferenceException here.
			foreach (Control control in parentControl.Controls)
			{
				// Tested before each child, so a full list ends every pending level. A limit of
				// zero or less returns an empty list.
				if (maxListSize.HasValue && list.Count >= maxListSize)
					return;

				Type controlType = control.GetType();

				// Type filtering mechanism (exact match and/or inherited)
				if (controlType == type || (typeMatching == TypeMatching.MatchExactAndInherited && controlType.IsSubclassOf(type)))
					list.Add(control as T);

				// Recursive descent when configured for deep search operations
				if (searchDepth == SearchDepth.Recursive)
					FindChildControlsOfTypeRecurse<T>(control, SearchDepth.Recursive, typeMatching, maxListSize, list);
			}
		}
	}
}
