using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;

namespace Velbebex.Services.PopupService
{
    /// <summary>Where a popup stands against its parent control.</summary>
    public enum PopupRelation
    {
        None,
        Left,
        Right,
        Top,
        Bottom,
        Below,
        TopLeft,
        TopRight,
        TopCenter,
        TopLeftCorner,
        TopRightCorner,
        BottomLeft,
        BottomRight,
        BottomCenter,
        BottomOutsideLeft,
        LeftTop,
        MiddleLeft,
        MiddleRight,
        AttachToSide
    }

    /// <summary>
    ///     The states of a popup managed by a <see cref="PopupWindowManagerBase" />: not shown (Normal), shown
    ///     attached to its parent (In), floating on its own (Out), or closed.
    /// </summary>
    public enum PopupState
    {
        Normal,
        In,
        Out,
        Closed
    }

    /// <summary>Names a popup window so that it can be found again.</summary>
    public enum PopupIdentifiers
    {
        None
    }

    public enum PopoutButtonHorizontalAlignmentEnum
    {
        Left,
        Right
    }

    /// <summary>The position could not be worked out (the parent is not on screen).</summary>
    public sealed class PositionNotResolvable : Exception
    {
        public PositionNotResolvable(string message)
            : base(message)
        {
        }
    }

    /// <summary>The control that a popup opens from.</summary>
    public interface IPopupParent
    {
        /// <summary>Whether the parent is shown, so that a position can be worked out from it.</summary>
        bool IsAvailable { get; }

        /// <summary>The parent's bounds on screen, in device pixels.</summary>
        Rectangle ScreenBounds { get; }

        /// <summary>The parent's width in the units of its own window.</summary>
        double Width { get; }
    }

    /// <summary>The size of a popup in device pixels.</summary>
    public interface IPopupSize
    {
        int Width { get; }

        int Height { get; }
    }

    public interface IPopupPosition
    {
        IPopupParent ParentControl { get; }

        PopupRelation ParentRelation { get; set; }

        PopupRelation ChildRelation { get; set; }

        int Margin { get; }

        bool HasPointer { get; }
    }

    public sealed class PopupPosition : IPopupPosition
    {
        public PopupPosition(IPopupParent parent, int margin)
        {
            ParentControl = parent;
            Margin = margin;
            ParentRelation = PopupRelation.Below;
            ChildRelation = PopupRelation.Below;
        }

        public PopupPosition(IPopupParent parent, bool hasPointer)
            : this(parent, 0)
        {
            HasPointer = hasPointer;
        }

        public IPopupParent ParentControl { get; }

        public PopupRelation ParentRelation { get; set; }

        public PopupRelation ChildRelation { get; set; }

        public int Margin { get; }

        /// <summary>How far the popup stands off its place along the parent's edge.</summary>
        public int Offset { get; set; }

        public bool HasPointer { get; }
    }

    /// <summary>A popup window as the services see it.</summary>
    public interface IPopupWindow
    {
        object Body { get; }

        string Title { get; set; }

        Guid Guid { get; }

        PopupIdentifiers Identifiers { get; }

        bool IsVisible { get; set; }

        bool IsLocked { get; }

        bool IsClosed { get; }

        void MoveBy(int x, int y);

        void MoveTo(int x, int y);

        void Relocate();

        void Close();

        void CloseWindow();
    }

