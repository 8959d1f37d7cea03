using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Converters;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Messaging;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.WPF.Extensions;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.MainView;
using Point = Velbebex.Common.Types.Drawing.Point;
using Size = Velbebex.Common.Types.Drawing.Size;

namespace GarraRio.Wpf.Helpers.PopupService
{
    /// <summary>
    /// A basic popup window. WPF.
    /// </summary>
    internal sealed partial class PopupWindow : IPopupWindow, IPopupSize, IDisposable
    {
        #region Properties and backers
        /// <summary>
        /// The position of the pointer-tip, if it has one.
        /// </summary>
        public IPopupPosition PointerTip { get; set; }

        /// <summary>
        /// A dependency property for: <see cref="HasTitleBar"/>.
        /// </summary>
        public static readonly DependencyProperty HasTitleBarProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.HasTitleBar), typeof (bool), typeof (PopupWindow), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsArrange, HasTitleBarPropertyChanged));

        private static void HasTitleBarPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Has a title-bar and integrated title, or does not: <code>false</code>: will not display a title-bar, or title.
        /// </summary>
        public bool HasTitleBar
        {
            get => (bool) GetValue(HasTitleBarProperty);
            set => SetValue(HasTitleBarProperty, value);
        }

        /// <summary>
        /// A dependency property for: <see cref="TitleString"/>.
        /// </summary>
        public static readonly DependencyProperty TitleStringProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.TitleString), typeof (string), typeof (PopupWindow), null);

        /// <summary>
        /// The Title-String.
        /// </summary>
        public string TitleString
        {
            get => (string) GetValue(TitleStringProperty);
            set => SetValue(TitleStringProperty, value);
        }

        /// <summary>
        /// A dependency property for: <see cref="HasPointer"/>.
        /// </summary>
        public static readonly DependencyProperty HasPointerProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.HasPointer), typeof (bool), typeof (PopupWindow), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Has a pointer-tip: <code>true</code>, or not: <code>false</code>.
        /// </summary>
        public bool HasPointer
        {
            get => (bool) GetValue(HasPointerProperty);
            set => SetValue(HasPointerProperty, value);
        }

        /// <summary>
        /// A dependency property for: <see cref="Body"/>.
        /// </summary>
        public static readonly DependencyProperty BodyProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.Body), typeof (FrameworkElement), typeof (PopupWindow), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, BodyPropertyChanged));

        private static void BodyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// The content. Can be displayed in a popup window on screen, or on a popup linked to another UIElement.
        /// </summary>
        /// <remarks>Must be a <see cref="FrameworkElement"/> if set from other code. It can be, and probably is, any <see cref="UIElement"/> if set in <c>XAML</c>.</remarks>
        public FrameworkElement Body
        {
            get => (FrameworkElement) GetValue(BodyProperty);
            set => SetValue(BodyProperty, value);
        }

        public static readonly DependencyProperty CanMinimizeProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.CanMinimize), typeof(bool), typeof(PopupWindow), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, OnCanMinimizeChanged));

        /// <summary>
        /// Turning the option off always restores. Turning it on restores unless the window is
        /// already minimized.
        /// </summary>
        private static void OnCanMinimizeChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            if (!(a is PopupWindow pw) || !(b.NewValue is bool)) return;
            if ((bool) b.NewValue)
            {
                if (pw.IsMinimized) pw.Minimize();
                else pw.Restore();
            }
            else pw.Restore();
        }

        /// <summary>
        /// Determines if the window can be minimized.
        /// </summary>
        public bool CanMinimize
        {
            get => (bool)GetValue(CanMinimizeProperty);
            set => SetValue(CanMinimizeProperty, value);
        }

        /// <summary>
        /// The key of the read-only dependency property: <see cref="IsMinimized"/>.
        /// </summary>
        public static readonly DependencyPropertyKey isMinimizedKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.IsMinimized), typeof(bool), typeof(PopupWindow), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, MinimizedPropertyPropertyChanged));

        /// <summary>
        /// A dependency property for: <see cref="IsMinimized"/>.
        /// </summary>
        public static readonly DependencyProperty IsMinimizedProperty = isMinimizedKey.DependencyProperty;

        /// <summary>
        /// The Minimized and Restored notifications fire only while CanMinimize is true.
        /// </summary>
        private static void MinimizedPropertyPropertyChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            if (!(a is PopupWindow pw) || !pw.CanMinimize || !(b.NewValue is bool)) return;
            if ((bool)b.NewValue) pw.OnMinimized();
            else pw.OnRestored();
        }

        bool SetIsMinimized(bool v)
        {
            SetValue(isMinimizedKey, v);
            return true;
        }

        /// <summary>
        /// <code>true</code>: is currently minimized; <code>false</code>: otherwise.
        /// </summary>
        [ReadOnly(true)]
        public bool IsMinimized => (bool) GetValue(IsMinimizedProperty);

        /// <summary>
        /// A dependency property for: <see cref="MinimizedCommand"/>.
        /// </summary>
        public static readonly DependencyProperty MinimizedCommandProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.MinimizedCommand), typeof (ICommand), typeof (PopupWindow), new FrameworkPropertyMetadata(null, OnMinimizedCommandChanged));

        private static void OnMinimizedCommandChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
        }

        /// <summary>
        /// The command to run when the popup is minimized.
        /// </summary>
        public ICommand MinimizedCommand
        {
            get => (ICommand) GetValue(MinimizedCommandProperty);
            set => SetValue(MinimizedCommandProperty, value);
        }

        /// <summary>
        /// A dependency property for: <see cref="RestoredCommand"/>.
        /// </summary>
        public static readonly DependencyProperty RestoredCommandProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.RestoredCommand), typeof (ICommand), typeof (PopupWindow), new FrameworkPropertyMetadata(null, OnRestoredCommandChanged));

        /// <summary>
        /// A dependency property for: <see cref="RestoreButtonVisible"/>.
        /// </summary>
        public static readonly DependencyProperty RestoreButtonVisibleProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.RestoreButtonVisible), typeof(bool), typeof(PopupWindow), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, OnRestoreButtonVisibleChanged));

        private static void OnRestoreButtonVisibleChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
        }

        private static void OnRestoredCommandChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
        }

        /// <summary>
        /// The command to run when the popup is restored from a min/maximized state.
        /// </summary>
        public ICommand RestoredCommand
        {
            get => (ICommand) GetValue(RestoredCommandProperty);
            set => SetValue(RestoredCommandProperty, value);
        }

        /// <summary>
        /// The visibility of the "Restore" button.
        /// </summary>
        public bool RestoreButtonVisible
        {
            get => (bool)GetValue(RestoreButtonVisibleProperty);
            set => SetValue(RestoreButtonVisibleProperty, value);
        }

        /// <summary>
        /// A dependency property for: <see cref="CanMaximize"/>.
        /// </summary>
        public static readonly DependencyProperty CanMaximizeProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.CanMaximize), typeof (bool), typeof (PopupWindow), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, OnCanMaximizeChanged));

        /// <summary>
        /// Turning the option off always restores. Turning it on restores unless the window is
        /// already maximized.
        /// </summary>
        private static void OnCanMaximizeChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            if (!(a is PopupWindow pw) || !(b.NewValue is bool)) return;
            if ((bool) b.NewValue)
            {
                if (pw.IsMaximized) pw.Maximize();
                else pw.Restore();
            }
            else pw.Restore();
        }

        /// <summary>
        /// Determines if the window can be maximized.
        /// </summary>
        public bool CanMaximize
        {
            get => (bool) GetValue(CanMaximizeProperty);
            set => SetValue(CanMaximizeProperty, value);
        }

        /// <summary>
        /// A dependency property for: <see cref="MaximizeButtonVisible"/>.
        /// </summary>
        public static readonly DependencyProperty MaximizeButtonVisibleProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.MaximizeButtonVisible), typeof(bool), typeof(PopupWindow), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, OnMaximizeButtonVisibleChanged));

        private static void OnMaximizeButtonVisibleChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
        }

        /// <summary>
        /// The visibility of the "Maximize" button.
        /// </summary>
        public bool MaximizeButtonVisible
        {
            get => (bool) GetValue(MaximizeButtonVisibleProperty);
            set => SetValue(MaximizeButtonVisibleProperty, value);
        }

        /// <summary>
        /// The key of the read-only dependency property: <see cref="IsMaximized"/>.
        /// </summary>
        public static readonly DependencyPropertyKey isMaximizedKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.IsMaximized), typeof (bool), typeof (PopupWindow), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, MaximizedPropertyPropertyChanged));

        /// <summary>
        /// A dependency property for: <see cref="IsMaximized"/>.
        /// </summary>
        public static readonly DependencyProperty IsMaximizedProperty = isMaximizedKey.DependencyProperty;

        /// <summary>
        /// The Maximized and Restored notifications fire only while CanMaximize is true.
        /// </summary>
        private static void MaximizedPropertyPropertyChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            if (!(a is PopupWindow pw) || !pw.CanMaximize || !(b.NewValue is bool)) return;
            if ((bool) b.NewValue) pw.OnMaximized();
            else pw.OnRestored();
        }

        void SetIsMaximized(bool v)
        {
            SetValue(isMaximizedKey, v);
        }

        /// <summary>
        /// <code>true</code>: is currently maximized; <code>false</code>: otherwise.
        /// </summary>
        [ReadOnly(true)]
        public bool IsMaximized => (bool) GetValue(IsMaximizedProperty);

        /// <summary>
        /// A dependency property for: <see cref="MaximizedCommand"/>.
        /// </summary>
        public static readonly DependencyProperty MaximizedCommandProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.MaximizedCommand), typeof (ICommand), typeof (PopupWindow), new FrameworkPropertyMetadata(null, OnMaximizedCommandChanged));

        private static void OnMaximizedCommandChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
        }

        /// <summary>
        /// The command to run when the popup is maximized.
        /// </summary>
        public ICommand MaximizedCommand
        {
            get => (ICommand) GetValue(MaximizedCommandProperty);
            set => SetValue(MaximizedCommandProperty, value);
        }

        /// <summary>
        /// A dependency property for: <see cref="CanClose"/>.
        /// </summary>
        public static readonly DependencyProperty CanCloseProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.CanClose), typeof (bool), typeof (PopupWindow), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure, CanClosePropertyChanged));

        private static void CanClosePropertyChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
        }
        
        /// <summary>
        /// A dependency property for: <see cref="ClosePopsDown"/>.
        /// </summary>
        public static readonly DependencyProperty ClosePopsDownProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.ClosePopsDown), typeof (bool), typeof (PopupWindow), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure, ClosePopsDownPropertyChanged));

        private static void ClosePopsDownPropertyChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
        }

        /// <summary>
        /// Determines if the popup can be closed.
        /// </summary>
        public bool CanClose
        {
            get => (bool) GetValue(CanCloseProperty);
            set => SetValue(CanCloseProperty, value);
        }

        /// <summary>
        /// <code>true</code>: will pop-down the popup on close. <code>false</code>: will not.
        /// </summary>
        public bool ClosePopsDown
        {
            get => (bool)GetValue(ClosePopsDownProperty);
            set => SetValue(ClosePopsDownProperty, value);
        }

        /// <summary>
        /// The key of the read-only dependency property: <see cref="IsClosed"/>.
        /// </summary>
        public static readonly DependencyPropertyKey isClosedKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.IsClosed), typeof (bool), typeof (PopupWindow), new FrameworkPropertyMetadata(true, IsClosedPropertyChanged));

        /// <summary>
        /// A dependency property for: <see cref="IsClosed"/>.
        /// </summary>
        public static readonly DependencyProperty IsClosedProperty = isClosedKey.DependencyProperty;

        /// <summary>
        /// IsClosed starts as true, so the first change to false comes from the first activation
        /// and raises Opened. The popup service pops the window down before Closed handlers and
        /// ClosedCommand run.
        /// </summary>
        private static void IsClosedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (!(obj is PopupWindow p) || !(args.NewValue is bool)) return;
            if ((bool) args.NewValue)
            {
                if (p.ClosePopsDown) MyPopupService.PopDown(p);
                p.OnClosed();
            }
            else p.OnOpened();
        }

        void SetIsClosed(bool v)
        {
            SetValue(isClosedKey, v);
        }

        /// <summary>
        /// <code>true</code>: is currently closed; <code>false</code>: otherwise.
        /// </summary>
        [ReadOnly(true)]
        public bool IsClosed=> (bool) GetValue(IsClosedProperty);

        /// <summary>
        /// A dependency property for: <see cref="ClosedCommand"/>.
        /// </summary>
        public static readonly DependencyProperty ClosedCommandProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.ClosedCommand), typeof (ICommand), typeof (PopupWindow), new FrameworkPropertyMetadata(null, OnClosedCommandChanged));

        private static void OnClosedCommandChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
        }

        /// <summary>
        /// The command to run when the popup is closed.
        /// </summary>
        public ICommand ClosedCommand
        {
            get => (ICommand) GetValue(ClosedCommandProperty);
            set => SetValue(ClosedCommandProperty, value);
        }

        /// <summary>
        /// A dependency property for: <see cref="OpenedCommand"/>.
        /// </summary>
        public static readonly DependencyProperty OpenedCommandProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.OpenedCommand), typeof (ICommand), typeof (PopupWindow), new FrameworkPropertyMetadata(null, OnOpenedCommandChanged));

        private static void OnOpenedCommandChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
        }

        /// <summary>
        /// The command to run when the popup is opened.
        /// </summary>
        public ICommand OpenedCommand
        {
            get => (ICommand) GetValue(OpenedCommandProperty);
            set => SetValue(OpenedCommandProperty, value);
        }

        /// <summary>
        /// A dependency property for: <see cref="CanSelect"/>.
        /// </summary>
        public static readonly DependencyProperty CanSelectProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.CanSelect), typeof (bool), typeof (PopupWindow), new FrameworkPropertyMetadata(true, CanSelectPropertyChanged));

        private static void CanSelectPropertyChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
        }
        
        /// <summary>
        /// The key of the read-only dependency property: <see cref="IsSelected"/>.
        /// </summary>
        public static DependencyPropertyKey isSelectedKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.IsSelected), typeof (bool), typeof (PopupWindow), new FrameworkPropertyMetadata(false, IsSelectedPropertyChanged));

        /// <summary>
        /// A dependency property for: <see cref="IsSelected"/>.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = isSelectedKey.DependencyProperty;

        private static void IsSelectedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
        }

        void SetIsSelected(bool v)
        {
            SetValue(isSelectedKey, v);
        }

        /// <summary>
        /// Determines if the popup can be selected via the title-bar.
        /// </summary>
        public bool CanSelect
        {
            get => (bool) GetValue(CanSelectProperty);
            set => SetValue(CanSelectProperty, value);
        }

        /// <summary>
        /// <code>true</code>: is currently selected; <code>false</code>: otherwise.
        /// </summary>
        [ReadOnly(true)]
        public bool IsSelected => (bool) GetValue(IsSelectedProperty);

        /// <summary>
        /// A dependency property for: <see cref="CanGrab"/>.
        /// </summary>
        public static readonly DependencyProperty CanGrabProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.CanGrab), typeof (bool), typeof (PopupWindow), new FrameworkPropertyMetadata(true, CanGrabPropertyChanged));

        /// <summary>
        /// The key of the read-only dependency property: <see cref="IsGrabbed"/>.
        /// </summary>
        public static readonly DependencyPropertyKey isGrabbedKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.IsGrabbed), typeof (bool), typeof (PopupWindow), new FrameworkPropertyMetadata(false, IsGrabbedPropertyChanged));

        /// <summary>
        /// A dependency property for: <see cref="IsGrabbed"/>.
        /// </summary>
        public static readonly DependencyProperty IsGrabbedProperty = isGrabbedKey.DependencyProperty;

        private static void CanGrabPropertyChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
        }

        private static void IsGrabbedPropertyChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            if (!(a is PopupWindow pw) || !(b.NewValue is bool)) return;
            if ((bool) b.NewValue) pw.OnGrabbed();
            else pw.OnReleased();
        }

        void SetIsGrabbed(bool v)
        {
            SetValue(isGrabbedKey, v);
        }

        /// <summary>
        /// Determines if the popup can be grabbed, i.e. moved via mouse.
        /// </summary>
        public bool CanGrab
        {
            get => (bool) GetValue(CanGrabProperty);
            set => SetValue(CanGrabProperty, value);
        }

        /// <summary>
        /// <code>true</code>: is currently being grabbed via mouse; <code>false</code>: otherwise.
        /// </summary>
        [ReadOnly(true)]
        public bool IsGrabbed => (bool) GetValue(IsGrabbedProperty);

        /// <summary>
        /// A dependency property for: <see cref="CanLock"/>.
        /// </summary>
        public static readonly DependencyProperty CanLockProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.CanLock), typeof (bool), typeof (PopupWindow), new FrameworkPropertyMetadata(true, CanLockPropertyChanged));

        /// <summary>
        /// The key of the read-only dependency property: <see cref="IsLocked"/>.
        /// </summary>
        public static readonly DependencyPropertyKey isLockedKey = DependencyProperty.RegisterReadOnly(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindow>(x => x.IsLocked), typeof (bool), typeof (PopupWindow), new FrameworkPropertyMetadata(false, IsLockedPropertyChanged));

        /// <summary>
        /// A dependency property for: <see cref="IsLocked"/>.
        /// </summary>
        public static readonly DependencyProperty IsLockedProperty = isLockedKey.DependencyProperty;

        /// <summary>
        /// Both services are resolved once, when the type is first used, so their registrations
        /// must already exist. The as-casts leave a field null if the resolved object has a
        /// different type.
        /// </summary>
        private static readonly MainWindow MainWindow = VelbebexIoC.Default.Resolve<IViewLocator>(GarraRioIoCRegistrations.View.MainView).MainView as MainWindow;

        private static readonly WpfPopupService MyPopupService = VelbebexIoC.Default.Resolve<IPopupService>(GarraRioIoCRegistrations.View.MainView) as WpfPopupService;

        private static void CanLockPropertyChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
        }

        private static void IsLockedPropertyChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            if (!(a is PopupWindow pw) || !(b.NewValue is bool)) return;
            if ((bool) b.NewValue) pw.OnLockedOn();
            else pw.OnLockedOff();
        }

        void SetIsLocked(bool v)
        {
            SetValue(isLockedKey, v);
        }

        /// <summary>
        /// Determines if the popup can be locked - it will stay on-screen even if the owning window closes.
        /// </summary>
        public bool CanLock
        {
            get => (bool) GetValue(CanLockProperty);
            set => SetValue(CanLockProperty, value);
        }

        /// <summary>
        /// <code>true</code>: is currently locked; <code>false</code>: otherwise.
        /// </summary>
        [ReadOnly(true)]
        public bool IsLocked => (bool) GetValue(IsLockedProperty);
        #endregion
        #region Events
        /// <summary>
        /// Resolved once per window, at construction.
        /// </summary>
        private readonly Velbebex.Interfaces.UI.UIMessages.IMessageService _messageService = VelbebexIoC.Default.Resolve<Velbebex.Interfaces.UI.UIMessages.IMessageService>(GarraRioIoCRegistrations.Service.MessageService);

        /// <summary>
        /// Invokes any event handlers that are subscribed to the event <see cref="Opened"/> and runs the <see cref="OpenedCommand"/> if the command is not null.
        /// </summary>
        private void OnOpened()
        {
            void _internalOpened()
            {
                void _internalOpenedCommand()
                {
                    OpenedCommand?.Execute(null);
                }

                _internalOpenedCommand();
            }

            // Event subscribers run before OpenedCommand.
            Opened?.Invoke();
            _internalOpened();
        }

        /// <summary>
        /// Invokes any event handlers that are subscribed to the event <see cref="Closed"/> and runs the <see cref="ClosedCommand"/> if the command is not null.
        /// </summary>
        private void OnClosed()
        {
            void _internalClosed()
            {
                void _internalClosedCommand()
                {
                    ClosedCommand?.Execute(null);
                }

                _internalClosedCommand();
            }

            // Event subscribers run before ClosedCommand.
            Closed?.Invoke();
            _internalClosed();
        }

        /// <summary>
        /// Invokes any event handlers that are subscribed to the event <see cref="Moved"/>.
        /// </summary>
        private void OnMoved(Point from, Point to) => Moved?.Invoke(from, to);

        /// <summary>
        /// Invokes any event handlers that are subscribed to the event <see cref="Minimized"/> and runs the <see cref="MinimizedCommand"/> if the command is not null.
        /// </summary>
        private void OnMinimized()
        {
            void _internalMinimized()
            {
                void _internalMinimizedCommand()
                {
                    MinimizedCommand?.Execute(null);
                }

                _internalMinimizedCommand();
            }

            Minimized?.Invoke();
            _internalMinimized();
        }

        /// <summary>
        /// Invokes any event handlers that are subscribed to the event <see cref="Maximized"/> and runs the <see cref="MaximizedCommand"/> if the command is not null.
        /// </summary>
        private void OnMaximized()
        {
            Maximized?.Invoke();
            MaximizedCommand?.Execute(null);
        }

        /// <summary>
        /// Invokes any event handlers that are subscribed to the event <see cref="Restored"/> and runs the <see cref="RestoredCommand"/> if the command is not null.
        /// </summary>
        private void OnRestored()
        {
            void _internalRestored()
            {
                void _internalRestoredCommand()
                {
                    RestoredCommand?.Execute(null);
                }

                _internalRestoredCommand();
            }

            Restored?.Invoke();
            _internalRestored();
        }

        /// <summary>
        /// Invokes any event handlers that are subscribed to the event <see cref="Grabbed"/>.
        /// </summary>
        private void OnGrabbed() => Grabbed?.Invoke();

        /// <summary>
        /// Invokes any event handlers that are subscribed to the event <see cref="Released"/>.
        /// </summary>
        private void OnReleased() => Released?.Invoke();

        /// <summary>
        /// Invokes any event handlers that are subscribed to the event <see cref="LockedOn"/>.
        /// </summary>
        private void OnLockedOn() => LockedOn?.Invoke();

        /// <summary>
        /// Invokes any event handlers that are subscribed to the event <see cref="LockedOff"/>.
        /// </summary>
        private void OnLockedOff() => LockedOff?.Invoke();

        /// <summary>
        /// Invoked when the window is opened.
        /// </summary>
        public event System.Action Opened;

        /// <summary>
        /// Invoked when the window is closed.
        /// </summary>
        public event System.Action Closed;

        /// <summary>
        /// Invoked when the position of the popup changes.
        /// </summary>
        public event System.Action<Point, Point> Moved;

        /// <summary>
        /// Invoked when the window is minimized.
        /// </summary>
        public event System.Action Minimized;

        /// <summary>
        /// Invoked when the window is restored from being minimized or maximized.
        /// </summary>
        public event System.Action Restored;

        /// <summary>
        /// Invoked when the window is maximized.
        /// </summary>
        public event System.Action Maximized;

        /// <summary>
        /// Invoked when the window is grabbed and begins moving around.
        /// </summary>
        public event System.Action Grabbed;

        /// <summary>
        /// Invoked when the window is released and stops moving.
        /// </summary>
        public event System.Action Released;

        /// <summary>
        /// Invoked when the window is locked.
        /// </summary>
        public event System.Action LockedOn;

        /// <summary>
        /// Invoked when the window is unlocked.
        /// </summary>
        public event System.Action LockedOff;
        #endregion
        #region Ctors.
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="settings">The settings: see <see cref="IPopupSettings"/>.</param>
        public PopupWindow(IPopupSettings settings) : this(System.Guid.NewGuid(), settings)
        {
        }

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="guid">The unique id of this popup.</param>
        /// <param name="settings">The settings: see <see cref="IPopupSettings"/>.</param>
        public PopupWindow(System.Guid guid, IPopupSettings settings)
        {
            // Identifiers and the id are stored before InitializeComponent, so ToString and
            // Identifiers are valid during XAML loading.
            Identifiers = settings.PopupIdentifiers;
            _myGuid = guid;

            InitializeComponent();

            // Setting CanMinimize or CanMaximize to true runs their callbacks, which call Restore.
            // Restore assigns ResizeMode from _originalResizeMode while that field still holds its
            // default value, so ResizeMode is set again below.
            CanMinimize = settings.CanMinimize;
            CanMaximize = settings.CanMaximize;
            CanClose = settings.CanClose;
            ClosePopsDown = settings.ClosePopsDown;
            HasTitleBar = settings.HasTitleBar;
            CanGrab = settings.CanGrab;
            CanLock = settings.CanLock;
            _areYouSure = settings.AreYouSure;
            _areYouSureResourceId = settings.AreYouSureResourceId;
            _areYouSureDisplayAgain = settings.AreYouSureDisplayAgain;

            var firstPosition = settings.Positions.FirstOrDefault();
            _popupParent = firstPosition?.ParentControl;
            _keepWindowRightAligned = settings.KeepWindowRightAligned;

            // A popup that should not take focus cannot maximize. This overrides
            // settings.CanMaximize.
            if (!settings.ActivateWhenShowing)
            {
                WindowState = WindowState.Normal;
                CanMaximize = false;
                ShowActivated = false;
            }

            SourceInitialized += OnSourceInitialized;

            var popupSettings = settings as PopupPropertySettings;
            // A plain title goes to Window.Title. A callback or a resource id targets TitleString
            // instead; a resource id is bound through LocalizedData.
            if (!settings.TitleIsResourceId && popupSettings?.PropertyChangedCallback == null)
            {
                Title = settings.Title;
            }
            else if (popupSettings?.PropertyChangedCallback != null)
            {
                popupSettings.PropertyChangedCallback(this, TitleStringProperty);
            }
            else
            {
                SetBinding(TitleStringProperty, new Binding(nameof(settings.Title))
                {
                    Source = new LocalizedData(settings.Title)
                });
            }

            ClosedCommand = settings.CloseCommand;

            _minimumHeight = settings.MinimumHeight;
            _minimumWidth = settings.MinimumWidth;
            // Applied after the minimums are stored. Restore calls it again to undo Minimize
            // clearing them.
            Initialise();

            // Setup/Configure initial size properties.
            ResizeMode = settings.CanResize ? ResizeMode.CanResizeWithGrip : ResizeMode.NoResize;
            _hasInitialSize = false;
            var initialSize = settings.InitialSize;
            // An explicit size turns off sizing to content. _hasInitialSize makes a restore from
            // minimized go back to manual sizing.
            if (initialSize.HasValue)
            {
                SizeToContent = SizeToContent.Manual;
                Height = settings.InitialSize.Value.Height;
                Width = settings.InitialSize.Value.Width;
                _hasInitialSize = true;
            }

            // Setup/Configure minimize/maximize properties.
            if (CanMaximize)
            {
                MaximizeButtonVisible = true;
                RestoreButtonVisible = false;
            }
            else
            {
                MaximizeButtonVisible = false;
                RestoreButtonVisible = false;
            }
            ShowInTaskbar = false;

            // Clamps the origin into the parent's working area in device units, then converts the
            // result to logical units.
            var position = CalculatePosition(Point.Empty, null);
            var windowPoint = ToWindowPoint(position);
            MoveObject(windowPoint.X, windowPoint.Y);

            // Removed again in OnClosed. A DependencyPropertyDescriptor value-changed handler
            // holds a strong reference to the window until it is removed.
            DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(ContentControl)).AddValueChanged(BodyContentControl, OnBodyContentChanged);
            Activated += PopupWindow_OnActivated;
            // Captured last, after ResizeMode has been set from the settings. Restore and the
            // mouse-up handler return to this value.
            _originalResizeMode = ResizeMode;
        }
        #endregion
        #region Private fields
        /// <summary>
        /// The resize mode as set up by the constructor.
        /// </summary>
        private readonly ResizeMode _originalResizeMode;
        /// <summary>
        /// The popup parent, as determined at runtime.
        /// </summary>
        private readonly IPopupParent _popupParent;
        /// <summary>
        /// The resource id of the "are you sure" message shown on close.
        /// </summary>
        private readonly string _areYouSureResourceId;
        /// <summary>
        /// The minimum width of the window.
        /// </summary>
        private readonly double? _minimumWidth;
        /// <summary>
        /// The minimum height of the window.
        /// </summary>
        private readonly double? _minimumHeight;
        /// <summary>
        /// Tells if the mouse is over the title-bar.
        /// </summary>
        private bool _grabStarted;
        /// <summary>
        /// Determines if the popup was opened with an initial size.
        /// </summary>
        private readonly bool _hasInitialSize;
        /// <summary>
        /// Determines if the popup should display the "are you sure" modal. 
        /// </summary>
        private readonly bool _areYouSure;
        /// <summary>
        /// Determines if the "are you sure" modal should be displayed again.
        /// </summary>
        private readonly bool _areYouSureDisplayAgain;
        /// <summary>
        /// To keep the PopupWindow right aligned when its size changes, e.g. in a RTL scenario.
        /// </summary>
        private readonly bool _keepWindowRightAligned;
        /// <summary>
        /// Save a backup of the rect (location and size) just before it is maximized or minimized.
        /// </summary>
        private Rect _restore;
        /// <summary>
        /// Save a backup of the rect (location and size) just before it is grabbed via the title-bar.
        /// </summary>
        private Rect _grabRect;
        /// <summary>
        /// For moving the popup around.
        /// </summary>
        private double _grabTitleBarX;
        /// <summary>
        /// For moving the popup around.
        /// </summary>
        private double _grabTitleBarY;
        /// <summary>
        /// For moving the popup around.
        /// </summary>
        private double _actualWindowX;
        /// <summary>
        /// For moving the popup around.
        /// </summary>
        private double _actualWindowY;
        /// <summary>
        /// Set when the size of the window has been changed and the new render size has not arrived yet.
        /// </summary>
        private bool _sizeChangePending;
        /// <summary>
        /// The popup identifiers.
        /// </summary>
        private PopupIdentifiers _popupIdentifiers;
        /// <summary>
        /// A simple GUID.
        /// </summary>
        private readonly System.Guid _myGuid;
        #endregion
        #region Service methods
        /// <summary>
        /// Translate a physical <code>device-unit</code> point to a <code>logical-unit</code> point.
        /// </summary>
        /// <param name="physicalScreenPoint">The physical-unit point.</param>
        /// <returns>The <code>logical-unit</code> point.</returns>
        public System.Windows.Point ToWindowPoint(Point physicalScreenPoint)
        {
            // The inverse of the device transform maps device units back to logical units. With a
            // scale of 1.5, a device x of 300 becomes 200.
            var matrix = WindowGeometry.GetTransformToDevice(this);
            matrix.Invert();
            return matrix.Transform(new System.Windows.Point(physicalScreenPoint.X, physicalScreenPoint.Y));
        }
        #endregion Service methods
        #region Window methods
        /// <summary>
        /// Applies the minimum size from the settings.
        /// </summary>
        private void Initialise()
        {
            // A null minimum leaves the current MinWidth or MinHeight unchanged.
            if (_minimumWidth != null) MinWidth = _minimumWidth.Value;

            if (_minimumHeight != null) MinHeight = _minimumHeight.Value;
        }
        #region IPopupSize
        /// <summary>
        /// The width of the popup.
        /// </summary>
        int IPopupSize.Width => (int)Width;

        /// <summary>
        /// The height of the popup.
        /// </summary>
        int IPopupSize.Height => (int)Height;
        #endregion
        #region Public methods
        /// <summary>
        /// String representation of the object.
        /// </summary>
        /// <returns>The string containing the class name and the identifiers.</returns>
        public override string ToString()
        {
            return GetType().Name + @":" + Identifiers;
        }

        /// <summary>
        /// Maximizes the popup window.
        /// </summary>
        public void Maximize() => MaximizeToRect(null);

        /// <summary>
        /// Maximizes the popup window
        /// </summary>
        /// <param name="restore">The restore rectangle.</param>
        public void MaximizeToRect(Rect? restore)
        {
            // Ignored while an earlier resize has not reached OnRenderSizeChanged.
            if (!CanMaximize || IsMaximized || _sizeChangePending) return;
            // When maximizing from minimized, the rectangle saved before minimizing is kept, so a
            // later restore uses the size from before the window was minimized.
            if (!IsMinimized)
                _restore = restore.HasValue ? restore.GetValueOrDefault() : new Rect(Left, Top, Width, Height);

            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.Manual;
            FillWorkArea();
            MaximizeButtonVisible = false;
            RestoreButtonVisible = true;
            // Clearing the minimized flag first raises Restored before Maximized when the window
            // was minimized.
            SetIsMinimized(false);
            SetIsMaximized(true);
        }

        /// <summary>
        /// Moves the window to the top-left and sizes it to the work area.
        /// </summary>
        private void FillWorkArea()
        {
            MoveObject(0, 0);
            var width = SystemParameters.WorkArea.Width;
            var height = SystemParameters.WorkArea.Height;
            // The pending flag is set only when the size really changes. Otherwise no render-size
            // change would arrive to clear it, and later maximize, minimize and restore calls
            // would be ignored.
            if (Width == width && Height == height) return;

            _sizeChangePending = true;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Makes the window small so only the title-bar is visible.
        /// </summary>
        public void Minimize()
        {
            if (!CanMinimize || IsMinimized || _sizeChangePending) return;

            var wasMaximized = IsMaximized;
            // Coming from maximized, the pre-maximize rectangle is kept as the restore target.
            if (!wasMaximized)
                _restore = new Rect(Left, Top, Width, Height);

            _sizeChangePending = true;
            // The minimums are cleared so sizing to content can shrink the window down to the
            // title bar. Restore applies them again.
            MinWidth = 0;
            MinHeight = 0;
            MaximizeButtonVisible = CanMaximize;
            RestoreButtonVisible = false;
            // Minimized handlers run here, before ResizeMode and SizeToContent change.
            SetIsMinimized(true);
            ResizeMode = ResizeMode.NoResize;

            SizeToContent = SizeToContent.WidthAndHeight;

            MoveWindowIfItIsOffScreenAndNotMaximized();
            // A maximized window sits at the origin, so it is moved back to where it was before
            // maximizing.
            if (wasMaximized) MoveObject(_restore.Left, _restore.Top);
        }

        private void MoveWindowIfItIsOffScreenAndNotMaximized()
        {
            // Only the left edge is clamped, to the virtual screen's left edge.
            if ((!(Left < SystemParameters.VirtualScreenLeft))) return;
            Left = SystemParameters.VirtualScreenLeft;
        }

        /// <summary>
        /// Restores the window from being a minimized or maximized window.
        /// </summary>
        public void Restore()
        {
            if (_sizeChangePending) return;

            if (IsMinimized)
            {
                SetIsMinimized(false);
                if (_hasInitialSize)
                    SizeToContent = SizeToContent.Manual;

                // A window minimized from the maximized state still has IsMaximized set, so it
                // returns to filling the work area.
                if (IsMaximized)
                {
                    MaximizeButtonVisible = false;
                    RestoreButtonVisible = true;
                    FillWorkArea();
                }
                else
                {
                    MaximizeButtonVisible = CanMaximize;
                    RestoreButtonVisible = false;
                    _sizeChangePending = true;
                    Width = _restore.Width;
                    Height = _restore.Height;
                }
            }
            else if (IsMaximized)
            {
                MaximizeButtonVisible = CanMaximize;
                RestoreButtonVisible = false;
                _sizeChangePending = true;
                MoveObject(_restore.Left, _restore.Top);
                Width = _restore.Width;
                Height = _restore.Height;
                SetIsMaximized(false);
                SetIsMinimized(false);
            }
            // Restores the minimums that Minimize cleared.
            Initialise();
            ResizeMode = _originalResizeMode;
        }

        /// <summary>
        /// Locks on the popup.
        /// </summary>
        public void LockOn()
        {
            if (!CanLock) return;
            SetIsLocked(true);
        }

        /// <summary>
        /// Locks off the popup.
        /// </summary>
        public void LockOff()
        {
            if (!CanLock) return;
            SetIsLocked(false);
        }

        /// <summary>
        /// Closes this popup, asking first if so configured.
        /// </summary>
        public new void Close()
        {
            // A closed window or one that cannot be closed ignores the call.
            if (!CanClose || IsClosed) return;
            // ToString gives "PopupWindow:" plus the identifiers, so this yields "Close:" plus the
            // identifiers.
            var windowMessage = "Close" + ToString().Replace("PopupWindow", "");
            // The confirmation is asked for only when both flags are set. The window then closes
            // later, on the main thread, and only if the user allows it.
            if (_areYouSure && _areYouSureDisplayAgain)
            {
                _messageService.ShowMessage(MessageType.Question, windowMessage, _areYouSureResourceId, _areYouSureDisplayAgain,
                    new System.Action<bool>(allow =>
                    {
                        if (!allow) return;
                        VelbebexIoC.Default.Resolve<Velbebex.MVVM.Interfaces.ISynchronizer>(GarraRioIoCRegistrations.Service.Synchronizer).InvokeOnMainThread(() => SetIsClosed(true));
                    }));
                return;
            }

            SetIsClosed(true);
        }

        /// <summary>
        /// Closes this window.
        /// </summary>
        public void CloseWindow()
        {
            // Closes the WPF window directly, without the confirmation and without the IsClosed
            // change that Close performs.
            base.Close();
        }

        /// <summary>
        /// Re-locates the popup by the specified relative x and y location.
        /// </summary>
        /// <param name="x">The relative x position.</param>
        /// <param name="y">The relative y position.</param>
        public void MoveBy(int x, int y)
        {
            // The offset applies to the last requested position, not to Left and Top.
            MoveObjectBy(x, y);
        }

        /// <summary>
        /// Moves the popup to the specified x and y location.
        /// </summary>
        /// <param name="x">The x position.</param>
        /// <param name="y">The y position.</param>
        public void MoveTo(int x, int y)
        {
            MoveObject(x, y);
        }

        private FrameworkElement TryParent()
        {
            return !(_popupParent is PopupParent understandsFrameworkElementParent) ? null : understandsFrameworkElementParent.FrameworkElement;
        }

        /// <summary>
        /// Tries to get the applicable <see cref="ScreenInfo"/>: the parent's screen, then this window's screen.
        /// Defaults to the first screen.
        /// </summary>
        /// <returns>The screen.</returns>
        public ScreenInfo FindPresenter()
        {
            // The screen is chosen from the parent's screen first, then this window's screen, then
            // the first screen.
            var screens = ScreenInfoFactory.GetAllScreens();

            var main = TryParent();
            if(main != null)
            {
                var theScreen = screens.GetScreenForElement(main);
                if (theScreen != null)
                {
                    return theScreen; 
                }
            }

            var own = screens.GetScreenForElement(this);
            if (own != null)
            {
                return own;
            }

            return screens[0];
        }

        public Matrix GetDeviceTransform(System.Drawing.Point physicalScreenPoint)
        {
            // Builds a temporary window source at the given point to read its device transform. It
            // is disposed when the method returns, and identity is used when there is no
            // composition target.
            var transformObject = new HwndSourceParameters { PositionX = physicalScreenPoint.X, PositionY = physicalScreenPoint.Y };
            using var newTransformObject = new HwndSource(transformObject);
            return newTransformObject.CompositionTarget?.TransformToDevice ?? Matrix.Identity;
        }

        public Point CalculatePosition(Point point, System.Nullable<Size> size = null)
        {
            var rect = FindPresenter().WorkingArea;
            var matrix = GetDeviceTransform(rect.Location);
            // The area is widened by 12 logical units on each side, scaled to device units. At a
            // scale of 1.5, that is 18.
            rect.Inflate((int)((12) * matrix.M11), (int)((12) * matrix.M22));
            double x = point.X;
            double y = point.Y;
            // Width and height are converted to device units so they match the working area.
            var width = matrix.M11 * (size?.Width ?? Width);
            var height = matrix.M22 * (size?.Height ?? Height);

            if (y < rect.Top)
                y = rect.Top;

            // When the popup is taller than the area, the top edge wins. With an area from -12 to
            // 1092 and a height of 300, a y of 900 becomes 792.
            if ((y + height) > rect.Bottom)
                y = Math.Max(rect.Bottom - height, rect.Top);

            if (x < rect.Left)
                x = rect.Left;

            if ((x + width) > rect.Right)
                x = Math.Max(rect.Right - width, rect.Left);

            return new Point((int)x, (int)y);
        }


        /// <summary>
        /// Re-applies the current position.
        /// </summary>
        public void Relocate()
        {
            UpdatePosition();
        }

        /// <summary>
        /// The unique identifiers.
        /// </summary>
        public PopupIdentifiers Identifiers
        {
            get => this._popupIdentifiers;
            private set => this._popupIdentifiers = value;
        }

        /// <summary>
        /// A GUID.
        /// </summary>
        public System.Guid Guid => this._myGuid;

        /// <summary>
        /// The body, as seen through <see cref="IPopupWindow"/>.
        /// </summary>
        object IPopupWindow.Body => Body;
        #endregion

        string IPopupWindow.Title
        {
            get => this.Title;
            set => this.Title = value;
        }

        /// <summary>
        /// Hides Window.IsVisible. False collapses the window rather than hiding it.
        /// </summary>
        public new bool IsVisible { get => base.IsVisible; set => Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        #endregion
        #region Title-bar behavior
        /// <summary>
        /// Handles when the user enters the title-bar.
        /// </summary>
        private void TitleLabelOnMouseEnter(object sender, MouseEventArgs e)
        {
            // _grabStarted tracks the pointer being over the title, not a drag in progress.
            if (_grabStarted) return;
            _grabStarted = true;
            if(CanSelect)
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
            e.Handled = true;
        }

        /// <summary>
        /// Handles when the user leaves the title-bar.
        /// </summary>
        private void TitleLabelOnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!_grabStarted) return;
            _grabStarted = false;
            System.Windows.Input.Mouse.OverrideCursor = null;
            e.Handled = true;
        }

        /// <summary>
        /// Prepares moving the popup per the title-bar mouse movement on a single click; maximizes/minimizes or restores on a double click.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">The event-args.</param>
        private void TitleLabelOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            // Saved on every left press. Releasing a drag above the screen top uses it as the
            // restore rectangle.
            _grabRect = new Rect(Left, Top, Width, Height);
            if (e.ClickCount == 1)
            {
                if (!CanSelect) return;

                SetIsSelected(true);
                // The pointer offset inside the title is the anchor for dragging.
                var mousePosition = e.GetPosition(TitleLabel);
                _grabTitleBarX = mousePosition.X;
                _grabTitleBarY = mousePosition.Y;
                Activate();

                if (CanGrab && !IsMaximized)
                    System.Windows.Input.Mouse.OverrideCursor = Cursors.SizeAll;
            }
            else if (e.ClickCount == 2)
            {
                // A double click during a drag is ignored.
                if (IsGrabbed) return;

                if (CanSelect)
                {
                    SetIsSelected(!CanMinimize);
                    if (!IsSelected)
                        GuardAgainstTooMuchTitleClick(e);
                    else
                    {
                        if (CanGrab && !IsMaximized)
                            System.Windows.Input.Mouse.OverrideCursor = Cursors.SizeAll;
                    }
                }

                // A double click toggles maximize when maximizing is allowed. Otherwise it toggles
                // minimize.
                if (CanMaximize)
                {
                    if (IsMaximized)
                        Restore();
                    else
                        Maximize();
                }
                else
                {
                    if (IsMinimized)
                        Restore();
                    else
                        Minimize();
                }
            }
        }

        private void TitleLabelOnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Released)
            {
                if (_grabStarted)
                {
                    if (CanSelect)
                    {
                        SetIsSelected(false);
                        if (IsGrabbed && CanGrab)
                        {
                            System.Windows.Input.Mouse.Capture(TitleLabel, System.Windows.Input.CaptureMode.None);
                            SetIsGrabbed(false);
                            // Dropping the window above the top of the screen maximizes it, and it
                            // later restores to the rectangle from before the drag.
                            if (Top < 0)
                                MaximizeToRect(_grabRect);
                        }
                        GuardAgainstTooMuchTitleClick(e);
                    }
                }
            }
            // Resizing comes back after a title-bar click, unless the window is minimized.
            if (!IsMinimized)
                ResizeMode = _originalResizeMode;
        }


        /// <summary>
        /// Handles movement of the <see cref="TitleLabel"/> per mouse movements and when the mouse has initially been clicked and dragged.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">The event-args.</param>
        private void TitleLabelOnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || !CanSelect || !CanGrab)
            {
                return;
            }

            if (!IsSelected)
            {
                return;
            }

            if (IsMaximized)
            {
                var mouseDiffs = e.GetPosition(TitleLabel) - new System.Windows.Point(_grabTitleBarX, _grabTitleBarY);
                // A maximized window stays put until the pointer has moved more than 16 units from
                // where the press began.
                if (!(Math.Abs(mouseDiffs.X) > 16 || Math.Abs(mouseDiffs.Y) > 16)) return;

                var pointerInWindow = e.GetPosition(this);

                // The pointer keeps the same relative position in the restored window. At 25%
                // across, with a restore width of 800, the left edge lands 200 before the pointer.
                var percentageXAccount = pointerInWindow.X / ActualWidth;
                _restore.Y = 0;
                _restore.X = PointToScreen(pointerInWindow).X - (_restore.Width * percentageXAccount);
                // Restoring ends the drag. The user must press again to move the window.
                Restore();
                SetIsGrabbed(false);
                SetIsSelected(false);

                return;
            }

            if (!IsGrabbed)
            {
                SetIsGrabbed(true);
                // Capturing the mouse keeps move events arriving when the pointer leaves the
                // label.
                System.Windows.Input.Mouse.Capture(TitleLabel, System.Windows.Input.CaptureMode.Element);
            }

            var mousePosition2 = e.GetPosition(TitleLabel);

            // The new position is the last requested position plus the pointer's drift from its
            // anchor inside the title.
            var newX = _actualWindowX + mousePosition2.X - _grabTitleBarX;
            var newY = _actualWindowY + mousePosition2.Y - _grabTitleBarY;

            MoveObject(newX, newY);
        }

        private void LockButtonOnClick(object sender, RoutedEventArgs e)
        {
            if (IsLocked)
                LockOff();
            else
                LockOn();
        }

        /// <summary>
        /// Minimize or restore button clicked.
        /// </summary>
        private void MinimizeButtonOnClick(object sender, RoutedEventArgs e)
        {
            if (IsMinimized)
                Restore();
            else
                Minimize();
        }

        /// <summary>
        /// Close button clicked.
        /// </summary>
        private void CloseButtonOnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Maximize button clicked.
        /// </summary>
        private void MaximizeButtonOnClick(object sender, RoutedEventArgs e)
        {
            if (IsMaximized)
                Restore();
            else
                Maximize();
        }

        /// <summary>
        /// Restore button clicked.
        /// </summary>
        private void RestoreButtonOnClick(object sender, RoutedEventArgs e)
        {
            Restore();
        }

        /// <summary>
        /// Handles the first activation of this <see cref="Window"/>: marks it as open.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event-args.</param>
        private void PopupWindow_OnActivated(object sender, System.EventArgs e)
        {
            // Runs once. The first activation marks the popup open, which raises Opened and
            // OpenedCommand.
            Activated -= PopupWindow_OnActivated;
            SetIsClosed(false);
        }

        /// <summary>
        /// Shows the hand cursor while the mouse is still over the title, otherwise resets the cursor.
        /// </summary>
        /// <param name="args">The event-args.</param>
        private void GuardAgainstTooMuchTitleClick(MouseButtonEventArgs args)
        {
            var mousePosition = args.GetPosition(TitleLabel);
            if (CanSelect && mousePosition.X >= 0 && mousePosition.X <= TitleLabel.ActualWidth
                && mousePosition.Y >= 0 && mousePosition.Y <= TitleLabel.ActualHeight)
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
                return;
            }
            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Moves the popup by the specified x and y offset.
        /// </summary>
        /// <param name="x">The x offset.</param>
        /// <param name="y">The y offset.</param>
        private void MoveObjectBy(double x, double y)
        {
            MoveObject(_actualWindowX + x, _actualWindowY + y);
        }

        /// <summary>
        /// Moves the popup to the given x and y position.
        /// </summary>
        /// <param name="x">The x position to be placed in.</param>
        /// <param name="y">The y position to be placed in.</param>
        private void MoveObject(double x, double y)
        {
            _actualWindowX = x;
            _actualWindowY = y;
            UpdatePosition();
        }

        /// <summary>
        /// Applies the current position to the window and raises <see cref="Moved"/>.
        /// </summary>
        private void UpdatePosition()
        {
            var bounds = WindowGeometry.GetBounds(this);
            // The window keeps its current actual size. Moved fires even when the position does
            // not change, and it reports the earlier bounds as the origin.
            WindowGeometry.SetBounds(this, _actualWindowX, _actualWindowY, ActualWidth, ActualHeight);
            OnMoved(bounds.TopLeft, new Point((int)_actualWindowX, (int)_actualWindowY));
        }
        #endregion Title-bar behavior
        /// <summary>
        /// Sets up the window hook.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The event-args.</param>
        private void OnSourceInitialized(object sender, EventArgs args)
        {
            var source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source?.AddHook(IntPtrSafeFromWindowHandler);
        }

        /// <summary>
        /// Releases the mouse capture held by this window when the non-client area is clicked.
        /// </summary>
        /// <param name="hwnd">The window handle.</param>
        /// <param name="nMsg">The message.</param>
        /// <param name="wParam">WParam.</param>
        /// <param name="lParam">LParam.</param>
        /// <param name="isHandled">Determines if the message is handled already.</param>
        /// <returns>Always <code>0</code>.</returns>
        private IntPtr IntPtrSafeFromWindowHandler(IntPtr hwnd, int nMsg, IntPtr wParam, IntPtr lParam, ref bool isHandled)
        {
            const int NcLeftButtonDown = 0x00A1;

            // 0x00A1 is the Win32 WM_NCLBUTTONDOWN message.
            if (nMsg != NcLeftButtonDown) return IntPtr.Zero;
            // Only a capture held by this window is released. The message is never marked handled,
            // so default processing still takes place.
            if (Mouse.Captured != null)
                if (Mouse.Captured.Equals(this))
                    Mouse.Capture(null);
            return IntPtr.Zero;
        }

        /// <summary>
        /// Applies the window style once the window is loaded.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event-args.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ApplyWindowStyle();
        }

        /// <summary>
        /// Adds the tool-window flag to the window style.
        /// </summary>
        private void ApplyWindowStyle()
        {
            var style = WindowExtensions.GetWindowStyle(this);
            style |= WindowFlags.ToolWindow;
            WindowExtensions.SetWindowStyle(this, style);
        }
        
        /// <summary>
        /// Keeps the window right aligned when its size changes, if so configured.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event-args.</param>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!_keepWindowRightAligned) return;
            // Growth shifts the window left by the same amount, so the right edge stays put. Going
            // from a width of 300 to 360 moves it by -60.
            MoveBy((int)(e.PreviousSize.Width - e.NewSize.Width), 0);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // This is the only place that clears the pending flag. Every path that sets it must
            // produce a real render-size change.
            _sizeChangePending = false;
            base.OnRenderSizeChanged(sizeInfo);
        }

        protected override void OnClosed(EventArgs e)
        {
            DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(ContentControl)).RemoveValueChanged(BodyContentControl, OnBodyContentChanged);
            base.OnClosed(e);
        }

        public void Dispose()
        {
            // Detached first so a late activation cannot mark the popup open again. Closing this
            // way skips the confirmation and the IsClosed notifications.
            Activated -= PopupWindow_OnActivated;
            Owner = null;
            Topmost = true;
            CloseWindow();
        }
        #region Content

        private void OnBodyContentChanged(object sender, EventArgs e)
        {
            // When the content control is emptied, Body is cleared as well, so Body never refers
            // to content that has been removed.
            if (BodyContentControl.HasContent) return;
            Body = null;
        }
        #endregion

    }
}
