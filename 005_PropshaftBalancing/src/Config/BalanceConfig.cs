/*
 * Holds the saved settings for a balancing run as a family of observable classes. A shared base
 * carries speed, threshold, unit, diameter and weight settings. Subclasses add a strobe light
 * offset, nut position numbering and a stacking limit for the free, jubilee and nut weight styles.
 * Most setters compare the new value with the stored one and raise PropertyChanged with the
 * property's name only when they differ, so bound views refresh once per real change. The
 * XmlInclude list lets XmlSerializer write and read any listed subclass through a
 * BaseBalanceConfig reference.
 */
using PropshaftBalancing.Config.Interfaces;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PropshaftBalancing.Config
{
    [XmlInclude(typeof(NutNoPhaseBalanceConfig))]
    [XmlInclude(typeof(FreeNoPhaseBalanceConfig))]
    [XmlInclude(typeof(JubileeNoPhaseBalanceConfig))]
    [XmlInclude(typeof(NutBalancingConfig))]
    [XmlInclude(typeof(NutStrobeBalancingConfig))]
    [XmlInclude(typeof(FreeStrobeBalanceConfig))]
    [XmlInclude(typeof(JubileeStrobeBalanceConfig))]
    [XmlInclude(typeof(DualNutStrobeBalancingConfig))]
    public partial class BaseBalanceConfig : IBalanceConfig, INotifyPropertyChanged, IHasDescription
    {
        /// <summary>
        /// Backing fields start at zero or empty, so a new instance reads as unconfigured. Because
        /// description starts as an empty string rather than null, ToString on a fresh instance
        /// returns an empty string.
        /// </summary>
        private string description = string.Empty;
        private WeightStyle weightStyle;
        private double trialWeight;
        private int desiredRPM = 0;
        private int desiredRPMRange = 0;
        private double imbalanceLowThresh = 0;
        private int numberOfCaptures = 0;
        private double imbalanceHighThresh = 0;
        private ImbalanceMagUnit magUnit = 0;
        private ImbalanceAngleUnit angleUnit = 0;
        private double diameter = 0;
        private NumberingDirection numberingDirection;
        private bool showDirectionOfRotation = false;
        /// <summary>
        /// Starts as an empty array, not null, so readers can enumerate AvailableWeights on a fresh
        /// instance.
        /// </summary>
        private double[] availableWeights = [];

        /// <summary>
        /// Sets the default units through the properties. No handler can be attached yet, so no
        /// listener sees these assignments as changes.
        /// </summary>
        public BaseBalanceConfig()
        {
            MagUnit = ImbalanceMagUnit.GramMillimeters;
            AngleUnit = ImbalanceAngleUnit.Degrees;
        }

        /// <summary>
        /// Raised by OnPropertyChanged with a literal property name string. That string must match
        /// the property exactly, or data bindings miss the update.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// A plain auto-property that raises no change event when assigned.
        /// </summary>
        public byte[]? ImageBytes { get; set; }

        public string Description
        {
            get { return description; }
            set
            {
                if (value == description)
                    return;
                description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Virtual so NutBalancingConfig can pin the style. The free and jubilee subclasses assign
        /// the style in their constructors.
        /// </summary>
        public virtual WeightStyle WeightStyle
        {
            get { return weightStyle; }
            set
            {
                if (value == weightStyle)
                    return;
                weightStyle = value;
                OnPropertyChanged("WeightStyle");
            }
        }

        public double[] AvailableWeights
        {
            get { return availableWeights; }
            set
            {
                // object.Equals compares array references, not contents. Assigning a new array
                // with the same values replaces the field and raises the event. Re-assigning the
                // same instance does nothing, even if its elements were edited in place.
                if (object.Equals(value, availableWeights))
                    return;
                availableWeights = value;
                OnPropertyChanged("AvailableWeights");
            }
        }

        public double TrialWeight
        {
            get { return trialWeight; }
            set
            {
                // double.Equals treats NaN as equal to NaN, so assigning NaN twice raises the
                // event only once; == would report a change every time.
                if (value.Equals(trialWeight))
                    return;
                trialWeight = value;
                OnPropertyChanged("TrialWeight");
            }
        }

        public int DesiredRPM
        {
            get { return desiredRPM; }
            set
            {
                if (value == desiredRPM)
                    return;
                desiredRPM = value;
                OnPropertyChanged("DesiredRPM");
            }
        }

        public int DesiredRPMRange
        {
            get { return desiredRPMRange; }
            set
            {
                if (value == desiredRPMRange)
                    return;
                desiredRPMRange = value;
                OnPropertyChanged("DesiredRPMRange");
            }
        }

        /// <summary>
        /// The property name is used as it stands. The string passed to OnPropertyChanged repeats
        /// that spelling, and XmlSerializer uses the same name for the element.
        /// </summary>
        public double InbalanceLowThresh
        {
            get { return imbalanceLowThresh; }
            set
            {
                if (value.Equals(imbalanceLowThresh))
                    return;
                imbalanceLowThresh = value;
                OnPropertyChanged("InbalanceLowThresh");
            }
        }

        public int NumberOfCaptures
        {
            get { return numberOfCaptures; }
            set
            {
                if (value == numberOfCaptures)
                    return;
                numberOfCaptures = value;
                OnPropertyChanged("NumberOfCaptures");
            }
        }

        public double InbalanceHighThresh
        {
            get { return imbalanceHighThresh; }
            set
            {
                if (value.Equals(imbalanceHighThresh))
                    return;
                imbalanceHighThresh = value;
                OnPropertyChanged("InbalanceHighThresh");
            }
        }

        public ImbalanceMagUnit MagUnit
        {
            get { return magUnit; }
            set
            {
                if (value == magUnit)
                    return;
                magUnit = value;
                OnPropertyChanged("MagUnit");
            }
        }

        public ImbalanceAngleUnit AngleUnit
        {
            get { return angleUnit; }
            set
            {
                if (value == angleUnit)
                    return;
                angleUnit = value;
                OnPropertyChanged("AngleUnit");
            }
        }

        public double Diameter
        {
            get { return diameter; }
            set
            {
                if (value.Equals(diameter))
                    return;
                diameter = value;
                OnPropertyChanged("Diameter");
            }
        }

        /// <summary>
        /// Derived from Diameter rather than stored. Setting 314.159 stores a Diameter of about
        /// 100, and reading it back gives π × 100. Only a "Diameter" change event is raised, so a
        /// listener bound to Circumference has to watch that name.
        /// </summary>
        public double Circumference
        {
            get { return Math.PI * this.Diameter; }
            set { Diameter = value / Math.PI; }
        }

        public NumberingDirection NumberingDirection
        {
            get { return numberingDirection; }
            set
            {
                if (value == numberingDirection)
                    return;
                numberingDirection = value;
                OnPropertyChanged("NumberingDirection");
            }
        }

        public bool ShowDirectionOfRotation
        {
            get { return showDirectionOfRotation; }
            set { showDirectionOfRotation = value; }
        }

        /// <summary>
        /// Returns Description, so list and combo controls holding these objects display each
        /// configuration by its description.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot leave a null to invoke. Virtual so
        /// subclasses can react to their own changes.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var eh = PropertyChanged;
            if (eh == null)
                return;
            eh(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Adds a second numbering direction, position count and start number beside the ones inherited
    /// from NutBalancingConfig. It keeps its base's strobe light offset and fixed nut weight style.
    /// </summary>
    public class DualNutStrobeBalancingConfig : NutStrobeBalancingConfig
    {
        private NumberingDirection numberingDirection2;
        private int numberOfPositions2;
        private int startNumber2;

        public NumberingDirection NumberingDirection2
        {
            get { return numberingDirection2; }
            set
            {
                if (value == numberingDirection2)
                    return;
                numberingDirection2 = value;
                OnPropertyChanged("NumberingDirection2");
            }
        }

        public int NumberOfPositions2
        {
            get { return numberOfPositions2; }
            set
            {
                if (value == numberOfPositions2)
                    return;
                numberOfPositions2 = value;
                OnPropertyChanged("NumberOfPositions2");
            }
        }

        public int StartNumber2
        {
            get { return startNumber2; }
            set
            {
                if (value == startNumber2)
                    return;
                startNumber2 = value;
                OnPropertyChanged("StartNumber2");
            }
        }
    }

    /// <summary>
    /// Free weight style with no phase input. The style is assigned in the constructor and can
    /// still be changed afterwards. MaxNumberOfNutsToStack defaults to 6.
    /// </summary>
    public sealed class FreeNoPhaseBalanceConfig : BaseBalanceConfig,
        IFreeWeightBalanceConfig, INoPhaseBalanceConfig
    {
        private int maxNumberOfNutsToStack = 6;

        public FreeNoPhaseBalanceConfig()
        {
            WeightStyle = WeightStyle.Free;
        }

        public int MaxNumberOfNutsToStack
        {
            get { return maxNumberOfNutsToStack; }
            set
            {
                if (value == maxNumberOfNutsToStack)
                    return;
                maxNumberOfNutsToStack = value;
                OnPropertyChanged("MaxNumberOfNutsToStack");
            }
        }
    }

    public sealed class FreeStrobeBalanceConfig : BaseBalanceConfig,
        IFreeWeightBalanceConfig,
        IStrobeBalanceConfig
    {
        private double lightPhaseOffset;
        private int maxNumberOfNutsToStack = 6;

        public FreeStrobeBalanceConfig()
        {
            WeightStyle = WeightStyle.Free;
        }

        public double LightPhaseOffset
        {
            get { return lightPhaseOffset; }
            set { lightPhaseOffset = value; }
        }

        public int MaxNumberOfNutsToStack
        {
            get { return maxNumberOfNutsToStack; }
            set
            {
                if (value == maxNumberOfNutsToStack)
                    return;
                maxNumberOfNutsToStack = value;
                OnPropertyChanged("MaxNumberOfNutsToStack");
            }
        }
    }

    /// <summary>
    /// Only sets the weight style to Jubilee at construction. Every setting comes from the base
    /// class.
    /// </summary>
    public class JubileeNoPhaseBalanceConfig : BaseBalanceConfig,
        IJubileeWeightBalanceConfig,
        INoPhaseBalanceConfig
    {
        public JubileeNoPhaseBalanceConfig()
        {
            WeightStyle = WeightStyle.Jubilee;
        }
    }

    public sealed class JubileeStrobeBalanceConfig : BaseBalanceConfig,
        IJubileeWeightBalanceConfig,
        IStrobeBalanceConfig
    {
        private double lightPhaseOffset;

        public JubileeStrobeBalanceConfig()
        {
            WeightStyle = WeightStyle.Jubilee;
        }

        public double LightPhaseOffset
        {
            get { return lightPhaseOffset; }
            set { lightPhaseOffset = value; }
        }
    }

    /// <summary>
    /// Shared base of the nut placement configs. It adds the number of positions, the start number,
    /// a stacking limit that defaults to 6, and the SplitWeights flag.
    /// </summary>
    public class NutBalancingConfig : BaseBalanceConfig, INutPlacementBalanceConfig
    {
        private int numberOfPositions;
        private int maxNumberOfNutsToStack = 6;
        private int startNumber;
        private bool splitWeights;

        /// <summary>
        /// Weight style of the nut can not be changed
        /// </summary>
        public override WeightStyle WeightStyle
        {
            // The getter always returns Nut and the setter discards its value. Assignments from
            // code or from XML deserialization cannot change it, and no WeightStyle change event
            // is raised for these classes.
            get { return WeightStyle.Nut; }
            set { }
        }

        public int NumberOfPositions
        {
            get { return numberOfPositions; }
            set
            {
                if (value == numberOfPositions)
                    return;
                numberOfPositions = value;
                OnPropertyChanged("NumberOfPositions");
            }
        }

        public int MaxNumberOfNutsToStack
        {
            get { return maxNumberOfNutsToStack; }
            set
            {
                if (value == maxNumberOfNutsToStack)
                    return;
                maxNumberOfNutsToStack = value;
                OnPropertyChanged("MaxNumberOfNutsToStack");
            }
        }

        public int StartNumber
        {
            get { return startNumber; }
            set
            {
                if (value == startNumber)
                    return;
                startNumber = value;
                OnPropertyChanged("StartNumber");
            }
        }

        public bool SplitWeights
        {
            get { return splitWeights; }
            set
            {
                if (value.Equals(splitWeights))
                    return;
                splitWeights = value;
                OnPropertyChanged("SplitWeights");
            }
        }
    }

    /// <summary>
    /// Adds only the INoPhaseBalanceConfig interface to NutBalancingConfig.
    /// </summary>
    public class NutNoPhaseBalanceConfig : NutBalancingConfig, INoPhaseBalanceConfig
    {
    }

    /// <summary>
    /// Nut placement with a strobe light offset. Its LightPhaseOffset setter raises a change event,
    /// unlike the setters in the free and jubilee strobe configs.
    /// </summary>
    public class NutStrobeBalancingConfig : NutBalancingConfig, IStrobeBalanceConfig
    {
        private double lightPhaseOffset;

        public double LightPhaseOffset
        {
            get { return lightPhaseOffset; }
            set
            {
                if (value.Equals(lightPhaseOffset))
                    return;
                lightPhaseOffset = value;
                OnPropertyChanged("LightPhaseOffset");
            }
        }
    }
}