    /// <summary>How a popup window is made and where it opens.</summary>
    public interface IPopupSettings
    {
        List<IPopupPosition> Positions { get; }
        string Title { get; }
        bool TitleIsResourceId { get; }
        bool HasTitleBar { get; }
        bool CanResize { get; }
        bool CanClose { get; }
        bool ClosePopsDown { get; }
        bool CanPopOut { get; }
        bool CanGrab { get; }
        bool CanLock { get; }
        bool CanMaximize { get; }
        bool CanMinimize { get; }
        bool UseParentWidth { get; }
        int OffsetFromParent { get; }
        Size? InitialSize { get; }
        bool ShowInitiallyAsPoppedOut { get; }
        PopoutButtonHorizontalAlignmentEnum PopoutButtonHorizontalAlignment { get; }
        double? MinimumHeight { get; }
        double? MinimumWidth { get; }
        PopupIdentifiers PopupIdentifiers { get; }
        bool ActivateWhenShowing { get; }
        bool AreYouSure { get; }
        string AreYouSureResourceId { get; }
        bool AreYouSureDisplayAgain { get; }
        ICommand CloseCommand { get; }
        bool ReduceWidthToFitScreen { get; }
        bool ReduceHeightToFitScreen { get; }
        bool KeepWindowRightAligned { get; }
    }

    /// <summary>Settings of a popup, settable, and copyable from other settings.</summary>
    public class PopupSettingsBase : IPopupSettings
    {
        public PopupSettingsBase()
        {
        }

        public PopupSettingsBase(IPopupSettings settings)
        {
            Positions = settings.Positions?.ToList() ?? new List<IPopupPosition>();
            Title = settings.Title;
            TitleIsResourceId = settings.TitleIsResourceId;
            HasTitleBar = settings.HasTitleBar;
            CanResize = settings.CanResize;
            CanClose = settings.CanClose;
            ClosePopsDown = settings.ClosePopsDown;
            CanPopOut = settings.CanPopOut;
            CanGrab = settings.CanGrab;
            CanLock = settings.CanLock;
            CanMaximize = settings.CanMaximize;
            CanMinimize = settings.CanMinimize;
            UseParentWidth = settings.UseParentWidth;
            OffsetFromParent = settings.OffsetFromParent;
            InitialSize = settings.InitialSize;
            ShowInitiallyAsPoppedOut = settings.ShowInitiallyAsPoppedOut;
            PopoutButtonHorizontalAlignment = settings.PopoutButtonHorizontalAlignment;
            MinimumHeight = settings.MinimumHeight;
            MinimumWidth = settings.MinimumWidth;
            PopupIdentifiers = settings.PopupIdentifiers;
            ActivateWhenShowing = settings.ActivateWhenShowing;
            AreYouSure = settings.AreYouSure;
            AreYouSureResourceId = settings.AreYouSureResourceId;
            AreYouSureDisplayAgain = settings.AreYouSureDisplayAgain;
            CloseCommand = settings.CloseCommand;
            ReduceWidthToFitScreen = settings.ReduceWidthToFitScreen;
            ReduceHeightToFitScreen = settings.ReduceHeightToFitScreen;
            KeepWindowRightAligned = settings.KeepWindowRightAligned;
        }

        public List<IPopupPosition> Positions { get; set; } = new List<IPopupPosition>();
        public string Title { get; set; }
        public bool TitleIsResourceId { get; set; }
        public bool HasTitleBar { get; set; }
        public bool CanResize { get; set; }
        public bool CanClose { get; set; } = true;
        public bool ClosePopsDown { get; set; } = true;
        public bool CanPopOut { get; set; }
        public bool CanGrab { get; set; } = true;
        public bool CanLock { get; set; }
        public bool CanMaximize { get; set; }
        public bool CanMinimize { get; set; }
        public bool UseParentWidth { get; set; }
        public int OffsetFromParent { get; set; }
        public Size? InitialSize { get; set; }
        public bool ShowInitiallyAsPoppedOut { get; set; }
        public PopoutButtonHorizontalAlignmentEnum PopoutButtonHorizontalAlignment { get; set; }
        public double? MinimumHeight { get; set; }
        public double? MinimumWidth { get; set; }
        public PopupIdentifiers PopupIdentifiers { get; set; }
        public bool ActivateWhenShowing { get; set; } = true;
        public bool AreYouSure { get; set; }
        public string AreYouSureResourceId { get; set; } = string.Empty;
        public bool AreYouSureDisplayAgain { get; set; }
        public ICommand CloseCommand { get; set; }
        public bool ReduceWidthToFitScreen { get; set; }
        public bool ReduceHeightToFitScreen { get; set; }
        public bool KeepWindowRightAligned { get; set; }
    }

