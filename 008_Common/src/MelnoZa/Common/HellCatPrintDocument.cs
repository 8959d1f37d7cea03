/*
 * Builds each printed page of a vehicle report. The header carries the software feature text, the
 * body holds a cover sheet of company and vehicle details, a notes block and a signature box, and
 * a rule separates them from a footer with a logotype, the product name and version, the date and
 * the page number. The constructor restores the paper size saved in the "PageType" option, and
 * every printed page writes the current paper size back to that option. OnBeginPrint zeroes the
 * page counter; OnPrintPage increments it and stores it in the dictionary before any label text is
 * parsed. After laying out and painting the page, OnPrintPage measures the space between the cover
 * sheet and the notes and passes it to the virtual OnPrintPageContent, whose hasMorePages result
 * decides whether another page follows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using MelnoZa.Common.Security;
using Velbebex.Common;
using Velbebex.Interfaces;
using MelnoZa.Common.Properties;
using SimpleControls;
using Font = System.Drawing.Font;

namespace MelnoZa.Common {
    public class HellCatPrintDocument : System.Drawing.Printing.PrintDocument {
        /// <summary>
        /// The words "longdate" and "pageno" in this text are the same keys the constructor puts
        /// into the dictionary that the parser is built over.
        /// </summary>
        public const string FooterRightText = "longdate  Page:pageno";
        public const string HeaderLeftText = "";
        public const string HeaderRightText = "";
        /// <summary>
        /// Holds "shortdate", "longdate" and "pageno". The dates are taken once in the constructor,
        /// so every page of a print job shows the same date; only "pageno" is refreshed per page.
        /// </summary>
        private readonly Dictionary<string, string> dictionary;
        private readonly SimpleParser parser;
        private readonly string powerByText;
        private readonly Font powerByFont;
        private readonly string softwareFeature;
        private readonly Font testedToFont;
        /// <summary>
        /// Set to 0 in OnBeginPrint and incremented before each page is built, so the first page
        /// prints as 1.
        /// </summary>
        private int pageNo;
        /// <summary>
        /// Replaced on every page by a new RootControl bound to that page's Graphics and margin
        /// bounds.
        /// </summary>
        private RootControl root;
        /// <summary>
        /// Makes Dispose release the two fonts only once, even if it is called repeatedly.
        /// </summary>
        private bool isDisposed;
        private readonly Font headingFont;
        private Font bodyFont;
        private string company;
        private string companyAddress;
        private string companyLogotype;
        private string companyTelephone;
        private Color foreColor;
        private string testNotes;
        private string vehicleEngine;
        private string vehicleId;
        private bool vehicleIdCameFromObd;
        private string vehicleModel;
        private string vehicleYear;

        public HellCatPrintDocument() {
            // Joins the application name and version with a space, for example "AppName 1.0", for
            // the centre of the footer.
            this.powerByText = AppResources.GetString("AppName", true, false) + " " + AppResources.GetString("Version", true, false);
            this.powerByFont = new System.Drawing.Font("Verdana", 6f);
            this.softwareFeature = AppResources.GetString("SoftwareFeature", true, false);
            // The feature text comes from the resources first and from the feature lookup only
            // when the resource returns null.
            if (this.softwareFeature == null)
            {
                this.softwareFeature = FeaturesLookup.GetInstance().GetFeature("SoftwareFeature");
            }
            this.testedToFont = new System.Drawing.Font("Verdana", 7f);
            this.headingFont = new System.Drawing.Font("Verdana", 9.75f);
            this.bodyFont = new System.Drawing.Font("Verdana", 8.25f);
            this.company = string.Empty;
            this.companyAddress = string.Empty;
            this.companyLogotype = string.Empty;
            this.companyTelephone = string.Empty;
            this.foreColor = Color.Black;
            this.testNotes = string.Empty;
            this.vehicleEngine = string.Empty;
            this.vehicleId = string.Empty;
            this.vehicleModel = string.Empty;
            this.vehicleYear = string.Empty;
            // Runs before the margins are computed, so the printable area and paper size read
            // below belong to the restored paper.
            this.RestorePaperSize();

            // Each margin becomes the larger of 15 and the printer's unprintable edge. Example:
            // paper 850 wide with a printable area from 10 to 830 gives a left edge of 10 and a
            // right edge of 20, so Left = 15 and Right = 20.
            Padding minimumMargin = new Padding(15, 15, 15, 15);
            RectangleF printableArea = base.DefaultPageSettings.PrintableArea;
            PaperSize paperSize = base.DefaultPageSettings.PaperSize;
            if (printableArea.IsEmpty)
                printableArea = new RectangleF(0, 0, paperSize.Width, paperSize.Height); // Mono leaves PrintableArea empty: the whole paper
            Padding printableMargin = new Padding(
                (int)printableArea.Left,
                (int)printableArea.Top,
                (int)(paperSize.Width - printableArea.Right),
                (int)(paperSize.Height - printableArea.Bottom));
            base.DefaultPageSettings.Margins.Top = Math.Max(minimumMargin.Top, printableMargin.Top);
            base.DefaultPageSettings.Margins.Left = Math.Max(minimumMargin.Left, printableMargin.Left);
            base.DefaultPageSettings.Margins.Bottom = Math.Max(minimumMargin.Bottom, printableMargin.Bottom);
            base.DefaultPageSettings.Margins.Right = Math.Max(minimumMargin.Right, printableMargin.Right);

            base.DocumentName = AppResources.GetString("AppName", true, false) + " - " + MelnoZa.Common.Properties.Resources.Caption_PrintDocName;
            this.dictionary = new Dictionary<string, string>();
            DateTime dateTime = DateTime.Now;
            this.dictionary["shortdate"] = dateTime.ToShortDateString();
            this.dictionary["longdate"] = dateTime.ToLongDateString();
            // pageNo is still 0 here, so "pageno" holds "0" until OnPrintPage sets the real
            // number.
            this.dictionary["pageno"] = this.pageNo.ToString((IFormatProvider)CultureInfo.CurrentCulture);
            this.parser = new SimpleParser(this.dictionary);
        }

        public Font HeadingFont => headingFont;

        /// <summary>
        /// Visible properties are written out by the designer; the company properties below are
        /// marked Hidden and are not.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Font BodyFont {
            get => bodyFont;
            set => bodyFont = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Company {
            get => company;
            set => company = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string CompanyAddress {
            get => companyAddress;
            set => companyAddress = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string CompanyLogotype {
            get => companyLogotype;
            set => companyLogotype = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string CompanyTelephone {
            get => companyTelephone;
            set => companyTelephone = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color ForeColor {
            get => foreColor;
            set => foreColor = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string TestNotes {
            get => testNotes;
            set => testNotes = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string VehicleEngine {
            get => vehicleEngine;
            set => vehicleEngine = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string VehicleId {
            get => vehicleId;
            set => vehicleId = value;
        }

        /// <summary>
        /// Chooses which source note is printed under the vehicle ID on the cover sheet.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool VehicleIdCameFromObd {
            get => vehicleIdCameFromObd;
            set => vehicleIdCameFromObd = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string VehicleModel {
            get => vehicleModel;
            set => vehicleModel = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string VehicleYear {
            get => vehicleYear;
            set => vehicleYear = value;
        }

        /// <summary>
        /// Builds a two-slot horizontal row: slot 0 stays null and slot 1 holds the bordered
        /// signature label whose text is the signature caption followed by a colon. The row sizes
        /// its height to its content.
        /// </summary>
        protected static SimpleControl CreatePoweredByAndSignature() {
            SimpleControl[] controls = new SimpleControl[2];
            var simpleLabel = new SimpleLabel(Resources.Caption_Signature + ":") {
                Name = Resources.Caption_Signature,
                BorderStyle = BorderStyle.FixedSingle
            };
            controls[1] = simpleLabel;
            return new DividingLayout(Orientation.Horizontal, nameof(CreatePoweredByAndSignature), controls) {
                Name = Resources.Caption_SignatureLayout,
                AutoSizeHeight = true
            };
        }

        /// <summary>
        /// Disposes only the two fonts created for the header and footer; the base document is
        /// disposed on every call.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (!this.isDisposed) {
                this.isDisposed = true;
                if (disposing) {
                    if (this.testedToFont != null)
                        this.testedToFont.Dispose();
                    if (this.powerByFont != null)
                        this.powerByFont.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        protected override void OnBeginPrint(PrintEventArgs e) {
            base.OnBeginPrint(e);
            // Restarts numbering for each print job, so printing the same document again starts at
            // page 1.
            this.pageNo = 0;
        }

        /// <summary>
        /// Sealed, so derived classes add their content only through OnPrintPageContent and the
        /// notes and cover sheet methods. The whole page tree is rebuilt for every page.
        /// </summary>
        protected sealed override void OnPrintPage(PrintPageEventArgs e) {
            base.OnPrintPage(e);
            var graphics = e.Graphics;
            if (graphics != null)
                graphics.Save();
            Option option = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>().Option("PageType");
            // The paper kind is stored with the invariant culture, matching the invariant parse in
            // RestorePaperSize, so the next document opens with the same paper.
            option.Value = this.DefaultPageSettings.PaperSize.RawKind.ToString((IFormatProvider)CultureInfo.InvariantCulture);

            this.pageNo += 1;
            // Must be refreshed before the footer text is parsed, otherwise the footer would show
            // the previous page number.
            this.dictionary["pageno"] = this.pageNo.ToString((IFormatProvider)CultureInfo.CurrentCulture);
            System.Drawing.Rectangle bounds = e.MarginBounds;

            SimpleLabel headerLeft = new SimpleLabel(this.parser.Parse(HeaderLeftText), this.testedToFont) {
                TextAlign = ContentAlignment.TopLeft
            };
            // A null feature text prints as an empty centre header.
            string packageInfo = this.softwareFeature ?? string.Empty;
            SimpleLabel headerCenter = new SimpleLabel(this.parser.Parse(packageInfo), this.testedToFont) {
                TextAlign = ContentAlignment.TopCenter
            };
            SimpleLabel headerRight = new SimpleLabel(this.parser.Parse(HeaderRightText), this.testedToFont) {
                TextAlign = ContentAlignment.TopRight
            };
            DividingLayout headerLayout = new DividingLayout(Orientation.Horizontal, "Header", new SimpleControl[3] {
                headerLeft,
                headerCenter,
                headerRight
            }) {
                Name = Resources.HellCatPrintDocument_headerLayout
            };

            SimpleControl content = this.CreateCoverSheet();
            SimpleControl notes = this.OnPrintNotes();
            // The null slot between the cover sheet and the notes is the gap that later becomes
            // the content rectangle handed to OnPrintPageContent.
            DividingLayout contentLayout = new DividingLayout(Orientation.Vertical, "ContentLayout", new SimpleControl[4] {
                content,
                null,
                notes,
                CreatePoweredByAndSignature()
            }) {
                Name = Resources.HellCatPrintDocument_contentLayout
            };

            SimpleImage logotype = new SimpleImage(AppResources.GetImage("CompanyImage8"));
            logotype.Name = AppResources.GetString("ProductBrand", true, false);
            logotype.ImageLayout = SimpleImage.ImageLayouts.Center;
            // The footer logotype always gets a fixed size of 99 by 50, whatever the image's own
            // size.
            logotype.Size = new System.Drawing.Size(99, 50);

            SimpleLabel footerCenter = new SimpleLabel(this.parser.Parse(this.powerByText), this.powerByFont);
            footerCenter.Name = Resources.HellCatPrintDocument_footerCenter;
            footerCenter.TextAlign = ContentAlignment.TopCenter;

            SimpleLabel footerRight = new SimpleLabel(this.parser.Parse(FooterRightText), this.powerByFont);
            footerRight.Name = Resources.HellCatPrintDocument_footerRight;
            footerRight.TextAlign = ContentAlignment.TopRight;

            DividingLayout footerLayout = new DividingLayout(Orientation.Horizontal, "CreatePage", new SimpleControl[4] {
                logotype,
                null,
                footerCenter,
                footerRight
            }) {
                Name = Resources.HellCatPrintDocument_footerLayout,
                AutoSizeHeight = true
            };

            // The pen is used when the rule is painted, so Layout and Paint must stay inside this
            // using block.
            using (System.Drawing.Pen pen = new System.Drawing.Pen(Color.Black, 1f)) {
                SimpleHorzLine horzLine = new SimpleHorzLine(pen) {
                    Padding = new Padding(0, 5, 0, 1),
                    AutoSizeHeight = true
                };
                // The root spans e.MarginBounds, so everything on the page sits inside the margins
                // the constructor set.
                this.root = new RootControl(e.Graphics, bounds);
                DividingLayout pageLayout = new DividingLayout(this.root, Orientation.Vertical, "Content", new SimpleControl[4] {
                    headerLayout,
                    contentLayout,
                    horzLine,
                    footerLayout
                });
                pageLayout.Location = System.Drawing.Point.Empty;
                pageLayout.Size = this.root.Size;
                // Layout has to run before Paint and before the positions below are read, because
                // those positions come from the layout.
                this.root.Layout();
                this.root.Paint();

                System.Drawing.Point point = this.root.Location;
                // The content rectangle starts 50 below the cover sheet and ends where the notes
                // start. Example: cover sheet at root Y 100 with height 200 gives top 350; notes
                // at root Y 900 give height 550.
                int top = content.PointToRoot(content.Location).Y + content.Size.Height + 50;
                int width = this.root.Size.Width;
                int height = content.PointToRoot(notes.Location).Y - top;
                System.Drawing.Rectangle contentBounds = new System.Drawing.Rectangle(point.X, top, width, height);

                bool hasMorePages;
                this.OnPrintPageContent(new PrintPageContentEventArgs(e, contentBounds), out hasMorePages);
                // The derived drawing decides pagination; with the base implementation each job
                // prints one page.
                e.HasMorePages = hasMorePages;
            }
        }

        protected override void OnEndPrint(PrintEventArgs e) => base.OnEndPrint(e);

        /// <summary>
        /// The default draws a light gray box with a black outline over the content area, reports
        /// no further pages and returns a zero-size rectangle at the area's top-left corner.
        /// Derived classes override it to draw real content.
        /// </summary>
        protected virtual System.Drawing.Rectangle OnPrintPageContent(PrintPageContentEventArgs args,
            out bool hasMorePages) {
            var graphics = args.Graphics;
            if (graphics != null) {
                using (SolidBrush solidBrush = new SolidBrush(Color.LightGray)) {
                    using (System.Drawing.Pen pen = new System.Drawing.Pen(Color.Black)) {
                        graphics.FillRectangle(solidBrush, args.ContentBounds);
                        graphics.DrawRectangle(pen, args.ContentBounds);
                    }
                }
            }
            hasMorePages = false;
            System.Drawing.Point location = args.ContentBounds.Location;
            System.Drawing.Size empty = System.Drawing.Size.Empty;
            return new System.Drawing.Rectangle(location, empty);
        }

        /// <summary>
        /// With null or empty notes it returns a layout holding a single null slot, so the page
        /// still has a notes control whose location bounds the content area.
        /// </summary>
        protected SimpleControl OnPrintNotes() {
            SimpleLabel caption = new SimpleLabel(Resources.Caption_Notes, this.HeadingFont);
            SimpleLabel notes = new SimpleLabel(this.TestNotes, this.BodyFont) {
                WordWrap = true
            };
            DividingLayout layout;
            if (!string.IsNullOrEmpty(this.TestNotes)) {
                layout = new DividingLayout(Orientation.Vertical, "Notes", new SimpleControl[2] {
                    caption,
                    notes
                });
            } else {
                layout = new DividingLayout(Orientation.Vertical, "NoNotes", new SimpleControl[1]);
            }
            layout.AutoSizeHeight = true;
            return layout;
        }

        private void RestorePaperSize() {
            Option option = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>().Option("PageType");
            // A missing option or an empty value leaves the printer's default paper size in place.
            string value = option?.Value?.ToString();
            if (string.IsNullOrEmpty(value))
                return;

            // Picks the first installed paper size whose RawKind equals the saved number, for
            // example the first with RawKind 9 for a saved "9". With no match the current default
            // paper is assigned back unchanged.
            int rawKind = Convert.ToInt32(value, (IFormatProvider)CultureInfo.InvariantCulture);
            int index = 0;
            PrinterSettings.PaperSizeCollection paperSizes = base.PrinterSettings.PaperSizes;
            PaperSize paperSize = base.DefaultPageSettings.PaperSize;
            for (; index < paperSizes.Count; index++) {
                PaperSize candidate = paperSizes[index];
                if (candidate.RawKind == rawKind) {
                    paperSize = candidate;
                    break;
                }
            }
            base.DefaultPageSettings.PaperSize = paperSize;
        }

        private DividingLayout CreateCoverSheet() {
            SimpleLabel companyLabel = new SimpleLabel(this.Company, this.HeadingFont);

            SimpleLabel addressCaption = null;
            SimpleLabel address = null;
            // Only an exactly empty string hides the address row; the telephone and logotype
            // checks below work the same way.
            if (this.CompanyAddress != string.Empty) {
                addressCaption = new SimpleLabel(Resources.Caption_Address) {
                    TextAlign = ContentAlignment.TopRight
                };
                address = new SimpleLabel(this.CompanyAddress);
            }

            SimpleLabel telephoneCaption = null;
            SimpleLabel telephone = null;
            if (this.CompanyTelephone != string.Empty) {
                telephoneCaption = new SimpleLabel(Resources.Caption_Telephone) {
                    TextAlign = ContentAlignment.TopRight
                };
                telephone = new SimpleLabel(this.CompanyTelephone);
            }

            SimpleImage logotype = null;
            // A logotype that fails to load is dropped, and the cover sheet then shows the company
            // name instead.
            if (this.CompanyLogotype != string.Empty) {
                try {
                    logotype = new SimpleImage(this.CompanyLogotype);
                    RectangleF printableArea = base.DefaultPageSettings.PrintableArea;
                    // Caps the width at half the space inside the margins. Example: printable
                    // width 830 with margins of 15 each gives 400, so a 600-wide image gets Scale
                    // 400 / 600 ≈ 0.667.
                    float maxWidth = (printableArea.Width - base.DefaultPageSettings.Margins.Left - base.DefaultPageSettings.Margins.Right) * 0.5f;
                    if (logotype.PreferredWidth > maxWidth)
                        logotype.Scale = maxWidth / logotype.PreferredWidth;
                    // Heights above 100 are then reduced to 100. When the width already shrank the
                    // image, both factors combine: height 200 with Scale 0.667 gives 0.333;
                    // otherwise the scale is 100 / 200 = 0.5.
                    if (logotype.PreferredHeight > 100)
                        logotype.Scale = logotype.Scale < 1f
                            ? 100f / logotype.PreferredHeight * logotype.Scale
                            : 100f / logotype.PreferredHeight;
                    logotype.AutoSize = true;
                } catch (Exception) {
                    logotype = null;
                }
            }

            DividingLayout companyLayout = new DividingLayout(Orientation.Horizontal, "Details", new SimpleControl[4] {
                addressCaption,
                address,
                telephoneCaption,
                telephone
            });
            // The details box gets a border only when it shows an address or a telephone row.
            if (addressCaption != null || telephoneCaption != null)
                companyLayout.BorderStyle = BorderStyle.FixedSingle;
            else
                companyLayout.BorderStyle = BorderStyle.None;
            companyLayout.AutoSizeHeight = true;

            // Captions and values are built as parallel lines so each caption lines up with its
            // value. The model line is always present; engine, year and ID lines appear only when
            // set. Example: empty engine, year "2015" and ID "X" give Vehicle/Year/ID against
            // Model/2015/X.
            string captions = Resources.Caption_Vehicle;
            string values = this.VehicleModel;
            if (!string.IsNullOrEmpty(this.VehicleEngine)) {
                captions = captions + Environment.NewLine + Resources.Caption_Engine;
                values = values + Environment.NewLine + this.VehicleEngine;
            }
            if (!string.IsNullOrEmpty(this.VehicleYear)) {
                captions = captions + Environment.NewLine + Resources.Caption_Year;
                values = values + Environment.NewLine + this.VehicleYear;
            }
            // Stays empty unless a vehicle ID is printed, so the small source note appears only
            // beneath an ID.
            string idSource = string.Empty;
            if (!string.IsNullOrEmpty(this.VehicleId)) {
                captions = captions + Environment.NewLine + Resources.Caption_ID;
                values = values + Environment.NewLine + this.VehicleId;
                if (this.VehicleIdCameFromObd)
                    idSource = Resources.PrintedDocument_VIN_read_via_OBD;
                else
                    idSource = Resources.PrintedDocument_Manually_Entered;
            }

            SimpleLabel captionLabel = new SimpleLabel(captions) {
                TextAlign = ContentAlignment.TopRight
            };
            SimpleLabel valueLabel = new SimpleLabel(values);
            Padding valuePadding = valueLabel.Padding;
            // The value label loses its bottom padding and the source label below loses its top
            // padding, so the note sits directly under the values. Its font is three quarters of
            // the value font, for example 8 pt becomes 6 pt.
            valueLabel.Padding = new Padding(valuePadding.Left, valuePadding.Top, valuePadding.Right, 0);
            SimpleLabel idSourceLabel = new SimpleLabel(idSource) {
                Padding = new Padding(valuePadding.Left, 0, valuePadding.Right, valuePadding.Bottom),
                Font = new Font(valueLabel.Font.FontFamily, valueLabel.Font.SizeInPoints * 0.75f, valueLabel.Font.Style)
            };
            DividingLayout valuesLayout = new DividingLayout(Orientation.Vertical, "VehicleValues", new SimpleControl[2] {
                valueLabel,
                idSourceLabel
            }) {
                AutoSizeHeight = true,
                AutoSizeWidth = true,
                Padding = new Padding(0)
            };
            DividingLayout vehicleLayout = new DividingLayout(Orientation.Horizontal, "Details", new SimpleControl[2] {
                captionLabel,
                valuesLayout
            }) {
                BorderStyle = BorderStyle.FixedSingle,
                AutoSizeHeight = true
            };
            DividingLayout logotypeLayout = new DividingLayout(Orientation.Horizontal, "Logotype", new SimpleControl[3] {
                null,
                logotype,
                null
            }) {
                AutoSizeHeight = true
            };

            // The centred logotype takes the top slot when it loaded; otherwise the company name
            // in the heading font is shown there.
            return new DividingLayout(Orientation.Vertical, "CoverSheet", new SimpleControl[5] {
                logotype != null ? (SimpleControl)logotypeLayout : companyLabel,
                companyLayout,
                null,
                vehicleLayout,
                null
            }) {
                AutoSizeHeight = true
            };
        }
    }
}
