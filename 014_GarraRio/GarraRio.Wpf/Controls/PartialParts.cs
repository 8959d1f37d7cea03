using System.Collections.Generic;
using System.Linq;

using Velbebex.Common.Types.Drawing;

// Members that code of 014 calls on its own partial classes and that no part of them declares.

namespace GarraRio.Wpf.OptionsPanel
{
    internal sealed partial class ChannelOptionsPanelView
    {
        /// <summary>Shows the first tab of the channel now shown.</summary>
        private void RefreshChannelOptions()
        {
            ChannelOptionsTabControl.SelectedIndex = 0;
        }
    }
}

namespace GarraRio.Wpf.Helpers.PopupService
{
    internal sealed partial class PopupWindowContainer
    {
        /// <summary>Whether the popup shows its close button (the same as <see cref="CanClose" />).</summary>
        public bool ShowCloseButton
        {
            get => CanClose;
            set => CanClose = value;
        }
    }
}

namespace Velbebex.Services.Helpers
{
    /// <summary>The colours offered by the colour picker: the channel colours first, then the others.</summary>
    public static class ColorsHelper
    {
        public static IEnumerable<Color> CreateChannelColorButtons()
        {
            return new[]
            {
                Color.FromArgb(255, 31, 119, 180),
                Color.FromArgb(255, 214, 39, 40),
                Color.FromArgb(255, 44, 160, 44),
                Color.FromArgb(255, 227, 155, 0),
                Color.FromArgb(255, 148, 103, 189),
                Color.FromArgb(255, 140, 86, 75),
                Color.FromArgb(255, 227, 119, 194),
                Color.FromArgb(255, 127, 127, 127)
            };
        }

        public static IEnumerable<Color> CreateColorButtons()
        {
            var levels = new byte[] { 0, 128, 255 };
            return from r in levels from g in levels from b in levels select Color.FromArgb(255, r, g, b);
        }
    }
}

namespace GarraRio.Wpf.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    internal sealed partial class CalculatorTextBox
    {
        /// <summary>
        ///     A view-model that holds the edited number (its Value) and the range it must stay in (its Range):
        ///     setting it binds <see cref="ValueSource" /> and <see cref="RangeSource" /> to them.
        /// </summary>
        public static readonly DependencyProperty RealViewModelProperty = DependencyProperty.Register(
            nameof(RealViewModel), typeof(object), typeof(CalculatorTextBox), new PropertyMetadata(null, OnRealViewModelChanged));

        public object RealViewModel
        {
            get => GetValue(RealViewModelProperty);
            set => SetValue(RealViewModelProperty, value);
        }

        private static void OnRealViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (CalculatorTextBox)d;
            BindingOperations.ClearBinding(box, ValueSourceProperty);
            BindingOperations.ClearBinding(box, RangeSourceProperty);
            if (e.NewValue == null)
                return;
            box.SetBinding(ValueSourceProperty, new Binding("Value") { Source = e.NewValue, Mode = BindingMode.TwoWay });
            box.SetBinding(RangeSourceProperty, new Binding("Range") { Source = e.NewValue });
        }
    }

    /// <summary>A plain button of the reference-waveform "add data source" bar.</summary>
    internal sealed class MinerButton : Button
    {
    }
}