    /// <summary>Shows views in popup windows.</summary>
    public interface IPopupService
    {
        /// <summary>Shows the view of <paramref name="viewModel" /> in a popup beside the main view.</summary>
        void ShowPopup(ViewModelBase viewModel, IPopupSettings settings, PopupRelation relation = PopupRelation.None);

        /// <summary>Shows <paramref name="viewObject" /> in a popup window placed by <paramref name="settings" />.</summary>
        IPopupWindow ShowPopupWindow(object viewObject, IPopupSettings settings);

        /// <summary>Hides the popup and gives its content back.</summary>
        void PopDown(IPopupWindow popupWindow);
    }

    /// <summary>The placement rules that every popup service shares.</summary>
    public abstract class PopupServiceBase : IPopupService
    {
        /// <summary>The popups shown through <see cref="ShowPopup" />, by view-model type.</summary>
        protected ConcurrentDictionary<Type, object> OpenPopups { get; } = new ConcurrentDictionary<Type, object>();

        public abstract void ShowPopup(ViewModelBase viewModel, IPopupSettings settings, PopupRelation relation = PopupRelation.None);

        public abstract IPopupWindow ShowPopupWindow(object viewObject, IPopupSettings settings);

        public abstract void PopDown(IPopupWindow popupWindow);

        /// <summary>The parent's width, for popups as wide as their parent.</summary>
        protected static double GetParentWidth(IPopupSettings settings)
        {
            return settings.Positions?.FirstOrDefault()?.ParentControl?.Width ?? 0;
        }

        /// <summary>
        ///     The top-left corner, in device pixels, of a popup of <paramref name="size" /> placed at the first
        ///     position of <paramref name="settings" />; throws <see cref="PositionNotResolvable" /> when its parent
        ///     is not shown.
        /// </summary>
        protected static Point ComputeNewPopupPosition(IPopupSettings settings, IPopupSize size)
        {
            var position = settings.Positions?.FirstOrDefault();
            if (position?.ParentControl == null)
                return Point.Empty;
            if (!position.ParentControl.IsAvailable)
                throw new PositionNotResolvable("The popup's parent is not shown");

            var p = position.ParentControl.ScreenBounds;
            var w = size.Width;
            var h = size.Height;
            var gap = position.Margin + settings.OffsetFromParent;
            var relation = position.ParentRelation;
            return relation switch
            {
                PopupRelation.Left => new Point(p.Left - w - gap, p.Top),
                PopupRelation.LeftTop => new Point(p.Left - w - gap, p.Top),
                PopupRelation.MiddleLeft => new Point(p.Left - w - gap, p.Top + (p.Height - h) / 2),
                PopupRelation.Right or PopupRelation.AttachToSide => new Point(p.Right + gap, p.Top),
                PopupRelation.MiddleRight => new Point(p.Right + gap, p.Top + (p.Height - h) / 2),
                PopupRelation.Top or PopupRelation.TopLeft => new Point(p.Left, p.Top - h - gap),
                PopupRelation.TopRight => new Point(p.Right - w, p.Top - h - gap),
                PopupRelation.TopCenter => new Point(p.Left + (p.Width - w) / 2, p.Top - h - gap),
                PopupRelation.TopLeftCorner => new Point(p.Left + gap, p.Top + gap),
                PopupRelation.TopRightCorner => new Point(p.Right - w - gap, p.Top + gap),
                PopupRelation.Bottom or PopupRelation.Below or PopupRelation.BottomLeft => new Point(p.Left, p.Bottom + gap),
                PopupRelation.BottomRight => new Point(p.Right - w, p.Bottom + gap),
                PopupRelation.BottomCenter => new Point(p.Left + (p.Width - w) / 2, p.Bottom + gap),
                PopupRelation.BottomOutsideLeft => new Point(p.Left - w - gap, p.Bottom - h),
                _ => new Point(p.Left + (p.Width - w) / 2, p.Top + (p.Height - h) / 2)
            };
        }
    }

