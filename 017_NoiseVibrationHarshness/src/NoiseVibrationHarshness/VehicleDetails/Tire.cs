/*
 * Models a tire from either a width/profile/rim string or a bare diameter, and turns those sizes
 * into a diameter, sidewall height and circumference. Create and SingleTire build tires from text
 * or XML nodes, and a BinaryReader constructor reads them back from binary. Each constructor looks
 * up a correction factor keyed by ToString(), so the size fields must be set before that lookup.
 * The binary and XML writers are the inverses of the matching readers.
 */
namespace NoiseVibrationHarshness.VehicleDetails
{
    using NoiseVibrationHarshness.DataTypes;
    using System;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    using System.Globalization;

    public record Tire
    {
        /// <summary>
        /// Builds a fallback tire from ConstantProvider values; Create and SingleTire return this
        /// when their input cannot be used.
        /// </summary>
        public Tire(TireCorrectionFactorsLookup tireCorrectionFactorsLookup) : this(ConstantProvider.ith(354), ConstantProvider.ith(197), ConstantProvider.itk(22), tireCorrectionFactorsLookup)
        {
        }
        public Tire(int width, int profile, double rimDiameter, TireCorrectionFactorsLookup correctionFactorsLookup)
        {
            this.rimDiameter = rimDiameter;
            this.width = width;
            this.profile = profile;
            // ToString() reads Width, Profile and RimDiameter, so the assignments above must come
            // first or the lookup key would be built from zeros.
            TireCorrection = correctionFactorsLookup.GetTireCorrectionValue(this.ToString());
        }

        public Tire(double diameter, TireCorrectionFactorsLookup correctionFactorsLookup)
        {
            // Setting diameter first makes UsingJustDiameterString true, so the ToString() key on
            // the next line uses the diameter form even though width and profile are still unset.
            this.diameter = diameter;
            this.TireCorrection = correctionFactorsLookup.GetTireCorrectionValue(this.ToString());
            this.width = ConstantProvider.ith(354);
            this.profile = ConstantProvider.ith(318);
            // Width and profile are assigned just above because SideWallHeight reads them; this
            // subtracts the same sidewall term that WithSideWall adds.
            this.rimDiameter = Diameter - SideWallHeight * ConstantProvider.itk(12);
        }

        public Tire(BinaryReader reader, bool includeCorrectionFactor, TireCorrectionFactorsLookup correctionFactorsLookup)
        {
            this.width = reader.ReadInt32();
            this.profile = reader.ReadInt32();
            // Mirrors WriteBinary: Int32 width, Int32 profile and Int32 rim, followed by a double
            // correction only when includeCorrectionFactor is true. No diameter is stored, so a
            // diameter-only tire comes back in width/profile/rim form.
            this.rimDiameter = reader.ReadInt32();
            TireCorrection = includeCorrectionFactor ? reader.ReadDouble() : correctionFactorsLookup.GetTireCorrectionValue(ToString());
        }

        /// <summary>
        /// Resolves to the current culture's decimal separator; it is spliced into both patterns
        /// and swapped for "." before invariant parsing.
        /// </summary>
        private static readonly string DecimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator == "," ? "," : NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
        /// <summary>
        /// Unanchored, so it can match inside longer text. For "225/40 R18" it gives firstNumber
        /// 225, secondNumber 40 and thirdNumber 18. Letters may sit between the first two numbers,
        /// and the rim may carry a fraction.
        /// </summary>
        private static readonly Regex trioTireRegex = new Regex("(?<firstNumber>[0-9]+)(/?\\s*)([a-zA-Z]*)(\\s*)(?<secondNumber>[0-9]+)" +
                                                             DecimalSeparator + "?([0-9]*)(\\s*)(R|x|X)(\\s*)(?<thirdNumber>[0-9]+" + DecimalSeparator + "?[0-9]*)",
                               (RegexOptions)ConstantProvider.ith(54));
        /// <summary>
        /// Anchored to the whole string: integers from 1 to 9999, where only values below 100 may
        /// carry a fractional part (for example "26.5").
        /// </summary>
        private static readonly Regex diameterOnlyRegex = new Regex("^(100|[1-9][0-9][0-9][0-9]|[1-9][0-9][0-9]|[1-9][0-9]?(" +
                                    DecimalSeparator + "[0-9]+)?)$");

        public const double MmInAnInch = 25.4;
        public const int DefaultTireWidth = 225;

