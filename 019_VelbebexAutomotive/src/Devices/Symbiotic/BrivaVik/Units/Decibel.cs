using BrivaVik.Units;

namespace Velbebex.Automotive.DSP;

/// <summary>
/// Defines the <see cref="Decibel" />
/// </summary>
public class Decibel : SIDerivedUnit
{
    /// <summary>
    /// Defines the DecibelUnitBase
    /// </summary>
    private readonly UnitBase DecibelUnitBase;

    /// <summary>
    /// Initializes a new instance of the <see cref="Decibel" /> class.
    /// </summary>
    /// <param name="unitBase">The unitBase<see cref="UnitBase" />.</param>
    /// <param name="value">The value<see cref="double" />.</param>
    public Decibel(UnitBase unitBase, double value) : base(value) => DecibelUnitBase = unitBase;

    /// <summary>
    /// Gets the UnitBase.
    /// </summary>
    protected override UnitBase UnitBase => DecibelUnitBase;

    /// <summary>
    /// Initializes a new instance of the <see cref="Decibel" /> class.
    /// </summary>
    /// <param name="unitBase">The unitBase<see cref="UnitBase" />.</param>
    private Decibel(UnitBase unitBase) => DecibelUnitBase = unitBase;

    /// <summary>
    /// Initializes a new instance of the <see cref="Decibel" /> class.
    /// </summary>
    /// <param name="decibel">The decibel<see cref="Decibel" />.</param>
    private Decibel(Decibel decibel) : base(decibel) => DecibelUnitBase = decibel.DecibelUnitBase;

    /// <summary>
    /// The clone.
    /// </summary>
    /// <returns>The <see cref="object" />.</returns>
    protected override object clone() => new Decibel(this);

    /// <summary>
    /// Defines the <see cref="DecibelSplBase" />
    /// </summary>
    [Serializable]
    public class DecibelSplBase : SIDerivedUnitBase
    {
        /// <summary>
        /// Defines the Instance
        /// </summary>
        public static readonly DecibelSplBase Instance = new DecibelSplBase();

        /// <summary>
        /// Initializes a new instance of the <see cref="DecibelSplBase" /> class.
        /// </summary>
        private DecibelSplBase() : base('D', "Sound Pressure Level", "dB(SPL)", "dB(SPL)") { }

        /// <summary>
        /// The Create.
        /// </summary>
        /// <returns>The <see cref="Unit" />.</returns>
        public override Unit Create() => new Decibel(this);

        /// <summary>
        /// The Create.
        /// </summary>
        /// <param name="value">The value<see cref="double" />.</param>
        /// <returns>The <see cref="Unit" />.</returns>
        public override Unit Create(double value) => new Decibel(this, value);
    }

    /// <summary>
    /// Defines the <see cref="DecibelABase" />
    /// </summary>
    [Serializable]
    public class DecibelABase : SIDerivedUnitBase
    {
        /// <summary>
        /// Defines the Instance
        /// </summary>
        public static readonly DecibelABase Instance = new DecibelABase();

        /// <summary>
        /// Initializes a new instance of the <see cref="DecibelABase" /> class.
        /// </summary>
        private DecibelABase() : base('E', "Sound Level no filter", "dB(A)", "dB(A)") { }

        /// <summary>
        /// The Create.
        /// </summary>
        /// <returns>The <see cref="Unit" />.</returns>
        public override Unit Create() => new Decibel(this);

        /// <summary>
        /// The Create.
        /// </summary>
        /// <param name="value">The value<see cref="double" />.</param>
        /// <returns>The <see cref="Unit" />.</returns>
        public override Unit Create(double value) => new Decibel(this, value);
    }

    /// <summary>
    /// Defines the <see cref="DecibelBBase" />
    /// </summary>
    [Serializable]
    public class DecibelBBase : SIDerivedUnitBase
    {
        /// <summary>
        /// Defines the Instance
        /// </summary>
        public static readonly DecibelBBase Instance = new DecibelBBase();

        /// <summary>
        /// Initializes a new instance of the <see cref="DecibelBBase" /> class.
        /// </summary>
        private DecibelBBase() : base('F', "Sound Level A filter", "dB(B)", "dB(B)") { }

        /// <summary>
        /// The Create.
        /// </summary>
        /// <returns>The <see cref="Unit" />.</returns>
        public override Unit Create() => new Decibel(this);

        /// <summary>
        /// The Create.
        /// </summary>
        /// <param name="value">The value<see cref="double" />.</param>
        /// <returns>The <see cref="Unit" />.</returns>
        public override Unit Create(double value) => new Decibel(this, value);
    }

    /// <summary>
    /// Defines the <see cref="DecibelCBase" />
    /// </summary>
    [Serializable]
    public class DecibelCBase : SIDerivedUnitBase
    {
        /// <summary>
        /// Defines the Instance
        /// </summary>
        public static readonly DecibelCBase Instance = new DecibelCBase();

        /// <summary>
        /// Initializes a new instance of the <see cref="DecibelCBase" /> class.
        /// </summary>
        private DecibelCBase() : base('G', "Sound Level B filter", "dB(C)", "dB(C)") { }

        /// <summary>
        /// The Create.
        /// </summary>
        /// <returns>The <see cref="Unit" />.</returns>
        public override Unit Create() => new Decibel(this);

        /// <summary>
        /// The Create.
        /// </summary>
        /// <param name="value">The value<see cref="double" />.</param>
        /// <returns>The <see cref="Unit" />.</returns>
        public override Unit Create(double value) => new Decibel(this, value);
    }
}
