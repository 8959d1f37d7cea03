/*
 * SpinningControl switches its own Style to match a DeviceInstanceState by picking one of several
 * spinner styles from its resources. The constructor loads the XAML, publishes this instance's
 * Resources into the static StyleResources, and applies the Ready style. Afterwards every State
 * change goes through OnStateChanged to UpdateTheme, which replaces the Style. StyleResources is
 * shared by all instances, so each new control overwrites it, and UpdateTheme needs it assigned
 * before any lookup.
 */
namespace GarraRio.Wpf.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    using Velbebex.MVVM;
    using Velbebex.MVVM.Extensions;
    using Velbebex.GarraRio.Reactive.Enums;


    internal sealed partial class SpinningControl : UserControl
    {
        #region Fields
        /// <summary>The resources holding the spinner styles.</summary>
        public static ResourceDictionary StyleResources;
        #endregion

        #region Creation
        /// <summary>Initializes a new instance of the <see cref="SpinningControl"/> class.</summary>
        public SpinningControl()
        {
            InitializeComponent();
            // Must run before UpdateTheme, which reads its styles from this static dictionary; the
            // most recently constructed instance's resources are the ones used.
            StyleResources = this.Resources;
            // The default State is Ready, and WPF raises no change callback for a default value,
            // so the Ready (green) style is applied here explicitly.
            UpdateTheme(this, DeviceInstanceState.Ready);
        }
        #endregion

        #region Properties
        /// <summary>The state property</summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<SpinningControl>(e1 => e1.State), typeof(DeviceInstanceState), typeof(SpinningControl), new PropertyMetadata(DeviceInstanceState.Ready, OnStateChanged));

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        public DeviceInstanceState State
        {
            get { return (DeviceInstanceState)this.GetValue(StateProperty); }
            set { this.SetValue(StateProperty, value); }
        }
        #endregion //properties

        #region Methods
        /// <summary>Called when [state changed].</summary>
        /// <param name="o">The o.</param>
        /// <param name="a">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnStateChanged(DependencyObject o, DependencyPropertyChangedEventArgs a)
        {
            // Reads the current effective value back from the object rather than using a.NewValue.
            DeviceInstanceState state = (DeviceInstanceState)o.GetValue(a.Property);

            // The property is registered on SpinningControl, so o is normally a Control; anything
            // else is ignored.
            Control control = o as Control;
            if (control is null)
            {
                return;
            }

            UpdateTheme(control, state);
        }

        private static void UpdateTheme(Control control, DeviceInstanceState state)
        {
            // Several states share one colour, for example InDownload, InInitialize and InReady
            // all give Black, while InError alone gives Red.
            switch (state)
            {
                case DeviceInstanceState.Invalid:
                case DeviceInstanceState.Disabled:
                    // The "as" cast yields null if the key is absent or not a Style, which clears
                    // the control's style.
                    control.Style = StyleResources["VelbebexMetroSpinner_Disabled"] as System.Windows.Style;
                    break;
                case DeviceInstanceState.Recording:
                    control.Style = StyleResources["VelbebexMetroSpinner_Blue"] as System.Windows.Style;
                    break;
                case DeviceInstanceState.InDownload:
                case DeviceInstanceState.InInitialize:
                case DeviceInstanceState.InReady:
                    control.Style = StyleResources["VelbebexMetroSpinner_Black"] as System.Windows.Style;
                    break;
                case DeviceInstanceState.InError:
                    control.Style = StyleResources["VelbebexMetroSpinner_Red"] as System.Windows.Style;
                    break;
                case DeviceInstanceState.InRecord:
                case DeviceInstanceState.InRecordFinal:
                    control.Style = StyleResources["VelbebexMetroSpinner_Yellow"] as System.Windows.Style;
                    break;
                case DeviceInstanceState.Downloaded:
                case DeviceInstanceState.InStop:
                case DeviceInstanceState.Initialized:
                case DeviceInstanceState.Ready:
                    control.Style = StyleResources["VelbebexMetroSpinner_Green"] as System.Windows.Style;
                    break;
                // Any state not listed leaves the current style in place.
                default:
                    break;
            }
        }
        #endregion //methods
    }
}
