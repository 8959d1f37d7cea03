/*
 * Opens a popup to the right of WaveTypeButton from the PopUp mouse handler, and closes it on
 * deactivation, Escape or Tab, OnClosePopupRequest, or unload. The _popupWindow field is the
 * shared state: opening is refused while it is set, and each close path runs OnPopupWindowClosed,
 * which detaches the handlers and clears the field.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Converters;
using Velbebex.MVVM.IoC;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Helpers.PopupService;
using Button = System.Windows.Controls.Button;


namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.BasicTab;

/// <summary> Interaction logic for SignalGeneratorWaveTypeView.xaml </summary>
internal sealed partial class SignalGeneratorWaveTypeView : Grid
{
    private static readonly IPopupService s_popupService = VelbebexIoC.Default.Resolve<IPopupService>("wpf");

    private PopupWindow? _popupWindow;

    public SignalGeneratorWaveTypeView()
    {
        InitializeComponent();
        // Closing on unload stops the popup from outliving this view.
        Unloaded += (sender, e) => OnPopupWindowClosed(sender!, e);
    }

    #region Methods

    private bool OpenPopUpWindow()
    {
        // Only one popup is open at a time, and returning false leaves the click unhandled.
        if (_popupWindow != null)
        {
            return false;
        }
        var popupSettings = new PopupPropertySettings
        {
            HasTitleBar = false,
            CanPopOut = false,
            ShowInitiallyAsPoppedOut = true,
            Positions = new List<IPopupPosition>
            {
                new PopupPosition( new PopupParent( WaveTypeButton ), 0 )
                {
                    ParentRelation = PopupRelation.Right,
                    ChildRelation = PopupRelation.Left
                }
            }
        };
        // A result that is not a PopupWindow casts to null, which leaves the field clear so a
        // later press can retry.
        _popupWindow = s_popupService.ShowPopupWindow( PopupContent, popupSettings ) as PopupWindow;
        if ( _popupWindow is null )
        {
            return false;
        }
        // The popup shares this view's DataContext, so its bindings see the same data.
        _popupWindow.DataContext = DataContext;
        _popupWindow.Deactivated += OnPopupWindowClosed;
        _popupWindow.KeyDown += OnKeyDown;
        return true;
    }

    private void OnKeyDown( object sender, KeyEventArgs e )
    {
        switch (e.Key)
        {
            case Key.Escape:
            case Key.Tab:
                OnPopupWindowClosed( sender, e );
                break;
        }
    }

    private void OnPopupWindowClosed(object? sender, EventArgs e)
    {
        if (_popupWindow is null)
        {
            return;
        }
        _popupWindow.Deactivated -= OnPopupWindowClosed;
        _popupWindow.KeyDown -= OnKeyDown;
        // PopDown runs only while the popup is not yet closed, and the field is cleared either
        // way.
        if (!_popupWindow.IsClosed)
        {
            s_popupService.PopDown( _popupWindow );
        }
        _popupWindow = null;
    }

    #endregion

    #region Event handling

    private void PopUp(object sender, MouseButtonEventArgs e)
    {
        e.Handled = OpenPopUpWindow();
    }
    #endregion

    #region Child view event handling

    /// <summary>
    /// OnPopupWindowClosed uses neither argument.
    /// </summary>
    private void OnClosePopupRequest() => OnPopupWindowClosed( null, null! );

    #endregion
}
