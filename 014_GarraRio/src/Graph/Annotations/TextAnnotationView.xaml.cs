/*
 * Shows one editable text annotation on a parent Canvas, lets the user move it with a thumb and
 * resize it with thumbs tagged by direction, and keeps a TextAnnotationViewModel in sync. Once the
 * view model arrives as data context, its bounds flow through a BehaviorSubject into a
 * proportional coordinate map and a cached parent rectangle, and absolute position is recomputed
 * from them. Drag handlers change CurrentX, CurrentY, CurrentWidth and CurrentHeight, clamp them
 * to that rectangle, write proportional position and absolute size back, then move the delete and
 * arrow buttons between grid cells near the right or bottom edge. Selection follows keyboard focus
 * of the text box.
 */
using System;
using System.ComponentModel;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Converters;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.GarraRio.Reactive.Annotations;
using Velbebex.Services.FeatureFlagging;
using Velbebex.ViewModels.Annotations;

namespace GarraRio.Wpf.Graph.Annotations;

internal sealed partial class TextAnnotationView : UserControl, INotifyPropertyChanged
{
    /// <summary>
    /// The registered name comes from the property expression, so it always matches the CLR wrapper
    /// below.
    /// </summary>
    public static readonly DependencyProperty CurrentWidthProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<TextAnnotationView>(view => view.CurrentWidth),
        typeof(double),
        typeof(TextAnnotationView),
        new PropertyMetadata(0d));

    public static readonly DependencyProperty CurrentHeightProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<TextAnnotationView>(view => view.CurrentHeight),
        typeof(double),
        typeof(TextAnnotationView),
        new PropertyMetadata(0d));

    /// <summary>
    /// The change callback rebuilds Offset on each X change; CurrentY below does the same for Y.
    /// </summary>
    public static readonly DependencyProperty CurrentXProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<TextAnnotationView>(view => view.CurrentX),
        typeof(double),
        typeof(TextAnnotationView),
        new PropertyMetadata(0d, OnCurrentXChanged));

    public static readonly DependencyProperty CurrentYProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<TextAnnotationView>(view => view.CurrentY),
        typeof(double),
        typeof(TextAnnotationView),
        new PropertyMetadata(0d, OnCurrentYChanged));

    /// <summary>
    /// Left and Top mirror CurrentX and CurrentY; Right and Bottom are always zero.
    /// </summary>
    public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<TextAnnotationView>(view => view.Offset),
        typeof(Thickness),
        typeof(TextAnnotationView),
        new UIPropertyMetadata(new Thickness(0, 0, 0, 0)));

    public static readonly DependencyProperty CurrentValueProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<TextAnnotationView>(view => view.CurrentValue),
        typeof(string),
        typeof(TextAnnotationView),
        new PropertyMetadata((object?)null));

    /// <summary>
    /// The focus logic lives in the CLR setter, so code or bindings that call SetValue directly
    /// change the flag without moving focus.
    /// </summary>
    public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<TextAnnotationView>(view => view.Selected),
        typeof(bool),
        typeof(TextAnnotationView),
        new PropertyMetadata(false));

    /// <summary>
    /// Start layout: delete icon in column 1 and arrows in row 1, with the text box at column 0,
    /// row 0 from the zero defaults below.
    /// </summary>
    private int _arrowButtonRowIndex = 1;
    private int _deleteIconColumnIndex = 1;

    /// <summary>
    /// Set when a width shrink leaves height near text height, or when typing resizes the box;
    /// cleared by any vertical resize. While set, widening snaps height back to the text height.
    /// </summary>
    private bool _heightFollowsText;
    private bool _initialSelectionDone;
    /// <summary>
    /// Raised while the Selected setter moves focus, so the GotFocus and LostFocus handlers it
    /// triggers return early instead of re-entering Selected.
    /// </summary>
    private bool _suppressPropertyUpdates;
    private int _textBoxColumnIndex;
    private int _textBoxRowIndex;

    /// <summary>
    /// Assigned in OnDataContextChanged; ReposDrag checks for null, the other handlers rely on it
    /// being set.
    /// </summary>
    private TextAnnotationViewModel _viewModel = null!;
    private ProportionalCoordinatesMap _coordinatesMap = null!;
    /// <summary>
    /// Last bounds applied from the subject; every clamp and edge test reads it.
    /// </summary>
    private RectangleF _parentAnnotationRectangle;

    public TextAnnotationView() => InitializeComponent();

    /// <summary>
    /// Height the text content needs, used as the floor for CurrentHeight.
    /// </summary>
    private double TextBoxHeight => textBox.ExtentHeight + ValueTable.GetDouble(51);

    /// <summary>
    /// Set in InitializeWithViewModel; RepositionUpDownButtons reads its height to size the
    /// hysteresis band.
    /// </summary>
    private Canvas? ParentCanvas { get; set; }

    public double CurrentWidth
    {
        get => (double)GetValue(CurrentWidthProperty);
        set => SetValue(CurrentWidthProperty, value);
    }

    public double CurrentHeight
    {
        get => (double)GetValue(CurrentHeightProperty);
        set => SetValue(CurrentHeightProperty, value);
    }

    public double CurrentX
    {
        get => (double)GetValue(CurrentXProperty);
        set => SetValue(CurrentXProperty, value);
    }

    public double CurrentY
    {
        get => (double)GetValue(CurrentYProperty);
        set => SetValue(CurrentYProperty, value);
    }

    public Thickness Offset
    {
        get => (Thickness)GetValue(OffsetProperty);
        set => SetValue(OffsetProperty, value);
    }

    public string CurrentValue
    {
        get => (string)GetValue(CurrentValueProperty);
        set => SetValue(CurrentValueProperty, value);
    }

    public bool Selected
    {
        get => (bool)GetValue(SelectedProperty);
        set
        {
            // Unchanged values and calls made while focus is being moved are ignored.
            if (_suppressPropertyUpdates || Selected == value)
            {
                return;
            }

            // Set before the focus calls, since Focus and ClearFocus raise the focus events
            // synchronously.
            _suppressPropertyUpdates = true;

            if (value)
            {
                // Given the guard above, Selected is false here, so selecting always requests
                // focus.
                if (!Selected)
                {
                    textBox.Focus();
                }
            }
            else
            {
                Keyboard.ClearFocus();
            }

            SetValue(SelectedProperty, value);
            _suppressPropertyUpdates = false;
        }
    }

    /// <summary>
    /// Any other sender or value type throws; the double registration means the value check holds
    /// for values WPF accepts.
    /// </summary>
    private static void OnCurrentXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is TextAnnotationView view && e.NewValue is double x)
        {
            view.UpdateOffsetX(x);
            return;
        }

        throw new ArgumentException(
            $"{StringTable.GetString(52042)}{d}{StringTable.GetString(52167)}{e.NewValue}");
    }

    /// <summary>
    /// Pairs the new X with the current Y; X 40 and Y 15 give Thickness(40, 15, 0, 0).
    /// </summary>
    private void UpdateOffsetX(double x) => Offset = new Thickness(x, CurrentY, 0, 0);

    private static void OnCurrentYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is TextAnnotationView view && e.NewValue is double y)
        {
            view.UpdateOffsetY(y);
            return;
        }

        throw new ArgumentException(
            $"{StringTable.GetString(52121)}{d}{StringTable.GetString(50195)}{e.NewValue}");
    }

    private void UpdateOffsetY(double y) => Offset = new Thickness(CurrentX, y, 0, 0);

    /// <summary>
    /// Reached with a negative or zero change, when the left or top edge moves outward and the box
    /// grows. Width 100, x 50, change -20, limit 40: the new x is 30, below 40, so width becomes
    /// 100 + 50 - 40 = 110 and the caller clamps x to 40.
    /// </summary>
    private static (double x, double width) GetTextBoxPositionFromLeftChange(
        double width,
        double leftChange,
        double x,
        float left)
    {
        var sizeLimitedX = x + leftChange;
        var newWidth = width + Math.Abs(leftChange);
        if (sizeLimitedX < left)
        {
            newWidth = width + x - left;
        }

        return (sizeLimitedX, newWidth);
    }

    /// <summary>
    /// Reached with a positive change, when the edge moves inward and the box shrinks. Width 100,
    /// change 30, minimum 80: 80 &lt; 70 fails, so the change is cut to 20 and (x + 20, 80) is
    /// returned.
    /// </summary>
    private static (double x, double width) GetTextBoxPositionFromRightChange(
        double width,
        double rightChange,
        double x,
        double minWidth)
    {
        if (minWidth < width - rightChange)
        {
            return (x + rightChange, width - rightChange);
        }

        var sizeLimitedChange = width - minWidth;
        return (x + sizeLimitedChange, minWidth);
    }

    /// <summary>
    /// The sign picks the case: positive moves the edge right or down and shrinks, otherwise it
    /// grows, and zero leaves x and width as they are unless x is already below the limit.
    /// </summary>
    private static (double x, double width) GetTextBoxPositionFromChanged(
        double width,
        double change,
        double x,
        double minWidth,
        float minPosition)
    {
        if (change > 0)
        {
            return GetTextBoxPositionFromRightChange(width, change, x, minWidth);
        }

        return GetTextBoxPositionFromLeftChange(width, change, x, minPosition);
    }

    /// <summary>
    /// The thumb's Tag holds ResizeDirection flags, so corner thumbs change both axes in one call.
    /// </summary>
    private void Resize(object sender, DragDeltaEventArgs dragDeltaEventArgs)
    {
        if (sender is not Thumb { Tag: ResizeDirection resizeDirection })
        {
            return;
        }

        var newWidth = CurrentWidth;
        var newHeight = CurrentHeight;

        if (Math.Abs(dragDeltaEventArgs.HorizontalChange) > 0)
        {
            if (resizeDirection.HasFlag(ResizeDirection.Right))
            {
                // Width is kept between MinWidth and the room left before the parent rectangle's
                // right edge.
                var newTextBoxWidth = CurrentWidth + dragDeltaEventArgs.HorizontalChange;
                var maxWidth = _parentAnnotationRectangle.Right - CurrentX - ValueTable.GetDouble(10) -
                               ValueTable.GetDouble(7);
                newWidth = Math.Max(MinWidth, Math.Min(maxWidth, newTextBoxWidth));
            }
            else if (resizeDirection.HasFlag(ResizeDirection.Left))
            {
                // Left edge may not pass the parent's left edge shifted by fixed margins; x is
                // clamped to it after the helper.
                var minLeft = _parentAnnotationRectangle.Left + ValueTable.GetFloat(2) - ValueTable.GetFloat(6);

                (var multithreadedNewX, var modifiedNewWidth) = GetTextBoxPositionFromChanged(
                    CurrentWidth,
                    dragDeltaEventArgs.HorizontalChange,
                    CurrentX,
                    textBox.MinWidth,
                    minLeft);

                CurrentX = Math.Max(minLeft, multithreadedNewX);

                newWidth = modifiedNewWidth;
            }

            // Exact equality limits this to the pure left and right thumbs: when they narrow the
            // box and its height is within tolerance of the text height, height starts following
            // the text.
            if (resizeDirection == ResizeDirection.Right &&
                dragDeltaEventArgs.HorizontalChange < 0 ||
                resizeDirection == ResizeDirection.Left &&
                dragDeltaEventArgs.HorizontalChange > 0)
            {
                if (Math.Abs(TextBoxHeight - CurrentHeight) < ValueTable.GetDouble(52))
                {
                    _heightFollowsText = true;
                }
            }

            // Widening lets text wrap less, so a following height drops back to the text height.
            if (resizeDirection == ResizeDirection.Right &&
                dragDeltaEventArgs.HorizontalChange > 0 ||
                resizeDirection == ResizeDirection.Left &&
                dragDeltaEventArgs.HorizontalChange < 0)
            {
                if (_heightFollowsText)
                {
                    newHeight = TextBoxHeight;
                }
            }
        }

        if (Math.Abs(dragDeltaEventArgs.VerticalChange) > 0)
        {
            /*
             * If the bottom of the box is being manipulated.
             */
            if (resizeDirection.HasFlag(ResizeDirection.Down))
            {
                // Height is kept below the room left before the parent's bottom edge; the lower
                // bound reuses MinWidth.
                var height = CurrentHeight + dragDeltaEventArgs.VerticalChange;

                var maxHeight = _parentAnnotationRectangle.Bottom - CurrentY - ValueTable.GetDouble(33) -
                                ValueTable.GetDouble(7);
                newHeight = Math.Max(MinWidth, Math.Min(maxHeight, height));
            }

            /*
             * If the top of the box is being manipulated.
             */
            else if (resizeDirection.HasFlag(ResizeDirection.Up))
            {
                (var newTop, var updatedNewHeight) = GetTextBoxPositionFromChanged(
                    newHeight,
                    dragDeltaEventArgs.VerticalChange,
                    CurrentY,
                    Math.Max(TextBoxHeight, textBox.MinHeight),
                    _parentAnnotationRectangle.Top + ValueTable.GetFloat(2));

                CurrentY = Math.Max(_parentAnnotationRectangle.Top + ValueTable.GetDouble(7), newTop);

                newHeight = updatedNewHeight;
            }

            if (resizeDirection.HasFlag(ResizeDirection.Up) ||
                resizeDirection.HasFlag(ResizeDirection.Down))
            {
                // A vertical drag means the user sized the height by hand, so it stops following
                // the text.
                _heightFollowsText = false;
            }
        }

        CurrentWidth = newWidth;
        // Height never drops below the text height, so text is not clipped.
        CurrentHeight = Math.Max(newHeight, TextBoxHeight);
        // Size goes to the view model first, then proportional position, then button layout, which
        // may reload position.
        UpdateViewModelBounds();
        UpdateViewModelPositionAndSize();
        UpdateTextboxBoundsAndButtons();
    }

    /// <summary>
    /// Left and right shift by the same column-dependent amount, so they invert each other: with
    /// shift k, view-model x 200 gives CurrentX 200 - k and is written back as 200.
    /// </summary>
    private double GetLeftFromOffset(double value) => value - GetPositionOffset();

    private double GetRightFromOffset(double value) => value + GetPositionOffset();

    private int GetPositionOffset() =>
        _deleteIconColumnIndex != 0 ? ValueTable.GetInt(72) : ValueTable.GetInt(37);

    private double GetTopFromOffset(double value) => value - GetVerticalPositionOffset();

    private double GetBottomFromOffset(double value) => value + GetVerticalPositionOffset();

    /// <summary>
    /// Vertical counterpart, with the shift chosen by the arrow button row.
    /// </summary>
    private int GetVerticalPositionOffset() =>
        _arrowButtonRowIndex != 0 ? ValueTable.GetInt(3) : ValueTable.GetInt(9);

    /// <summary>
    /// Clamps a proposed left so the whole control, by ActualWidth, stays inside the parent
    /// rectangle; the result is value plus change, so argument order does not matter.
    /// </summary>
    private double GetRightReverseOffset(double value, double change) =>
        Math.Min(
            _parentAnnotationRectangle.Right - ActualWidth - ValueTable.GetDouble(7) + ValueTable.GetDouble(8),
            value + change);

    private double GetLeftReverseOffset(double value, double change) =>
        Math.Max(
            _parentAnnotationRectangle.Left + ValueTable.GetFloat(2) - ValueTable.GetFloat(6),
            value + change);

    /// <summary>
    /// Floor for a move toward the top; the bottom variant caps using ActualHeight.
    /// </summary>
    private double GetTopReverseOffset(double x, double verticalChange) =>
        Math.Max(_parentAnnotationRectangle.Top + ValueTable.GetFloat(2), x + verticalChange);

    private double GetBottomReverseOffset(double originalY, double verticalChange) =>
        Math.Min(
            _parentAnnotationRectangle.Bottom - ActualHeight - ValueTable.GetDouble(7) + ValueTable.GetDouble(8),
            originalY + verticalChange);

    /// <summary>
    /// Each axis is clamped only on the side it moves toward, and a zero change leaves that axis
    /// untouched. Size is unchanged, so only position is written back.
    /// </summary>
    private void ReposDrag(object sender, DragDeltaEventArgs dragDeltaEventArgs)
    {
        if (_viewModel is null)
        {
            return;
        }

        var left = Offset.Left;
        var top = Offset.Top;

        double? newX;
        if (dragDeltaEventArgs.HorizontalChange > 0)
        {
            newX = GetRightReverseOffset(dragDeltaEventArgs.HorizontalChange, left);
        }
        else if (dragDeltaEventArgs.HorizontalChange < 0)
        {
            newX = GetLeftReverseOffset(dragDeltaEventArgs.HorizontalChange, left);
        }
        else
        {
            newX = null;
        }

        double? newY;
        if (dragDeltaEventArgs.VerticalChange > 0)
        {
            newY = GetBottomReverseOffset(dragDeltaEventArgs.VerticalChange, top);
        }
        else if (dragDeltaEventArgs.VerticalChange < 0)
        {
            newY = GetTopReverseOffset(dragDeltaEventArgs.VerticalChange, top);
        }
        else
        {
            newY = null;
        }

        if (newX is not null)
        {
            CurrentX = newX.Value;
        }

        if (newY is not null)
        {
            CurrentY = newY.Value;
        }

        Selected = true;
        UpdateViewModelPositionAndSize();
        UpdateTextboxBoundsAndButtons();
    }

    /// <summary>
    /// Non-short-circuit | runs both repositioners; if either returns true the absolute position is
    /// reloaded, because the offset shifts depend on the indices they set.
    /// </summary>
    private void UpdateTextboxBoundsAndButtons()
    {
        var deleteButtonMoved = RepositionDeleteButton();
        var arrowButtonsMoved = RepositionUpDownButtons();
        if (deleteButtonMoved | arrowButtonsMoved)
        {
            UpdatePositionFromViewModel();
        }
    }

    /// <summary>
    /// Compares the gap between the parent's right edge and the box end with two thresholds: a
    /// small gap moves the icon to column 0 with mirrored margin, a large one returns it to column
    /// 1, and in between nothing changes, so the icon does not flicker. Either move returns true
    /// even if the index was already set.
    /// </summary>
    private bool RepositionDeleteButton()
    {
        var scaledBounds = _parentAnnotationRectangle.Right;

        var panelEnd = scaledBounds - Offset.Left;

        var textBoxEnd = CurrentWidth + ValueTable.GetDouble(10);

        if (Math.Abs(panelEnd - textBoxEnd) < ValueTable.GetDouble(41))
        {
            DeleteIconColumnIndex = 0;
            TextBoxColumnIndex = 1;
            DeleteButton.Margin = new Thickness(0, ValueTable.GetDouble(53), ValueTable.GetDouble(54), 0);
            return true;
        }

        if (Math.Abs(panelEnd - textBoxEnd) > ValueTable.GetDouble(55))
        {
            DeleteIconColumnIndex = 1;
            TextBoxColumnIndex = 0;
            DeleteButton.Margin = new Thickness(ValueTable.GetDouble(54), ValueTable.GetDouble(53), 0, 0);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Threshold scales with canvas height, and the outer limit adds a fixed gap to it, forming the
    /// same hysteresis band as the delete button; row 0 makes ActiveUp true.
    /// </summary>
    private bool RepositionUpDownButtons()
    {
        var scaledBounds = _parentAnnotationRectangle.Bottom;

        var panelEnd = scaledBounds - Offset.Top;

        var centeredButtonTop = CurrentHeight + ValueTable.GetDouble(33);

        var threshold = ParentCanvas!.ActualHeight / ValueTable.GetDouble(16);

        var offset = threshold + ValueTable.GetDouble(10);

        if (Math.Abs(panelEnd - centeredButtonTop) < threshold)
        {
            ArrowButtonRowIndex = 0;
            TextBoxRowIndex = 1;
            return true;
        }

        if (Math.Abs(panelEnd - centeredButtonTop) > offset)
        {
            ArrowButtonRowIndex = 1;
            TextBoxRowIndex = 0;
            return true;
        }

        return false;
    }

    private void InitializeWithViewModel()
    {
        // Without a Canvas ancestor no wiring happens.
        ParentCanvas = VisualTreeQueries.FindAncestor<Canvas>(this);
        if (ParentCanvas is null)
        {
            return;
        }

        // Seeded with the current bounds, so a subscriber receives them at once.
        var boundsSubject = new BehaviorSubject<RectangleF>(_viewModel.Bounds);

        void PushBounds(RectangleF bounds) => boundsSubject.OnNext(bounds);

        void ApplyBounds(RectangleF bounds)
        {
            _parentAnnotationRectangle = bounds;
            UpdatePositionFromViewModel();
            UpdateTextboxBoundsAndButtons();
        }

        void UnsubscribeLostFocus() => textBox.LostFocus -= LostSelectedFocus;

        void UnsubscribeGotFocus() => textBox.GotFocus -= GotSelectedFocus;

        // Bounds changes on the view model are pushed into the subject; the returned handle is
        // tied to the view model's lifetime via ShouldDispose.
        _viewModel.ShouldDispose(_viewModel.AttachMethodUp(() => _viewModel.Bounds, PushBounds));

        _coordinatesMap = new ProportionalCoordinatesMap(boundsSubject);
        _viewModel.ShouldDispose(_coordinatesMap);

        CurrentWidth = _viewModel.AbsoluteWidth;
        CurrentHeight = _viewModel.AbsoluteHeight;
        CurrentValue = _viewModel.Value;

        // Subscribe replays the seeded bounds and runs ApplyBounds immediately, so the map,
        // ParentCanvas and size must already be set.
        var subscription = boundsSubject.Subscribe(ApplyBounds);
        _viewModel.ShouldDispose(subscription);

        textBox.LostFocus += LostSelectedFocus;
        textBox.GotFocus += GotSelectedFocus;

        // The handler removals are disposed with the view model, alongside the subscriptions.
        _viewModel.ShouldDispose(System.Reactive.Disposables.Disposable.Create(UnsubscribeLostFocus));
        _viewModel.ShouldDispose(System.Reactive.Disposables.Disposable.Create(UnsubscribeGotFocus));
    }

    private void UpdatePositionFromViewModel()
    {
        // Proportional position becomes absolute via the map, then shifts from anchor to control
        // edge.
        CurrentX = GetLeftFromOffset(_coordinatesMap.ProportionalXToAbsolute(_viewModel.ProportionalX));
        CurrentY = GetTopFromOffset(_coordinatesMap.ProportionalYToAbsolute(_viewModel.ProportionalY));
    }

    private void UpdateViewModelBounds()
    {
        _viewModel.AbsoluteWidth = CurrentWidth;
        _viewModel.AbsoluteHeight = CurrentHeight;
    }

    private void UpdateViewModelPositionAndSize()
    {
        _viewModel.ProportionalX =
            _coordinatesMap.AbsoluteXToProportional(GetRightFromOffset(CurrentX));

        _viewModel.ProportionalY =
            _coordinatesMap.AbsoluteYToProportional(GetBottomFromOffset(CurrentY));
    }

    /// <summary>
    /// Button placement is re-evaluated on each render; only the first render selects and focuses
    /// the box.
    /// </summary>
    protected override void OnRender(DrawingContext drawingContext)
    {
        base.OnRender(drawingContext);
        UpdateTextboxBoundsAndButtons();

        if (_initialSelectionDone)
        {
            return;
        }

        Selected = true;
        _initialSelectionDone = true;
    }

    public void ClearSelection() => Selected = false;

    /// <summary>
    /// Ignores focus events raised by the Selected setter itself.
    /// </summary>
    private void GotSelectedFocus(object sender, RoutedEventArgs e)
    {
        if (_suppressPropertyUpdates)
        {
            return;
        }

        Selected = true;
    }

    private void LostSelectedFocus(object sender, RoutedEventArgs e)
    {
        if (_suppressPropertyUpdates)
        {
            return;
        }

        Selected = false;
    }

    #region PropertyChanged

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Each index setter raises PropertyChanged only on a real change, for the XAML bindings that
    /// place grid cells.
    /// </summary>
    public int DeleteIconColumnIndex
    {
        get => _deleteIconColumnIndex;
        set
        {
            if (_deleteIconColumnIndex == value)
            {
                return;
            }

            _deleteIconColumnIndex = value;

            if (PropertyChanged is null)
            {
                return;
            }

            PropertyChanged(this, new PropertyChangedEventArgs(nameof(DeleteIconColumnIndex)));
        }
    }

    public int TextBoxColumnIndex
    {
        get => _textBoxColumnIndex;
        set
        {
            if (_textBoxColumnIndex == value)
            {
                return;
            }

            _textBoxColumnIndex = value;

            if (PropertyChanged is null)
            {
                return;
            }

            PropertyChanged(this, new PropertyChangedEventArgs(nameof(TextBoxColumnIndex)));
        }
    }

    public int ArrowButtonRowIndex
    {
        get => _arrowButtonRowIndex;
        set
        {
            if (_arrowButtonRowIndex == value)
            {
                return;
            }

            _arrowButtonRowIndex = value;

            if (PropertyChanged is not null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(ArrowButtonRowIndex)));
            }

            if (PropertyChanged is not null)
            {
                // ActiveUp and ActiveDown derive from this index, so they are announced with it.
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(ActiveUp)));
            }

            if (PropertyChanged is null)
            {
                return;
            }

            PropertyChanged(this, new PropertyChangedEventArgs(nameof(ActiveDown)));
        }
    }

    public int TextBoxRowIndex
    {
        get => _textBoxRowIndex;
        set
        {
            if (_textBoxRowIndex == value)
            {
                return;
            }

            _textBoxRowIndex = value;

            if (PropertyChanged is null)
            {
                return;
            }

            PropertyChanged(this, new PropertyChangedEventArgs(nameof(TextBoxRowIndex)));
        }
    }

    /// <summary>
    /// Read from the feature flag on each get; no change notification is raised for it.
    /// </summary>
    public bool AddArrowButtonVisible => FeatureFlag.IsEnabled(
        FeatureName.Guided,
        true);

    public bool ActiveUp => ArrowButtonRowIndex == 0;

    public bool ActiveDown => ArrowButtonRowIndex == 1;
    #endregion PropertyChanged

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Other data context types, including null, leave the current view model in place.
        if (e.NewValue is not TextAnnotationViewModel vm)
        {
            return;
        }

        _viewModel = vm;
        InitializeWithViewModel();
    }

    /// <summary>
    /// Copies the text to the view model, rewrites each inserted span, then defers height sync to
    /// Background priority so the text box extent is measured after layout.
    /// </summary>
    private void ChangedAfterText(object sender, TextChangedEventArgs e)
    {
        var heightPending = false;

        // Height only grows unless text was removed: CurrentHeight 80 with text height 60 stays
        // 80, but after a deletion it becomes max(60, 60) = 60.
        void SyncHeight()
        {
            var textBoxHeight = Math.Max(
                heightPending
                    ? TextBoxHeight
                    : CurrentHeight,
                TextBoxHeight);

            if (Math.Abs(textBoxHeight - CurrentHeight) < ValueTable.GetDouble(52))
            {
                return;
            }

            CurrentHeight = textBoxHeight;
            _heightFollowsText = true;
            UpdateViewModelBounds();
        }

        _viewModel.Value = CurrentValue;

        foreach (var change in e.Changes)
        {
            if (change.RemovedLength > 0)
            {
                heightPending = true;
            }

            if (change.AddedLength is 0)
            {
                continue;
            }

            // Selecting only the inserted span confines the replacement to newly typed or pasted
            // text.
            textBox.Select(change.Offset, change.AddedLength);
            if (textBox.SelectedText.Contains(StringTable.GetString(50893)))
            {
                textBox.SelectedText = textBox.SelectedText.Replace(
                    StringTable.GetString(50893),
                    StringTable.GetString(50974));
                textBox.Select(
                    change.Offset + change.AddedLength + StringTable.GetString(50974).Length - 1,
                    0);
                continue;
            }

            // Collapses the temporary selection to a caret after the inserted text.
            textBox.Select(change.Offset + change.AddedLength, 0);
        }

        Dispatcher.BeginInvoke(new Action(SyncHeight), DispatcherPriority.Background);
    }

    private void OnMoveThumbMouseEnter(object sender, MouseEventArgs e)
    {
        // The override applies app-wide, so leaving the thumb must clear it.
        Mouse.OverrideCursor = Cursors.SizeAll;
        e.Handled = true;
    }

    private void OnMoveThumbMouseLeave(object sender, MouseEventArgs e)
    {
        Mouse.OverrideCursor = null;
        e.Handled = true;
    }

    private void OnMoveThumbDragStarted(object sender, DragStartedEventArgs e)
    {
        Selected = true;
        e.Handled = true;
    }

    /// <summary>
    /// Preview runs before the text box handles the click, so a click selects the annotation first.
    /// </summary>
    private void OnTextBoxPreviewMouseLeftDown(object sender, MouseButtonEventArgs e) => Selected = true;
}
