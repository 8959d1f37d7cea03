#region Using Directives

using System.Windows;
using System.Windows.Controls;

using Velbebex.MVVM.Extensions;

#endregion

namespace GarraRio.Wpf.Controls.ToolsPanel
{
    /// <summary>
    ///     A lightweight container for Widgets.
    /// </summary>
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof (ToolsPanelPresenterItem))]
    internal class Presenter : ListBox
    {
        #region Constants and Fields

        /// <summary>
        ///     Defines the Internal Margin Dependency Property.
        /// </summary>
        public static readonly DependencyProperty InternalMarginProperty =
            DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<Presenter>(obj => obj.InternalMargin),
                typeof (int), typeof (Presenter), new UIPropertyMetadata(5));

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="Presenter" /> class.
        /// </summary>
        public Presenter()
        {
            this.SelectionMode = SelectionMode.Single;
            // The selected item follows the CurrentItem of the items' default collection view, and
            // the other way round. Other controls bound to the same collection then see the chosen
            // tool. With single selection there is only one item to keep in step.
            this.IsSynchronizedWithCurrentItem = true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the internal margin.
        /// </summary>
        public int InternalMargin
        {
            // The property is registered as int with a default of 5, so an unset value reads as 5.
            get { return (int) this.GetValue(InternalMarginProperty); }

            set { this.SetValue(InternalMarginProperty, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Creates or identifies the element that is used to display the given item.
        /// </summary>
        /// <returns>An element to display the specified item.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated container has the type named in the StyleTypedProperty attribute, so
            // ItemContainerStyle applies to it.
            return new ToolsPanelPresenterItem();
        }

        /// <summary>
        ///     Determines if the specified item is (or is eligible to be) its own container.
        /// </summary>
        /// <returns>true if the item is its own container, otherwise false.</returns>
        /// <param name="item">The item to check.</param>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that already are ToolsPanelPresenterItem are used as they are. Any other item,
            // including other ContentControls, gets wrapped in a new container.
            return item is ToolsPanelPresenterItem;
        }

        #endregion
    }

    /// <summary>
    ///     Presenter element that is used for the Tools in the Tools Panel.
    /// </summary>
    internal sealed class ToolsPanelPresenter : Presenter
    {
    }
}