    /// <summary>
    ///     Runs one popup: its content (from <c>popOutContentGetter</c>) is shown attached to its parent on a click
    ///     of the parent (state In), can be popped out into a window of its own (Out) and back in, and is given
    ///     back to its parent when it is closed or dismissed.
    /// </summary>
    public abstract class PopupWindowManagerBase
    {
        private readonly IPopupSettings settings;
        private readonly Func<object> popOutContentGetter;
        private ICommand closeCommand;

        /// <summary>Called once each time the popup is closed or dismissed by the user.</summary>
        public Action ClosedOrDismissed;

        protected PopupWindowManagerBase(IPopupSettings settings, Func<object> popOutContentGetter)
        {
            this.settings = settings;
            this.popOutContentGetter = popOutContentGetter;
            closeCommand = settings.CloseCommand;
        }

        public PopupState State { get; private set; } = PopupState.Normal;

        /// <summary>The window the content is shown in, while it is shown.</summary>
        public IPopupWindow Window { get; private set; }

        private static IPopupService PopupService => Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<IPopupService>(nameof(PopupWindowManagerBase));

        protected abstract void HookUpEvents(IPopupWindow win, bool scopeToApp);

        protected abstract void DisposeEvents(IPopupWindow win, bool scopeToApp);

        /// <summary>The button that pops the content back in, placed in the popped-out window.</summary>
        protected abstract object PopInButtonFactory();

        public void SetCloseCommand(ICommand command)
        {
            closeCommand = command;
        }

        protected void HandleParentClick()
        {
            switch (State)
            {
                case PopupState.In:
                    HandleDismissClick();
                    break;
                case PopupState.Out:
                    break;
                default:
                    Show(settings.ShowInitiallyAsPoppedOut && settings.CanPopOut ? PopupState.Out : PopupState.In);
                    break;
            }
        }

        protected void HandlePopOutClick()
        {
            if (!settings.CanPopOut || State == PopupState.Out)
                return;

            Hide(PopupState.Normal);
            Show(PopupState.Out);
        }

        protected void HandlePopInClick()
        {
            if (State != PopupState.Out)
                return;

            Hide(PopupState.Normal);
            Show(PopupState.In);
        }

        protected void HandleCloseClick()
        {
            if (State == PopupState.Normal || State == PopupState.Closed)
                return;

            Hide(PopupState.Closed);
            closeCommand?.Execute(null);
            ClosedOrDismissed?.Invoke();
        }

        protected void HandleDismissClick()
        {
            if (State != PopupState.In)
                return;

            Hide(PopupState.Normal);
            ClosedOrDismissed?.Invoke();
        }

        protected void HandleUpdatePosition(List<IPopupPosition> popupPositions)
        {
            settings.Positions.Clear();
            settings.Positions.AddRange(popupPositions);
            Window?.Relocate();
        }

        private void Show(PopupState state)
        {
            var content = popOutContentGetter();
            if (content == null || PopupService == null)
                return;

            var popped = state == PopupState.Out;
            var windowSettings = new PopupSettingsBase(settings)
            {
                Positions = settings.Positions ?? new List<IPopupPosition>(),
                HasTitleBar = popped || settings.HasTitleBar,
                CanGrab = popped,
                CanLock = popped && settings.CanLock,
                ActivateWhenShowing = settings.ActivateWhenShowing
            };
            Window = PopupService.ShowPopupWindow(content, windowSettings);
            if (Window == null)
                return;

            State = state;
            HookUpEvents(Window, !popped);
        }

        private void Hide(PopupState state)
        {
            var window = Window;
            var wasPopped = State == PopupState.Out;
            State = state;
            Window = null;
            if (window == null)
                return;

            DisposeEvents(window, !wasPopped);
            PopupService?.PopDown(window);
        }
    }
}
