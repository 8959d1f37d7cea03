namespace CylinderCompression
{
    using System.Xml.Serialization;

    using Velbebex.Automotive;

    /// <summary>
    /// An entry for a pre defined engine used 
    /// by the OEM panel.
    /// </summary>
    public class PreDefinedEngine
    { 
        /// <summary>
        /// XmlSerializer needs this parameterless constructor. It sets only the prompt flag and the
        /// fudge factor, so the thresholds stay 0 unless the XML supplies them.
        /// </summary>
        public PreDefinedEngine()
        {
            this.DontPromptForThrottle = false;
            this.FudgeFactor = 8.0f;
        }

        /// <summary>Initializes a new instance of the <see cref="PreDefinedEngine"/> class.</summary>
        /// <param name="number">Number of the engine.</param>
        /// <param name="name">Name of the engine.</param>
        /// <param name="cylinderCount">Size of the engine in Cylinders.</param>
        /// <param name="fireOrder">Firing order of the engine cylinders.</param>
        /// <param name="compressionRatio">Ratio of compression for the engine.</param>
        /// <param name="displacement">Displacement of the engine.</param>
        /// <param name="sensorVolume">The Pressure Sensor Volume (default 0.005).</param>
        internal PreDefinedEngine(
            int number,
            string name,
            int cylinderCount,
            FiringOrder fireOrder,
            double compressionRatio,
            double displacement,
            double sensorVolume = 0.005)
            : this()
        {
            this.Number = number;
            this.Name = name;
            this.CylinderCount = cylinderCount;
            this.FireOrder = fireOrder;
            this.CompressionRatio = compressionRatio;
            this.Displacement = displacement;
            // The thresholds are fixed here and not taken as parameters. For example, every engine
            // built through this constructor gets 65, 95 and 115.
            this.AbsoluteBaseThreshold = 65;
            this.LowThreshold = 95;
            this.VeryLowThreshold = 115;
            this.SensorVolume = sensorVolume;
        }

        public int Number { get; set; }

        public string Name { get; set; }

        public int CylinderCount { get; set; }

        /// <summary>
        /// FireOrder isn't serialized directly. It round-trips as text through FiringOrderString,
        /// which parses it back on load.
        /// </summary>
        [XmlIgnore]
        public FiringOrder FireOrder { get; set; }

        public string FiringOrderString
        {
            get
            {
                // Throws NullReferenceException if FireOrder was never set.
                return this.FireOrder.ToString();
            }

            set
            {
                this.FireOrder = FiringOrder.Parse(value);
            }
        }

        public double CompressionRatio { get; set; }

        public double Displacement { get; set; }

        public double AbsoluteBaseThreshold { get; set; }

        /// <summary>Low threshold of compression for the engine.</summary>
        public double LowThreshold { get; set; }

        /// <summary>the verylow threshold of compression for the engine.</summary>
        public double VeryLowThreshold { get; set; }

        public double SensorVolume { get; set; }

        public bool DontPromptForThrottle { get; set; }
         
        public float FudgeFactor { get; set; }

        /// <summary>
        /// The name is what appears wherever the engine is converted to text.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
