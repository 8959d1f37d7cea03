/*
 * Defines a button for one recent-file entry that places an icon above a small, centred label, and
 * adds icon, file-name and label-height dependency properties. The static constructor registers
 * those properties once for the type, taking each registered name from an expression tree over the
 * matching getter. The instance constructor only sets the inherited label and image layout.
 */
using GarraRio.Wpf.Constants;
using System;
using System.Windows;
using System.Windows.Controls;
using GarraRio.Wpf.Controls.Buttons;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.Extensions;
using ExpressionExtensions = Velbebex.MVVM.Extensions.ExpressionExtensions;

namespace GarraRio.Wpf.Dialogs.RecentFiles;

internal sealed class RecentFileItemButton : ColourImageLabelledButton
{
    #region Fields

    /// <summary>
    /// Assigned in the static constructor, which runs before any instance exists, so the wrappers
    /// below can read them.
    /// </summary>
    public static DependencyProperty IconImageProperty;
    public static DependencyProperty FileNameProperty;
    public static DependencyProperty LabelMaxHeightProperty;

    #endregion

    #region Constructors

    public RecentFileItemButton()
    {
        // XAML attribute values, applied after construction, replace these locally set defaults.
        LabelHorizontalAlignment = HorizontalAlignment.Center;
        LabelVerticalAlignment = VerticalAlignment.Top;
        LabelLocation = Dock.Bottom;
        LabelFontSize = Velbebex.Services.Definitions.Fonts.Small;
        ImageLocation = Dock.Top;
    }

    #endregion

    #region Properties

    #region Dependency Properties

    /// <summary>
    /// Registered without metadata, so it is null until set or bound.
    /// </summary>
    public IImage IconImage
    {
        get => (IImage)GetValue(IconImageProperty);
        set => SetValue(IconImageProperty, value);
    }

    public string FileName
    {
        get => (string)GetValue(FileNameProperty);
        set => SetValue(FileNameProperty, value);
    }

    #endregion

    #region Properties Fields

    public double LabelMaxHeight
    {
        get => (double)GetValue(LabelMaxHeightProperty);
        set => SetValue(LabelMaxHeightProperty, value);
    }

    #endregion

    #endregion

    #region Constructors

    static RecentFileItemButton()
    {
        // Each lambda's body calls the property's getter, and GetPropertyNameFromTypedExpression
        // turns it into the name passed to Register.
        var param = System.Linq.Expressions.Expression.Parameter(typeof(RecentFileItemButton));

        IconImageProperty = DependencyProperty.Register(
            System.Linq.Expressions.Expression.Lambda<Func<RecentFileItemButton, object>>(
                    System.Linq.Expressions.Expression.Property(param, (typeof(RecentFileItemButton)).GetMethod("get_IconImage")), param)
                .GetPropertyNameFromTypedExpression(),
            typeof(IImage), typeof(RecentFileItemButton));

        param = System.Linq.Expressions.Expression.Parameter(typeof(RecentFileItemButton));
        // Double is a value type, so the getter call is wrapped in Convert to object; without it,
        // Expression.Lambda rejects a body whose type does not match the object return type.
        LabelMaxHeightProperty = DependencyProperty.Register(
            System.Linq.Expressions.Expression.Lambda<Func<RecentFileItemButton, object>>(
                    System.Linq.Expressions.Expression.Convert(
                        System.Linq.Expressions.Expression.Property(param, (typeof(RecentFileItemButton)).GetMethod("get_LabelMaxHeight"))
                        , typeof(object)), param)
                .GetPropertyNameFromTypedExpression(),
            typeof(double), typeof(RecentFileItemButton), new PropertyMetadata(Constants.Layout.Recents.DefaultButtonLabelMaxHeight));

        param = System.Linq.Expressions.Expression.Parameter(typeof(RecentFileItemButton));
        // Defaults to an empty string rather than null.
        FileNameProperty = DependencyProperty.Register(
            System.Linq.Expressions.Expression.Lambda<Func<RecentFileItemButton, object>>(
                    System.Linq.Expressions.Expression.Property(param, (typeof(RecentFileItemButton)).GetMethod("get_FileName")), param)
                .GetPropertyNameFromTypedExpression(),
            typeof(string), typeof(RecentFileItemButton), new PropertyMetadata(System.String.Empty));
    }

    #endregion
}
