/*
 * Shows the optocoupler connection step. The heading is filled with the strobe channel letter of
 * the assigned converter, and the picture follows the interface chosen on an earlier stage
 * whenever the converter is set or the step is shown.
 */
using System;
using System.Globalization;
using System.Text;
using MelnoZa.Common;
using MelnoZa.Common.WizardSteps;
using Velbebex.Common;
using Velbebex.Devices;
using TSWizards;

namespace PropshaftBalancing.Wizard.Stages;

public partial class OptoConnectStage : MelnoZa.Common.WizardSteps.BaseStepNoHelp {

    private static readonly string formatStep1
        = ( PropshaftBalancing.Properties.Resources.step1 );


	private readonly InterfaceSelectionStage interfaceSelectionStage;
	private IConverter converter;

	public OptoConnectStage( InterfaceSelectionStage interfaceSelectionStage ) {

		this.interfaceSelectionStage = interfaceSelectionStage;
		InitializeComponent();
		}


	[ System.ComponentModel.DesignerSerializationVisibility(
		System.ComponentModel.DesignerSerializationVisibility.Visible
		)
	]
	public IConverter Converter {
		get
		{
		return converter;
		}
		// A null converter leaves the heading unchanged, but the image is still refreshed.
		set {
			converter = value;
			if (converter != null) {
				ChannelsConfigurationProvider hardDevice = new ChannelsConfigurationProvider(converter);
				lblstep1.Text = string.Format(CultureInfo.CurrentCulture, formatStep1, hardDevice.GetChannelsConfiguration().GetChannelLetterForDisplay(ChannelTag.StrobeTag));
				}
			DisplayImage();
			}
		}

	/// <summary>
	/// Refreshed on every show, because the earlier stage's selection is read anew each time.
	/// </summary>
	protected override void OnShowStep( ShowStepEventArgs e ) {
		DisplayImage();
		base.OnShowStep(e);
		}

	private void DisplayImage() {
        InterfaceSelection selectedInterface = interfaceSelectionStage.SelectedInterface;
        // An interface whose integer value is 1 shows the J2534 image, and 2 or 3 shows the
        // converter image; any other value keeps the current image.
        switch ((int) selectedInterface - 1) {
            case 0:
                this.pictureBox2.Image = AppResources.GetImage("J2534_Connected");
                return;
            case 1:
                this.pictureBox2.Image = AppResources.GetImage("Converter_Connected");
                return;
            case 2:
                this.pictureBox2.Image = AppResources.GetImage("Converter_Connected");
                return;
            }
        }
    }
