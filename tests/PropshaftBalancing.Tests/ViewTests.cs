/*
 * Drives the propshaft balancing plug-in's forms without a user by using Windows Forms timers.
 * Each test creates the plug-in or a form, then starts a 200 ms timer whose Tick handler finds the
 * open form in Application.OpenForms and clicks its buttons. The test then reads plugIn.Control,
 * which opens the configuration menu; the timer's ticks run on this thread while that read pumps
 * messages. ClickThroughMenu is shared with the wizard tests. PageContent records where the print
 * document placed and drew the report, so the rendered preview page can be checked.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common;
using PropshaftBalancing.Analyser.NoPhase;
using PropshaftBalancing.Analyser.Strobe;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Printing;
using PropshaftBalancing.WeightPlacement;
using QuavoRix;
using Velbebex.Automotive.DSP;
using Velbebex.Devices;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace PropshaftBalancing.Tests
{
    /// <summary>PB1 and PB4: choosing a configuration in the plug-in, printing a result.</summary>
    public class ViewTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so these registrations run before every test
        /// and before any plug-in or form is built.
        /// </summary>
        public ViewTests()
        {
            Ipp.Register();
            HostFeatures.Install();
            NoOptions.Register();
            PrinterStandIn.Load();
        }

        /// <summary>Clicks, once the OEM menu shows, the buttons whose tags pass the tests in turn.</summary>
        internal static Timer ClickThroughMenu(params Func<object, bool>[] buttons)
        {
            // Index of the next predicate to satisfy. It only advances after a click, so each tick
            // clicks at most one button and a later predicate waits until a button matching it
            // appears.
            var next = 0;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (_, _) =>
            {
                // FirstOrDefault yields null until the menu is open, so ticks before then do
                // nothing.
                var menu = Application.OpenForms.OfType<OemBalanceSelection>().FirstOrDefault();
                // Only tagged buttons are candidates, and Single expects exactly one
                // TableLayoutPanel in the menu. The next < buttons.Length test makes the timer
                // idle once every predicate has clicked: with two predicates, later ticks match
                // nothing.
                var button = menu?.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<Button>().FirstOrDefault(b => next < buttons.Length && b.Tag != null && buttons[next](b.Tag));
                if (button != null)
                {
                    // Advanced before PerformClick, so a tick that fires while the click is still
                    // running (for instance under a form the click opens) already looks for the
                    // next button.
                    next++;
                    button.PerformClick();
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// The strobe category gives StrobeBalanceAnalyser with 6 positions and 4 step buttons; the
        /// category without strobe gives NoPhaseBalanceAnalyser with 4 positions and 6 step
        /// buttons. Both cases pick the first NutBalancingConfig on the second page.
        /// </summary>
        [Theory]
        [InlineData("Strobe_Balancing", typeof(StrobeBalanceAnalyser), 6, 4)]
        [InlineData("Balancing_without_Strobe", typeof(NoPhaseBalanceAnalyser), 4, 6)]   // after its warning
        public void ConfigurationChosenInTheOemMenuSetsTheAnalyser(string category, Type analyserType, int positions, int steps)
        {
            // The converter property always returns null and ignores writes, so no scope is
            // attached.
            var plugIn = (HellCatPlugIn)new PropshaftBalancingPlugInDescriptor().CreatePlugIn(new Property<IConverter>(() => null, _ => { }));
            using var timer = ClickThroughMenu(tag => tag is BalancingCategory c && c.Description == category,
                                               tag => tag is NutBalancingConfig);
            // Accepts any message box through its AcceptButton; on the strobe path no box appears,
            // so this timer never finds one.
            using var warning = new Timer { Interval = 200 };
            warning.Tick += (_, _) => Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")?.AcceptButton?.PerformClick();
            warning.Start();

            // Reading Control shows the menu, and both timers act during that read, so the
            // configuration is already chosen when it returns.
            var view = Assert.IsType<GenericBalancingUI>(plugIn.Control);
            // The view is put on a shown form so its controls exist and are laid out before they
            // are searched.
            using var host = new Form();
            host.Controls.Add(view);
            host.Show();

            Assert.IsType(analyserType, view.Analyser);
            Assert.Equal(positions, ((INutPlacementBalanceConfig)view.Analyser.Config).NumberOfPositions);
            // Counts only the ActiveButton controls directly inside _tblAnalyserUI, not nested
            // ones.
            Assert.Equal(steps, view.Controls.Find("_tblAnalyserUI", true).Single().Controls.OfType<ActiveButton>().Count());
            Assert.Equal(view.Analyser.Config.DesiredRPMRange, view.Controls.Find("_balancingRun", true).OfType<BalancingRunControl>().Single().DesiredRPMRange);
        }

        [Fact]
        public void SpeedGaugePaintsWhenNarrow()
        {
            // A 20-pixel-wide control: the test only requires DrawToBitmap to finish without
            // throwing.
            using var gauge = new BalancingRunControl { Size = new Size(20, 200) };
            using var picture = new Bitmap(20, 200);

            gauge.DrawToBitmap(picture, new Rectangle(0, 0, 20, 200));
        }

        [Fact]
        public void OemMenuListsOnlyWizardConfigurationsAndLeadsToTheEditorLaidOutOnItsWholeForm()
        {
            var plugIn = (HellCatPlugIn)new PropshaftBalancingPlugInDescriptor().CreatePlugIn(new Property<IConverter>(() => null, _ => { }));
            var lists = new List<string[]>();
            Rectangle root = default;
            Size client = default;
            using var timer = new Timer { Interval = 200 };
            // Each tick serves whichever form is visible. The menu's first page clicks the strobe
            // category, and the second page cancels back. The third page clicks Advanced, which
            // opens the editor, and any later page closes the menu. The editor records its root
            // panel and client size, picks a free starting point and confirms.
            timer.Tick += (_, _) =>
            {
                // The editor is tested first, as the menu that opened it may still be listed and
                // visible.
                if (Application.OpenForms.OfType<BalanceSelection>().FirstOrDefault(f => f.Visible) is { } editor)
                {
                    (root, client) = (Find<TableLayoutPanel>(editor, "tlpnlRoot").Bounds, editor.ClientSize);
                    Find<RadioButton>(editor, "rbFreeStartingPoint").Checked = true;
                    Find<Button>(editor, "btnOk").PerformClick();
                }
                else if (Application.OpenForms.OfType<OemBalanceSelection>().FirstOrDefault(f => f.Visible) is { } menu)
                {
                    var buttons = menu.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<Button>().Where(b => b.Tag != null).ToList();
                    lists.Add(buttons.Select(b => b.Text.Trim()).ToArray());
                    // lists.Count works as the page counter: it is 1 on the first menu page seen,
                    // 2 on the second.
                    if (lists.Count == 1)
                        buttons.First(b => b.Tag is BalancingCategory { Description: "Strobe_Balancing" }).PerformClick();
                    else if (lists.Count == 2)
                        menu.CancelButton.PerformClick();                               // back to the categories
                    else if (buttons.FirstOrDefault(b => b.Tag is AdvancedCategory) is { } advanced)
                        advanced.PerformClick();
                    else
                        menu.Close();
                }
            };
            timer.Start();

            var view = Assert.IsType<GenericBalancingUI>(plugIn.Control);

            // Only tagged buttons are listed, and texts are trimmed, so the expected arrays hold
            // just the choices.
            Assert.Equal(["Strobe Balancing", "Balancing without Strobe", "Advanced"], lists[0]);
            Assert.Equal(["Nuts on 6 flange bolts", "Jubilee clip"], lists[1]);
            // The root panel must start at the client origin and cover the whole client area.
            Assert.Equal(new Rectangle(Point.Empty, client), root);
            // Picking the free starting point in the editor yields FreeStrobeBalanceConfig.
            Assert.IsType<FreeStrobeBalanceConfig>(view.Analyser.Config);
        }

        [Fact]
        public void ConfigurationMenuShowsOncePerActivationAndAgainFromThePlugInsMenu()
        {
            var plugIn = (HellCatPlugIn)new PropshaftBalancingPlugInDescriptor().CreatePlugIn(new Property<IConverter>(() => null, _ => { }));
            var shown = 0;
            using var timer = new Timer { Interval = 200 };
            timer.Tick += (_, _) =>
            {
                var menu = Application.OpenForms.OfType<OemBalanceSelection>().FirstOrDefault(m => m.Visible);
                if (menu != null)
                {
                    shown++;
                    menu.Close();
                }
            };
            timer.Start();

            // Six reads, like repeated activations, must show the menu only once; the plug-in
            // menu's first item shows it again.
            for (var i = 0; i < 6; i++)
            {
                _ = plugIn.Control;                                              // as the host reads it while activating
            }
            Assert.Equal(1, shown);
            plugIn.Menu.DropDownItems[0].PerformClick();
            Assert.Equal(2, shown);
        }

        [Fact]
        public void ConfigurationEditorMakesTheConfigurationChosen()
        {
            using var editor = new BalanceSelection(StandardBalancingConfigurations.Default);
            editor.Show();
            Find<RadioButton>(editor, "rbLagPhaseBalancing").Checked = true;
            Find<RadioButton>(editor, "rbJubileClip").Checked = true;
            // Weights are typed as comma-separated text and must parse to 5.0 and 10.0.
            Find<TextBox>(editor, "tbAvailableWeights").Text = "5, 10";
            Find<NumericUpDown>(editor, "nupdNumberOfCaptures").Value = 7;

            Find<Button>(editor, "btnOk").PerformClick();

            var config = Assert.IsType<JubileeNoPhaseBalanceConfig>(editor.Config);
            Assert.Equal([5.0, 10.0], config.AvailableWeights);
            Assert.Equal(7, config.NumberOfCaptures);
            Assert.Equal(DialogResult.OK, editor.DialogResult);
        }

        [Fact]
        public void ConfigurationEditorKeepsTheSecondPlanesNumberingDirectionOfLagPhaseDualNuts()
        {
            using var editor = new BalanceSelection(StandardBalancingConfigurations.Default);
            editor.Show();
            Find<RadioButton>(editor, "rbLagPhaseBalancing").Checked = true;
            Find<RadioButton>(editor, "rbDualNut").Checked = true;
            // Index 1 of the second plane's list must come out as CounterClockwise.
            Find<ComboBox>(editor, "cbNumberingDirection2").SelectedIndex = 1;

            Find<Button>(editor, "btnOk").PerformClick();

            var config = Assert.IsType<DualNutStrobeBalancingConfig>(editor.Config);
            Assert.Equal(NumberingDirection.CounterClockwise, config.NumberingDirection2);
        }

        [Fact]
        public void ConfigurationEditorNumbersTheSecondPlaneOfStrobeDualNutsFromOneAsTheFirst()
        {
            using var editor = new BalanceSelection(StandardBalancingConfigurations.Default);
            editor.Show();
            Find<RadioButton>(editor, "rbStrobeBalancing").Checked = true;
            Find<RadioButton>(editor, "rbDualNut").Checked = true;

            Find<Button>(editor, "btnOk").PerformClick();

            var config = Assert.IsType<DualNutStrobeBalancingConfig>(editor.Config);
            // Strobe dual nuts must copy the first plane's start number to the second plane.
            Assert.Equal(config.StartNumber, config.StartNumber2);
        }

        /// <summary>
        /// Searches all descendants; Single throws if the name matches no control or several, so a
        /// renamed control fails the test.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        [Fact]
        public void BalancingResultPrintsToAPreview()
        {
            // Six nut positions with weights of 2 and 5, so the placement has a real weight layout
            // to print.
            var placement = new NutWeightPlacement(new NutStrobeBalancingConfig
            {
                NumberOfPositions = 6, StartNumber = 1, SplitWeights = true, MaxNumberOfNutsToStack = 3,
                AvailableWeights = [2, 5], TrialWeight = 10, InbalanceLowThresh = 0.5, InbalanceHighThresh = 1000, MagUnit = ImbalanceMagUnit.Grams
            });
            // PolarVector takes the angle in radians first, so 280 degrees is converted; the
            // magnitude is 6.
            placement.SetCalibrationVector(Vector.PolarVector(280 * Math.PI / 180, 6));
            // Imbalance falls from 6 at 100 degrees to 0.3 at 30 degrees, under the 0.5 low
            // threshold, and the result is marked passed.
            var result = new BalancingPrintResult
            {
                Passed = true, NoBalanceRequired = false, InbalanceLowThresh = 0.5, InbalanceHighThresh = 1000,
                OriginalImbalanceVector = Vector.PolarVector(100 * Math.PI / 180, 6),
                FinalImbalanceVector = Vector.PolarVector(30 * Math.PI / 180, 0.3),
                WeightPlacement = placement, WeightPlacementDescription = placement.WeightPlacementDescription
            };
            using var document = new PageContent(result);
            // The preview controller renders pages to images instead of sending them to a printer.
            var preview = new PreviewPrintController();
            document.PrintController = preview;
            document.DefaultPageSettings.Margins = new Margins(50, 50, 50, 50);     // Mono has no printable area to take them from

            document.Print();

            // Single requires the report to fit on exactly one page.
            var page = (Bitmap)preview.GetPreviewPageInfo().Single().Image;
            // The drawn height must be at least 100 and no taller than the content area.
            Assert.InRange(document.Drawn.Height, 100, document.Bounds.Height);
            // Somewhere inside the drawn area there must be a pixel with alpha above 0 and red
            // below 128, so the report actually put ink down.
            Assert.Contains(Enumerable.Range(document.Drawn.Top, document.Drawn.Height).SelectMany(y => Enumerable.Range(document.Drawn.Left, document.Drawn.Width).Select(x => page.GetPixel(x, y))),
                            pixel => pixel.A > 0 && pixel.R < 128);
        }

        /// <summary>The report's content within the page frame of HellCatPrintDocument: where it went, what it drew.</summary>
        private sealed class PageContent(BalancingPrintResult result) : BalancingPrintDocument(result)
        {
            /// <summary>
            /// The content area handed to the document for this page.
            /// </summary>
            public Rectangle Bounds { get; private set; }

            /// <summary>
            /// The rectangle the base class reports as actually drawn.
            /// </summary>
            public Rectangle Drawn { get; private set; }

            protected override Rectangle OnPrintPageContent(PrintPageContentEventArgs args, out bool hasMorePages)
            {
                Bounds = args.ContentBounds;
                return Drawn = base.OnPrintPageContent(args, out hasMorePages);
            }
        }
    }
}
