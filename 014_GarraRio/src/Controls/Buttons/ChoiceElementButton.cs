/*
 * Binds a choice button to a synchronized choice view model by wiring the button's content,
 * enabled state, selection state and command to that view model's properties through code-built
 * bindings instead of XAML.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Velbebex.MVVM.Extensions;
using Velbebex.ViewModels.Base;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class ChoiceElementButton : MultiStateButton
    {
        #region CTOR

        public ChoiceElementButton(int id) : base(id)
        {

        }

        public ChoiceElementButton()
        {

        }
        #endregion

        #region Actions

        /// <summary>
        /// Call again whenever the view model changes: each SetBinding replaces the binding already
        /// on that property. Paths reuse the registered names of the button's own dependency
        /// properties, so the view model must expose properties with those same names. For example,
        /// Content binds to the view model's Name property.
        /// </summary>
        public void DataContextChanged(SynchronizedChoiceItemViewModelBase dataContext)
        {
            Binding contentBinding = new Binding
            {
                Source = dataContext,
                Path = new PropertyPath(NameProperty.Name)
            },
            isEnabledBinding = new Binding
            {
                Source = dataContext,
                Path = new PropertyPath(IsEnabledProperty.Name)
            },
            isSelectedBinding = new Binding
            {
                Source = dataContext,
                Path = new PropertyPath(IsSelectedProperty.Name)
            },
            commandBinding = new Binding();

            commandBinding.Source = dataContext;
            // The command path comes from a typed expression, so renaming the view model's Select
            // member renames the binding path with it.
            commandBinding.Path = new PropertyPath(ExpressionExtensions.GetPropertyNameFromTypedExpression<SynchronizedChoiceItemViewModelBase>(x => x.Select));

            SetBinding(ContentProperty, contentBinding);
            SetBinding(IsEnabledProperty, isEnabledBinding);
            SetBinding(IsSelectedProperty, isSelectedBinding);
            SetBinding(CommandProperty, commandBinding);
        }
        #endregion
    }
}