        public const int DefaultTireProfile = 40;

        public const int InchesInOneFoot = 12;

        /// <summary>
        /// Non-null only for tires built from a bare diameter; it switches Diameter, ToString and
        /// the XML writers to the diameter form.
        /// </summary>
        private readonly double? diameter;

        private readonly double rimDiameter;

        private readonly int width;

        private readonly int profile;

        private double tireCorrection;

        public double RimDiameter => rimDiameter;

        public int Width => width;

        public int Profile => profile;

        public double Circumference => ConstantProvider.itk(23) * Diameter / ConstantProvider.itk(24);

        /// <summary>
        /// Stored diameter if present, otherwise rim plus both sidewalls via WithSideWall.
        /// </summary>
        public double Diameter => diameter ?? WithSideWall();

        /// <summary>
        /// The divisor depends on whether Width is below a ConstantProvider threshold.
        /// </summary>
        public double SideWallHeight => Width * (Profile / ConstantProvider.itk(21)) / (Width < ConstantProvider.ith(17) ? ConstantProvider.itk(0) : ConstantProvider.itk(25));

        public bool UsingJustDiameterString => diameter.HasValue;

        public double TireCorrection { get => tireCorrection; set => tireCorrection = value; }

        /// <summary>
        /// Reads a single tire's data from an xml file.
        /// </summary>
        /// <param name="reader">The xml to read from</param>
        /// <param name="tirePosition">Tire to read.</param>
        /// <returns>A new Tire object.</returns>
        public static Tire ReadSingleTireXml(System.Xml.XmlElement reader, TireCorrectionFactorsLookup tireCorrectionFactorsLookup, TirePosition tirePosition)
        {
            // The enum value indexes the Tire elements; an index past the end yields null, which
            // SingleTire turns into the fallback tire.
            return SingleTire(reader.GetElementsByTagName("Tire")[(int)tirePosition], tireCorrectionFactorsLookup);
        }
        public static Tire Create(string tire, TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        {
            Match trioMatch = trioTireRegex.Match(tire);
            // The trio pattern is tried first, so any string holding a width/profile/rim triple
            // never reaches the diameter branch.
            if (trioMatch.Success)
            {
                int width = Convert.ToInt32(trioMatch.Groups["firstNumber"].Value, CultureInfo.InvariantCulture);
                int profile = Convert.ToInt32(trioMatch.Groups["secondNumber"].Value, CultureInfo.InvariantCulture);
                // The rim may be fractional, so the culture separator is normalised to "." before
                // invariant parsing.
                double rim = Convert.ToDouble(trioMatch.Groups["thirdNumber"].Value.Replace(DecimalSeparator, "."), CultureInfo.InvariantCulture);
                return new Tire(width, profile, rim, tireCorrectionFactorsLookup);
            }

            if (diameterOnlyRegex.IsMatch(tire))
            {
                var value = Convert.ToDouble(tire.Replace("(\"|\'|inch|in)", string.Empty), CultureInfo.InvariantCulture);
                return new Tire(value, tireCorrectionFactorsLookup);
            }
            // Text matching neither pattern silently becomes the fallback tire rather than
            // throwing.
            return new Tire(tireCorrectionFactorsLookup);
        }

        public static bool Validate(string text)
        {
            // Accepts exactly the inputs that Create parses instead of defaulting.
            return trioTireRegex.IsMatch(text) || diameterOnlyRegex.IsMatch(text);
        }

        /// <summary>
        /// Writes the tire as binary data to a binary writer.
        /// </summary>
        /// <param name="writer">Binary data to write to.</param>
        public void WriteBinary(BinaryWriter writer)
        {
            writer.Write(Width);
            writer.Write(Profile);
            writer.Write((int)RimDiameter);
            // TireCorrection is written last, which is why the reader can make it optional.
            writer.Write(TireCorrection);
        }

        /// <summary>
        /// Write the tire as individual xml elements to an xml writer.
        /// </summary>
        /// <param name="writer">XML to write to.</param>
		public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Tire");
            writer.WriteElementString("RimDiameter", RimDiameter.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Profile", Profile.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Width", Width.ToString(CultureInfo.InvariantCulture));
            // Width, Profile and RimDiameter are always written; Diameter is added only for
            // diameter-only tires, and SingleTire gives that element precedence when reading.
            if (UsingJustDiameterString)
            {
                writer.WriteElementString("Diameter", Diameter.ToString(CultureInfo.InvariantCulture));
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a single tire section to a preexisting XML document.
        /// </summary>
        /// <param name="node">The preexisting section</param>
        /// <param name="tirePosition">Tire to write.</param>
        /// <returns>True if the tire section was found and updated.</returns>
        public bool WriteSingleTireXml(System.Xml.XmlNode node, TirePosition tirePosition)
        {
            var tires = node.SelectNodes("Tire");

            // Null when there are fewer Tire nodes than the position index; the method then
            // reports false.
            var tireNode = tires?[(int)tirePosition];

            if (tireNode != null)
            {
                return UpdateTireNode(tireNode);
            }

            return false;
        }

        public override string ToString()
        {
            if (UsingJustDiameterString)
            {
                // The result doubles as the correction-factor lookup key, so changing this format
                // changes which factor every tire receives.
                return Diameter.ToString(StringLookup.itb(1553), CultureInfo.InvariantCulture) + StringLookup.itb(1536);
            }

            return $"{Width}{StringLookup.itb(1576)}{Profile}{StringLookup.itb(1555)}{RimDiameter}";
        }

        private double WithSideWall()
        {
            return RimDiameter + SideWallHeight * ConstantProvider.itk(12);
        }

        private static Tire SingleTire(System.Xml.XmlNode? tire, TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
        {
            if (tire != null)
            {
                // A Diameter element overrides Width, Profile and RimDiameter entirely.
                if (tire.SelectSingleNode("Diameter") != null)
                {
                    var value = tire.SelectSingleNode("Diameter")?.InnerText;
                    return new Tire(Convert.ToDouble(value, CultureInfo.InvariantCulture), tireCorrectionFactorsLookup);
                }
                var widthValue = tire.SelectSingleNode("Width")?.InnerText;
                int width = Convert.ToInt32(widthValue, CultureInfo.InvariantCulture);

                var profileValue = tire.SelectSingleNode("Profile")?.InnerText;
                int profile = Convert.ToInt32(profileValue, CultureInfo.InvariantCulture);

                var rimValue = tire.SelectSingleNode("RimDiameter")?.InnerText;
                double rim = Convert.ToDouble(rimValue, CultureInfo.InvariantCulture);
                // A missing element gives null InnerText, which Convert turns into 0, so absent
                // width or profile falls back to the default tire, as does a rim equal to the
                // ConstantProvider sentinel.
                if (width != 0 && profile != 0 && rim != ConstantProvider.itk(1))
                {
                    return new Tire(width, profile, rim, tireCorrectionFactorsLookup);
                }
            }
            return new Tire(tireCorrectionFactorsLookup);
        }

        private bool UpdateTireNode(System.Xml.XmlNode? tire)
        {
            if (tire == null)
            {
                return false;
            }

            // Only existing Width, Profile and RimDiameter elements are updated; missing ones are
            // not created.
            var widthNode = tire.SelectSingleNode("Width");

            if (widthNode != null)
            {
                widthNode.InnerText = Width.ToString(CultureInfo.InvariantCulture);
            }

            var profileNode = tire.SelectSingleNode("Profile");

            if (profileNode != null)
            {
                profileNode.InnerText = Profile.ToString(CultureInfo.InvariantCulture);
            }

            var rimDiameterNode = tire.SelectSingleNode("RimDiameter");

            if (rimDiameterNode != null)
            {
                rimDiameterNode.InnerText = RimDiameter.ToString(CultureInfo.InvariantCulture);
            }
            var tireDiameterNode = tire.SelectSingleNode("Diameter");
            if (UsingJustDiameterString && diameter != null)
            {
                if (tireDiameterNode == null)
                {
                    // Without an owner document no Diameter element is added, yet the method still
                    // returns true.
                    var document = tire.OwnerDocument;
                    if (document != null)
                    {
                        var newTireDiameterElement = document.CreateElement("Diameter");
                        newTireDiameterElement.InnerText = diameter.Value.ToString(CultureInfo.InvariantCulture);
                        tire.AppendChild(newTireDiameterElement);
                    }
                }
                else
                {
                    tireDiameterNode.InnerText = diameter.Value.ToString(CultureInfo.InvariantCulture);
                }
            }
            else if (tireDiameterNode != null)
            {
                // Dropping a stale Diameter element keeps SingleTire from rereading this tire as
                // diameter-only.
                tire.RemoveChild(tireDiameterNode);
            }

            return true;
        }
    }
}
