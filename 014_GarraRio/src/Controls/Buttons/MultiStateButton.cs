/*
 * Gives a selected button an integer Index, stored as a dependency property and set either from a
 * constructor argument or to zero.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal class MultiStateButton : SelectedButton, IIndexedButton
    {
        /// <summary>
        /// No metadata is given, so without a local value Index reads as 0.
        /// </summary>
        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register(
            ((Expression<Func<MultiStateButton, object>>) (o => o.Index)).GetPropertyNameFromTypedExpression<MultiStateButton>(),
            typeof(int),
            typeof(SelectedButton));

        public MultiStateButton(int index) {
            Index = index;
        }

        /// <summary>
        /// Assigns 0 explicitly, which stores a local value equal to the default.
        /// </summary>
        public MultiStateButton()
        {
            Index = 0;
        }

        public int Index {
            get { return (int) GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }
    }
}
