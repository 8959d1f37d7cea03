/*
 * Checks the vehicle database and powertrain editors against the plug-in opened by the shared
 * host. Private members such as the settings field and GetServiceProvider are reached by
 * reflection, controls and view models are built inside host.Ui so they live on the host's UI
 * thread, and saved vehicles are checked through a fresh PowertrainCollection built from the same
 * settings. Tests that change the shared powertrain note its values first and put them back in a
 * finally block.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// Every class in the host collection shares one Host fixture, and xUnit runs a collection's
    /// tests one after another, so the plug-in state seen here is whatever earlier tests left.
    /// </summary>
    [Collection("host")]
    public sealed class VehicleDatabaseTests
    {
        private readonly Host host;

        public VehicleDatabaseTests(Host host) => this.host = host;

        // N8: a vehicle the editor adds to the user database is saved, and the database loads it back as the plug-in starts.
        [Fact]
        public void N08_ASavedVehicleLoadsBackWithItsGearsAndTyres()
        {
            var plugIn = host.OpenPlugIn();
            var settings = host.Ui(() => (VibrationSettings)typeof(VibrationAnalyser).GetField("vibrationSettings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn));
            var lookup = settings.TireCorrectionFactorLookup;
            // Front and rear tyres differ so that a swap between them shows in the asserts.
            var made = new Powertrain(
                new Model("Testmake", "Roadster", "RS-1"),
                new Engine("T20", EngineType.Petrol, 4, EngineConfiguration.Inline),
                new Transmission(new[] { 3.5, 2.1, 1.4, 1.0, 0.8 }, new EndGearRatios(3.9, 1, 1, 1), "M5", TransmissionGearType.Manual),
                new Tire(225, 40, 18, lookup),
                new Tire(245, 35, 19, lookup));

            var database = new PowertrainCollection(settings);
            Assert.True(database.AddDistinct(made));
            database.SaveXml();

            // A new collection reads the saved database afresh, so finding the vehicle by make,
            // model, code, engine and transmission shows SaveXml wrote it.
            var loaded = new PowertrainCollection(settings).Find("Testmake", "Roadster", "RS-1", "T20", "M5");
            Assert.NotNull(loaded);
            Assert.Equal(new[] { 3.5, 2.1, 1.4, 1.0, 0.8 }, loaded.Transmission.GearRatios.ToArray());
            Assert.Equal(3.9, loaded.Transmission.FinalDriveRatio1to4);
            Assert.Equal(4, loaded.Engine.CylinderCount);
            // A tyre made from 225, 40 and 18 prints as 225/40 R18.
            Assert.Equal("225/40 R18", loaded.FrontTire.ToString());
            Assert.Equal("245/35 R19", loaded.RearTire.ToString());
        }

        // N8: a vehicle with no drive type has the plug-in ask for it (SelectDriveTypeForm): each of the four drivetrain
        // buttons lies whole inside the choice and none covers another, so each can be clicked.
        [Fact]
        public void N08_EachDrivetrainOfTheChoiceCanBeClicked()
        {
            var (area, buttons) = host.Ui(() =>
            {
                using var choice = new Gui.SelectDrivetrain();
                // The choice is built and disposed on the UI thread; only its client rectangle and
                // button bounds leave the lambda.
                return (choice.ClientRectangle, choice.Controls.OfType<Button>().Select(b => b.Bounds).ToArray());
            });

            Assert.Equal(4, buttons.Length);
            Assert.All(buttons, b => Assert.True(area.Contains(b), $"{b} lies outside {area}"));
            // Each button intersects itself, so exactly one match means no other button overlaps
            // it.
            Assert.All(buttons, b => Assert.Single(buttons, other => other.IntersectsWith(b)));
        }

        // N8, the editor the OEM flag UseAdvancedPowertrainEditor chooses: a new vehicle entered through its "new vehicle"
        // button is saved in the user database, with no "already exists" message.
        [Fact]
        public void N08_TheAdvancedEditorSavesANewVehicleInTheUserDatabase()
        {
            var plugIn = host.OpenPlugIn();
            // GetServiceProvider is non-public; ActivatorUtilities later takes from it every
            // constructor argument not passed explicitly.
            var services = (System.IServiceProvider)typeof(VibrationAnalyser).GetMethod("GetServiceProvider", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null);
            var settings = services.GetRequiredService<VibrationSettings>();
            var form = host.Ui(() =>
            {
                // as the plug-in starts: the current vehicle is one of the database (other tests leave the shared one elsewhere)
                var database = new PowertrainCollection(settings);
                var current = new Powertrain(settings);
                current.CopyFrom(database.First());
                var viewModel = ActivatorUtilities.CreateInstance<AdvancedPowertrainEditorViewModel>(services, database, current);
                var shown = new Form();
                shown.Controls.Add((Control)ActivatorUtilities.CreateInstance(services, typeof(VibrationAnalyser).Assembly.GetType("AdvancedPowertrainEditorView"), viewModel));
                shown.Show();
                return shown;
            });
            // The click is posted rather than run through host.Ui, so the test can fill in the
            // dialog it opens while the click has not yet returned; clicked completes only once it
            // does.
            var clicked = host.Form.BeginInvoke(new System.Action(() => ((Button)form.Controls.Find("newVehicleButton", true)[0]).PerformClick()));
            // WaitFor polls until a visible AddNewVehicleDialog exists and its single
            // CarMakeAndModelPanel can be taken.
            var panel = Host.WaitFor(() => host.Ui(() => Application.OpenForms.OfType<AddNewVehicleDialog>().FirstOrDefault(f => f.Visible)?.Controls.OfType<CarMakeAndModelPanel>().Single()));
            T Field<T>(string name) => (T)typeof(CarMakeAndModelPanel).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
            host.Ui(() =>
            {
                Field<ComboBox>("_make").Text = "Advmake";
                Field<TextBox>("_model").Text = "Coupe";
                Field<TextBox>("_modelCode").Text = "AC-2";
                Field<NumericUpDown>("_cylinders").Value = 6;
                // Six gears give the six ratios asserted below; no ratio is typed here.
                Field<NumericUpDown>("_gears").Value = 6;
                Field<TextBox>("_frontTire").Text = "225/40R18";
                // The rear size is written in a different notation from the front, so its expected
                // text below is computed by Tire.Create with the same lookup rather than written
                // out.
                Field<TextBox>("_rearTire").Text = "31x10.5R15";
            });
            host.Form.BeginInvoke(new System.Action(() => Field<Button>("_add").PerformClick()));
            var messages = new System.Collections.Generic.List<string>();
            // Each poll closes every other visible form, recording its title, until the posted
            // click returns; an "already exists" message form would be recorded and fail the
            // Assert.Empty below.
            Host.WaitUntil(() =>
            {
                host.Ui(() =>
                {
                    // ToArray copies the open forms first, because closing a form changes
                    // Application.OpenForms during the loop.
                    foreach (var other in Application.OpenForms.Cast<Form>().Where(f => f != host.Form && f != form && !(f is AddNewVehicleDialog) && f.Visible).ToArray())
                    {
                        messages.Add(other.Text);
                        other.Close();
                    }
                });
                return clicked.IsCompleted;
            });
            host.Ui(() => form.Close());

            Assert.Empty(messages);
            // The vehicle is read back through a new collection built from the settings, not the
            // editor's, so the editor must have saved it.
            var loaded = new PowertrainCollection(settings).Find("Advmake");
            Assert.NotNull(loaded);
            Assert.Equal("Coupe", loaded.Model.Name);
            Assert.Equal(6, loaded.Engine.CylinderCount);
            Assert.Equal(new[] { 3.58, 2.02, 1.35, 1.0, 0.81, 1.0 }, loaded.Transmission.GearRatios.ToArray());
            Assert.Equal("225/40 R18", loaded.FrontTire.ToString());
            Assert.Equal(Tire.Create("31x10.5R15", settings.TireCorrectionFactorLookup).ToString(), loaded.RearTire.ToString());
        }

        // N8: the advanced editor follows the vehicle to a make that is not in the database (the make's empty model
        // list was indexed, which threw).
        [Fact]
        public void N08_TheAdvancedEditorTakesAMakeNotInTheDatabase()
        {
            var plugIn = host.OpenPlugIn();
            var services = (System.IServiceProvider)typeof(VibrationAnalyser).GetMethod("GetServiceProvider", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null);
            var settings = services.GetRequiredService<VibrationSettings>();
            var (viewModel, current) = host.Ui(() =>
            {
                var database = new PowertrainCollection(settings);
                var vehicle = new Powertrain(settings);
                vehicle.CopyFrom(database.First());
                return (ActivatorUtilities.CreateInstance<AdvancedPowertrainEditorViewModel>(services, database, vehicle), vehicle);
            });

            // The make is changed on the vehicle, not on the view model, so the assert shows the
            // view model follows changes to the vehicle it was given.
            host.Ui(() => current.Model.Make = "Nodbmake");

            Assert.Equal("Nodbmake", viewModel.SelectedMake);
        }

        // N8: the powertrain editor shows the vehicle's drive type and differential ratio as it opens (it showed the
        // defaults, with no drive-type button checked, until the transmission changed).
        [Fact]
        public void N08_TheEditorShowsTheVehiclesDriveType()
        {
            var plugIn = host.OpenPlugIn();
            var services = (System.IServiceProvider)typeof(VibrationAnalyser).GetMethod("GetServiceProvider", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null);
            var powertrain = services.GetRequiredService<IPowertrain>();
            // The shared powertrain is resolved from the plug-in's services, so its drive type and
            // ratio are noted here and restored in finally.
            var (before, ratio) = host.Ui(() => (powertrain.Transmission.DriveType, powertrain.Transmission.DifferentialRatio));
            try
            {
                var (viewModel, checkedButton) = host.Ui(() =>
                {
                    powertrain.Transmission.DriveType = TransmissionDriveType.AllWheelDrive;
                    powertrain.Transmission.DifferentialRatio = 3.7;
                    var model = ActivatorUtilities.CreateInstance<PowertrainEditorViewModel>(services);
                    using var view = (Control)ActivatorUtilities.CreateInstance(services, typeof(VibrationAnalyser).Assembly.GetType("PowertrainEditorView"), model);
                    // The view model is disposed, and the view by its using, before the asserts
                    // read it; SingleOrDefault gives null if no radio button is checked and throws
                    // if more than one is.
                    model.Dispose();
                    return (model, Host.All(view).OfType<RadioButton>().SingleOrDefault(b => b.Checked)?.Name);
                });

                Assert.Equal(TransmissionDriveType.AllWheelDrive, viewModel.TransmissionDriveType);
                Assert.Equal(3.7, viewModel.DifferentialRatio);
                // The expected name keeps the control's own spelling.
                Assert.Equal("_driveTranmissionAwd", checkedButton);
            }
            finally
            {
                host.Ui(() => { powertrain.Transmission.DriveType = before; powertrain.Transmission.DifferentialRatio = ratio; });
            }
        }

        // N8: the powertrain editor's rear tyre editor edits the rear tyre (it was given the front one as it was made).
        [Fact]
        public void N08_TheRearTyreEditorShowsTheRearTyre()
        {
            var plugIn = host.OpenPlugIn();
            var services = (System.IServiceProvider)typeof(VibrationAnalyser).GetMethod("GetServiceProvider", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null);
            var powertrain = services.GetRequiredService<IPowertrain>();
            // One lookup made here serves both tyres; their different sizes make a mix-up between
            // front and rear visible.
            var lookup = new DataTypes.TireCorrectionFactorsLookup(1.0);
            var viewModel = host.Ui(() =>
            {
                powertrain.FrontTire = new Tire(205, 55, 16, lookup);
                powertrain.RearTire = new Tire(245, 35, 19, lookup);
                return ActivatorUtilities.CreateInstance<PowertrainEditorViewModel>(services);
            });

            Assert.Equal("245/35 R19", viewModel.RearTireEditorViewModel.Tire.ToString());
            // Dispose runs on the UI thread, where the view model was made.
            host.Ui(viewModel.Dispose);
        }

        // N8: the powertrain editor's engine panel shows the engine's cylinder count as it opens (the engine's
        // configuration, taken after the count, replaced it by the configuration's first count).
        [Fact]
        public void N08_TheEnginePanelShowsTheEnginesCylinderCount()
        {
            var plugIn = host.OpenPlugIn();
            var services = (System.IServiceProvider)typeof(VibrationAnalyser).GetMethod("GetServiceProvider", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugIn, null);
            var engine = services.GetRequiredService<IPowertrain>().Engine;
            var (count, configuration) = host.Ui(() => (engine.CylinderCount, engine.Configuration));
            try
            {
                var shown = host.Ui(() =>
                {
                    engine.CylinderCount = 8;
                    // Count first, then V configuration: this order is what the assert of 8
                    // depends on.
                    engine.Configuration = EngineConfiguration.VConfiguration;
                    // using disposes the view model when the lambda ends, after its CylinderCount
                    // has been read.
                    using var viewModel = ActivatorUtilities.CreateInstance<InternalCombustionEnginePanelViewModel>(services);
                    return viewModel.CylinderCount;
                });

                Assert.Equal(8, shown);
            }
            finally
            {
                host.Ui(() => { engine.CylinderCount = count; engine.Configuration = configuration; });
            }
        }
    }
}
