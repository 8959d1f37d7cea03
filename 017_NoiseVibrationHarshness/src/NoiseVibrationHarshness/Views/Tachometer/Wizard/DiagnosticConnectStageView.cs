/*
 * Runs one wizard stage that connects a vehicle communication interface through a
 * DiagnosticConnectStageViewModel and mirrors its progress on screen. Assigning DataContext
 * subscribes to the view model's PropertyChanged, and each change is queued onto the dispatcher
 * captured at construction, where it updates the status labels, icon, progress bar and the
 * wizard's Next button. When the stage is shown and the view model says it is required, the view
 * asks listeners to switch tabs and then either advances past an existing connection or restarts
 * the connection. Otherwise it passes the wizard straight through. Going back disconnects first,
 * and disposing the view also disposes the view model.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Threading;
using MelnoZa.Common.WizardSteps;
using Velbebex.Common;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.ViewModels.Tachometer.Wizard;
using QuavoRix;

namespace NoiseVibrationHarshness.Views.Tachometer.Wizard
{
    /// <summary>
    /// Stage of the Tachometer Setup wizard. Gets the vehicle communication interface
    /// connected to the car.
    /// </summary>
    public class DiagnosticConnectStageView : BaseStepNoHelp, IMoveToTabNotifier
    {
        #region Class Fields

        /// <summary>
        /// Captured when the view is constructed, so every queued UI update runs on that thread's
        /// dispatcher, whichever thread raised the view model's event.
        /// </summary>
        private Dispatcher m_Dispatcher = Dispatcher.CurrentDispatcher;
        public event Action<NVHTab> MoveToTab;

        public event EventHandler RevertingStage;

        private DiagnosticConnectStageViewModel _viewModel;

        public event EventHandler StageShown;

        private IContainer components;
        private Label _promptLabel;
        private BindingSource _bindingSource;
        private Label _lblConnectionIssues;
        private Label _lblConnectStatus;
        private ProgressBar _progressBar;
        private Label _lblHardwareID;
        private PictureBox _pictureBox;
        private Label _lblVINValue;
        private Label _lblVIN;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///   Initializes a new instance of the <see cref = "DiagnosticConnectStageView" /> class.
        /// </summary>
        public DiagnosticConnectStageView()
        {
            // The labels must exist before the lines below overwrite their designer text.
            InitializeComponent();

            // The same interface name resource is inserted into both the prompt and the connection
            // issues text, so the two labels always show the same wording.
            _promptLabel.Text = string.Format(CultureInfo.CurrentCulture, Resources.DiagnosticConnectStageView_ConnectASupportedDiagnosticDevice, Resources.DiagnosticConnectStageView_VehicleCommunicationInterface);
            _lblConnectionIssues.Text = string.Format(CultureInfo.CurrentCulture, Resources.DiagnosticConnectStageView_ConnectionIssues, Resources.DiagnosticConnectStageView_VehicleCommunicationInterface);
        }

        public DiagnosticConnectStageView(DiagnosticConnectStageViewModel viewModel)
            : this()
        {
            // This goes through the hiding DataContext property below, so the view model is
            // subscribed and bound here too.
            DataContext = viewModel;
        }

        #endregion

        /// <summary>
        /// Declared with new, so code holding this view as its base type reaches the base member,
        /// not this setter with its subscription logic.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public new DiagnosticConnectStageViewModel DataContext
        {
            get
            {
                return _viewModel;
            }
            set
            {
                // The old view model is unsubscribed first so it stops updating this view;
                // reassigning the same instance removes and re-adds the handler, leaving one
                // subscription.
                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                }

                _viewModel = value;
                // With no view model, the binding source gets the type instead, so the binding on
                // _lblConnectStatus keeps its schema without any data.
                _bindingSource.DataSource = value != null ? (object)value : typeof(DiagnosticConnectStageViewModel);

                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged += ViewModel_PropertyChanged;
                }
            }
        }

        public void InvokeMoveToTabEvent(NVHTab tab)
        {
            // The delegate is copied to a local first, so a handler removed between the check and
            // the call cannot cause a null invocation.
            var moveToTab = MoveToTab;
            if (moveToTab != null)
            {
                moveToTab(tab);
            }
        }

        #region ShowStageEvent

        /// <summary>
        ///   Raises the <see cref = "E:HellCat.Common.WizardSteps.BaseStep.Back" /> event.
        /// </summary>
        protected override void OnBack()
        {
            Tracer.WriteInfo(StringLookup.itb(18623), "", ConstantProvider.ith(1) != 0, ConstantProvider.ith(0) != 0, StringLookup.itb(18589), StringLookup.itb(18564), ConstantProvider.ith(105));
            if (DataContext != null)
            {
                // The interface is disconnected before RevertingStage and the base Back handling
                // run, so listeners see a stage that has already let go of it.
                DataContext.DisconnectVciCommand.Execute(null);
            }

            var revertingStage = RevertingStage;
            if (revertingStage != null)
            {
                revertingStage(this, EventArgs.Empty);
            }

            base.OnBack();
        }

        /// <summary>
        ///   Raises the <see cref = "E:HellCat.Common.WizardSteps.BaseStep.ShowStep" /> event.
        /// </summary>
        /// <param name = "e">The <see cref = "TSWizards.ShowStepEventArgs" /> instance containing the event data.</param>
        protected override void OnShowStep(TSWizards.ShowStepEventArgs e)
        {
            base.OnShowStep(e);

            // With no view model, or one that reports the stage is not required, control falls to
            // the pass-through at the end.
            if (DataContext != null && DataContext.StageRequired)
            {
                InvokeMoveToTabEvent(
                    (NVHTab)ConstantProvider.ith(1)
                    );

                if (DataContext.Connected)
                {
                    Tracer.WriteInfo(StringLookup.itb(18456), "", ConstantProvider.ith(1) != 0, ConstantProvider.ith(0) != 0, StringLookup.itb(19422), StringLookup.itb(19397), ConstantProvider.ith(117));

                    // Both branches use the same direction check: the auto-advance and the
                    // reconnect happen only when the wizard arrives in that direction, and
                    // arriving the other way leaves the connection as it is.
                    if ((int)e.Direction == ConstantProvider.ith(5))
                    {
                        // MoveNext is skipped on the final step and when the view is not hosted in
                        // a wizard.
                        if (!IsFinishStep && Wizard != null)
                        {
                            Wizard.MoveNext();
                        }
                    }
                }
                else
                {
                    if ((int)e.Direction == ConstantProvider.ith(5))
                    {
                        // Disconnect runs before connect, so each arrival starts a new attempt
                        // rather than adding to a previous session.
                        DataContext.DisconnectVciCommand.Execute(null);
                        DataContext.ConnectVciCommand.Execute(null);
                    }
                }

                var stageShown = StageShown;
                if (stageShown != null)
                {
                    stageShown(this, EventArgs.Empty);
                }

                if (Wizard != null)
                {
                    // Next reflects the state at show time; later changes to Connected update it
                    // through ViewModel_PropertyChanged.
                    Wizard.NextEnabled = DataContext.Connected;
                }
                // Returning here keeps the pass-through below from also moving the wizard.
                return;
            }

            if (Wizard != null)
            {
                // The step is skipped in the same direction the user was travelling.
                Wizard.MoveStep(e.Direction, null);
            }
        }

        #endregion

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events from any other sender are ignored; the typed reference is captured for the
            // queued lambda.
            var viewModel = sender as DiagnosticConnectStageViewModel;
            if (viewModel == null)
            {
                return;
            }

            // BeginInvoke queues the work and returns at once, and the lambda reads the view model
            // when it runs, so quick successive changes may each show only the latest value.
            m_Dispatcher.BeginInvoke(
                (Action)(() =>
                         {
                             // Property names come from member expressions, so renaming a view
                             // model property keeps these checks in step; names not listed here
                             // change nothing.
                             if (e.PropertyName == MemberTools<DiagnosticConnectStageViewModel>.GetMemberName(m => m.Connected))
                             {
                                 _lblHardwareID.ForeColor =
                                     viewModel.Connected
                                         ? System.Drawing.Color.Green
                                         : System.Drawing.Color.Red;
                                 _pictureBox.Image =
                                     viewModel.Connected ? Images.GetBitmap20() : Images.GetBitmap22();
                                 if (Wizard != null)
                                 {
                                     Wizard.NextEnabled = viewModel.Connected;
                                 }

                                 // The progress bar shows only while not connected, the opposite
                                 // of the green hardware label.
                                 _progressBar.Visible = !viewModel.Connected;
                             }
                             else if (e.PropertyName == MemberTools<DiagnosticConnectStageViewModel>.GetMemberName(m => m.TimeoutError))
                             {
                                 // The issues label starts hidden and then simply follows
                                 // TimeoutError.
                                 _lblConnectionIssues.Visible = viewModel.TimeoutError;
                             }
                             else if (e.PropertyName == MemberTools<DiagnosticConnectStageViewModel>.GetMemberName(m => m.ConnectionStatusMessage))
                             {
                                 _lblConnectStatus.Text = viewModel.ConnectionStatusMessage;
                             }
                             else if (e.PropertyName == MemberTools<DiagnosticConnectStageViewModel>.GetMemberName(m => m.VehicleIdentificationNumber))
                             {
                                 _lblVINValue.Text = viewModel.VehicleIdentificationNumber;
                             }
                             else if (e.PropertyName == MemberTools<DiagnosticConnectStageViewModel>.GetMemberName(m => m.MachineStateMessage))
                             {
                                 _lblHardwareID.Text = viewModel.MachineStateMessage;
                             }
                         }));
        }

        /// <summary>
        /// The view owns its view model and disposes it along with its own components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (DataContext != null)
                {
                    DataContext.Dispose();
                }
                // Clearing through the property unsubscribes the handler and resets the binding
                // source to the type.
                DataContext = null;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. Its starting state, a red hardware label, the GetBitmap22 image and a
        /// hidden issues label, matches what ViewModel_PropertyChanged sets while not connected.
        /// The connection status label is also data-bound to _bindingSource here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            _promptLabel = new Label();
            _lblConnectionIssues = new Label();
            _lblConnectStatus = new Label();
            _progressBar = new ProgressBar();
            _lblHardwareID = new Label();
            _pictureBox = new PictureBox();
            _lblVINValue = new Label();
            _lblVIN = new Label();
            _bindingSource = new BindingSource(components);
            ((ISupportInitialize)_pictureBox).BeginInit();
            ((ISupportInitialize)_bindingSource).BeginInit();
            SuspendLayout();
            //
            // Description
            //
            Description.Size = new Size(ConstantProvider.ith(106), ConstantProvider.ith(107));
            //
            // _promptLabel
            //
            _promptLabel.Font = new Font(StringLookup.itb(18982), ConstantProvider.itj(8), (FontStyle)ConstantProvider.ith(1), (GraphicsUnit)ConstantProvider.ith(6), (byte)ConstantProvider.ith(0));
            _promptLabel.Location = new Point(ConstantProvider.ith(108), ConstantProvider.ith(0));
            _promptLabel.Name = StringLookup.itb(17913);
            _promptLabel.Size = new Size(ConstantProvider.ith(109), ConstantProvider.ith(42));
            _promptLabel.TabIndex = ConstantProvider.ith(5);
            _promptLabel.Text = StringLookup.itb(17860);
            _promptLabel.TextAlign = (ContentAlignment)ConstantProvider.ith(41);
            //
            // _lblConnectionIssues
            //
            _lblConnectionIssues.ImeMode = (ImeMode)ConstantProvider.ith(0);
            _lblConnectionIssues.Location = new Point(ConstantProvider.ith(118), ConstantProvider.ith(119));
            _lblConnectionIssues.Name = StringLookup.itb(17975);
            _lblConnectionIssues.Size = new Size(ConstantProvider.ith(120), ConstantProvider.ith(121));
            _lblConnectionIssues.TabIndex = ConstantProvider.ith(122);
            _lblConnectionIssues.Text = StringLookup.itb(17760);
            _lblConnectionIssues.Visible = ConstantProvider.ith(0) != 0;
            //
            // _lblConnectStatus
            //
            _lblConnectStatus.DataBindings.Add(new Binding(StringLookup.itb(17482), _bindingSource, StringLookup.itb(18326), ConstantProvider.ith(1) != 0));
            _lblConnectStatus.Font = new Font(StringLookup.itb(18982), ConstantProvider.itj(4));
            _lblConnectStatus.ImeMode = (ImeMode)ConstantProvider.ith(0);
            _lblConnectStatus.Location = new Point(ConstantProvider.ith(123), ConstantProvider.ith(124));
            _lblConnectStatus.Name = StringLookup.itb(18116);
            _lblConnectStatus.Size = new Size(ConstantProvider.ith(125), ConstantProvider.ith(42));
            _lblConnectStatus.TabIndex = ConstantProvider.ith(126);
            _lblConnectStatus.Text = StringLookup.itb(17785);
            _lblConnectStatus.TextAlign = (ContentAlignment)ConstantProvider.ith(41);
            //
            // _progressBar
            //
            _progressBar.ImeMode = (ImeMode)ConstantProvider.ith(0);
            _progressBar.Location = new Point(ConstantProvider.ith(127), ConstantProvider.ith(128));
            _progressBar.MarqueeAnimationSpeed = ConstantProvider.ith(11);
            _progressBar.Name = StringLookup.itb(17830);
            _progressBar.Size = new Size(ConstantProvider.ith(129), ConstantProvider.ith(103));
            _progressBar.Style = (ProgressBarStyle)ConstantProvider.ith(5);
            _progressBar.TabIndex = ConstantProvider.ith(130);
            //
            // _lblHardwareID
            //
            _lblHardwareID.Anchor = (AnchorStyles)ConstantProvider.ith(131);
            _lblHardwareID.Font = new Font(StringLookup.itb(18982), ConstantProvider.itj(4), (FontStyle)ConstantProvider.ith(1));
            _lblHardwareID.ForeColor = System.Drawing.Color.Red;
            _lblHardwareID.ImeMode = (ImeMode)ConstantProvider.ith(0);
            _lblHardwareID.Location = new Point(ConstantProvider.ith(132), ConstantProvider.ith(29));
            _lblHardwareID.Name = StringLookup.itb(18183);
            _lblHardwareID.Size = new Size(ConstantProvider.ith(106), ConstantProvider.ith(42));
            _lblHardwareID.TabIndex = ConstantProvider.ith(133);
            _lblHardwareID.Text = StringLookup.itb(18066);
            _lblHardwareID.TextAlign = (ContentAlignment)ConstantProvider.ith(41);
            //
            // _pictureBox
            //
            _pictureBox.Image = Images.GetBitmap22();
            _pictureBox.ImeMode = (ImeMode)ConstantProvider.ith(0);
            _pictureBox.Location = new Point(ConstantProvider.ith(134), ConstantProvider.ith(29));
            _pictureBox.Margin = new Padding(ConstantProvider.ith(54), ConstantProvider.ith(53), ConstantProvider.ith(54), ConstantProvider.ith(53));
            _pictureBox.Name = StringLookup.itb(19011);
            _pictureBox.Size = new Size(ConstantProvider.ith(42), ConstantProvider.ith(42));
            _pictureBox.SizeMode = (PictureBoxSizeMode)ConstantProvider.ith(4);
            _pictureBox.TabIndex = ConstantProvider.ith(135);
            _pictureBox.TabStop = ConstantProvider.ith(0) != 0;
            //
            // _lblVINValue
            //
            _lblVINValue.Font = new Font(StringLookup.itb(18982), ConstantProvider.itj(4));
            _lblVINValue.ImeMode = (ImeMode)ConstantProvider.ith(0);
            _lblVINValue.Location = new Point(ConstantProvider.ith(136), ConstantProvider.ith(137));
            _lblVINValue.Name = StringLookup.itb(17793);
            _lblVINValue.Size = new Size(ConstantProvider.ith(138), ConstantProvider.ith(42));
            _lblVINValue.TabIndex = ConstantProvider.ith(139);
            _lblVINValue.Text = StringLookup.itb(17807);
            _lblVINValue.TextAlign = (ContentAlignment)ConstantProvider.ith(41);
            //
            // _lblVIN
            //
            _lblVIN.Font = new Font(StringLookup.itb(18982), ConstantProvider.itj(4));
            _lblVIN.ImeMode = (ImeMode)ConstantProvider.ith(0);
            _lblVIN.Location = new Point(ConstantProvider.ith(123), ConstantProvider.ith(137));
            _lblVIN.Name = StringLookup.itb(18971);
            _lblVIN.Size = new Size(ConstantProvider.ith(34), ConstantProvider.ith(42));
            _lblVIN.TabIndex = ConstantProvider.ith(117);
            _lblVIN.Text = StringLookup.itb(18318);
            _lblVIN.TextAlign = (ContentAlignment)ConstantProvider.ith(41);
            //
            // _bindingSource
            //
            _bindingSource.DataSource = typeof(DiagnosticConnectStageViewModel);
            //
            // DiagnosticConnectStageView
            //
            AutoScaleDimensions = new SizeF(ConstantProvider.itj(9), ConstantProvider.itj(10));
            AutoScaleMode = (AutoScaleMode)ConstantProvider.ith(1);
            Controls.Add(_lblVINValue);
            Controls.Add(_lblVIN);
            Controls.Add(_pictureBox);
            Controls.Add(_lblConnectionIssues);
            Controls.Add(_progressBar);
            Controls.Add(_lblHardwareID);
            Controls.Add(_promptLabel);
            Controls.Add(_lblConnectStatus);
            Name = StringLookup.itb(18290);
            Size = new Size(ConstantProvider.ith(115), ConstantProvider.ith(116));
            Controls.SetChildIndex(_lblConnectStatus, ConstantProvider.ith(0));
            Controls.SetChildIndex(_promptLabel, ConstantProvider.ith(0));
            Controls.SetChildIndex(Description, ConstantProvider.ith(0));
            Controls.SetChildIndex(_lblHardwareID, ConstantProvider.ith(0));
            Controls.SetChildIndex(_progressBar, ConstantProvider.ith(0));
            Controls.SetChildIndex(_lblConnectionIssues, ConstantProvider.ith(0));
            Controls.SetChildIndex(_pictureBox, ConstantProvider.ith(0));
            Controls.SetChildIndex(_lblVIN, ConstantProvider.ith(0));
            Controls.SetChildIndex(_lblVINValue, ConstantProvider.ith(0));
            ((ISupportInitialize)_pictureBox).EndInit();
            ((ISupportInitialize)_bindingSource).EndInit();
            ResumeLayout(ConstantProvider.ith(0) != 0);
        }
    }
}
