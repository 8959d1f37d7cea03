#region Using Directives

using System.Windows;
using System.Windows.Controls;

using Velbebex.MVVM.Extensions;

#endregion

namespace GarraRio.Wpf.Controls.ToolsPanel
{
    /// <summary>
    ///     Individual item for the tools panel presenter.
    /// </summary>
    internal class ToolsPanelPresenterItem : ContentControl
    {
        #region Static Fields

        /// <summary>
        ///     Defines the RequestedHeight Dependency Property.
        /// </summary>
        public static DependencyProperty RequestedHeightProperty =
            DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolsPanelPresenterItem>(
                    param => RequestedHeight), typeof (double), typeof (ToolsPanelPresenterItem),
                new PropertyMetadata((PropertyChangedCallback)null));

        #endregion

        #region Public Properties

        /// <summary>
        ///     A constant rendering size representing the measurement un-zoomed, on a 100% display, travel size
        ///     of a tool in the tool bar.
        /// </summary>
        public static double RequestedHeight => 57;

        #endregion
    }

    /// <summary>
    ///     Element used to display a Tool in the ToolsPanel.
    /// </summary>
    internal sealed class UtilityToolsPresenterItem : ContentControl
    {
        #region Properties

        /// <summary>
        ///     Method the bypasses arranging a layout, usage needed by the parent stackPanel.
        /// </summary>
        /// <param name="finalSize">
        ///     Requesting Size(Measurement) constraint.
        /// </param>
        /// <returns>
        ///     Width and height values that express the total size that was given by the arranging method.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Reports the whole offered size as used and skips the base arrangement of the
            // content, so the parent panel gets back exactly the size it offered.
            return finalSize;
        }

        #endregion
    }

    /// <summary>
    ///     Presenter element that is used for the Utility Tools.
    /// </summary>
    internal sealed class UtilityToolsPresenter : Presenter
    {
    }
}
