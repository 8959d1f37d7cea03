/*
 * Stores settings shared by ISO 15765 configuration profiles: enable flag, required name, baud
 * rates, CAN ID size, vehicle-type flags, ECU detection count, default broadcast address and
 * comments. Derived classes build it either empty or from the JSON-serializable form. The
 * serializable constructor converts the text CAN ID size and fills a fresh CanAddress from the
 * serialized address. DefaultBroadcastAddress falls back to a size-dependent default while no
 * address is stored. IsSuitableForVehicleType lets callers choose profiles for electric or
 * combustion vehicles.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;

namespace Velbebex.Automotive.Configuration.Iso15765;

public abstract class Iso15765ConfigurationBase
{
    private bool enabled;

    public bool Enabled
    {
        get
        {
            return enabled;
        }
        set
        {
            enabled = value;
        }
    }

    private string name;

    public required string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }

    /// <summary>
    /// Starts as an empty list, so a default-constructed profile never reports null baud rates
    /// unless a setter assigns null.
    /// </summary>
    private List<uint> baudRates = [];

    public List<uint> BaudRates
    {
        get
        {
            return baudRates;
        }
        set
        {
            baudRates = value;
        }
    }

    private CanIdSize canIdSizeForConnection;

    public CanIdSize CanIdSizeForConnection
    {
        get
        {
            return canIdSizeForConnection;
        }
        set
        {
            canIdSizeForConnection = value;
        }
    }

    private bool useForInternalCombustionEngines;

    public bool UseForInternalCombustionEngines
    {
        get
        {
            return useForInternalCombustionEngines;
        }
        set
        {
            useForInternalCombustionEngines = value;
        }
    }

    private bool useForElectricVehicles;

    public bool UseForElectricVehicles
    {
        get
        {
            return useForElectricVehicles;
        }
        set
        {
            useForElectricVehicles = value;
        }
    }

    /// <summary>
    /// No range is checked here; any int is stored as given.
    /// </summary>
    private int maximumEcuDetectionCount;

    public int MaximumEcuDetectionCount
    {
        get
        {
            return maximumEcuDetectionCount;
        }
        set
        {
            maximumEcuDetectionCount = value;
        }
    }

    private CanAddress defaultBroadcastAddress;

    public CanAddress DefaultBroadcastAddress
    {
        get
        {
            // With no stored address, each read builds a new CanAddress: 11-bit size gives 0x7DF,
            // and any other size gives a 29-bit 0x18DB33F1. Changes made to that returned object
            // are therefore not kept.
            return defaultBroadcastAddress == null ? CanIdSizeForConnection == CanIdSize.CanIdWith11Bits
                ? new CanAddress(CanIdSize.CanIdWith11Bits, 0x7DF)
                : new CanAddress(CanIdSize.CanIdWith29Bits, 0x18DB33F1)
                : defaultBroadcastAddress;
        }
        set
        {
            defaultBroadcastAddress = value;
        }
    }

    private string comments = string.Empty;

    public string Comments
    {
        get
        {
            return comments;
        }
        set
        {
            comments = value;
        }
    }

    protected Iso15765ConfigurationBase()
    {
    }

    [SetsRequiredMembers]
    protected Iso15765ConfigurationBase(JsonSerializable.Iso15765ConfigurationBase source)
    {
        Enabled = source.Enabled;
        Name = source.Name;
        CanIdSizeForConnection = ConfigurationValueConversion.ParseCanIdSize(source.CanIdSizeForConnection);
        // The address is created first and then filled in place, so the stored field is non-null
        // and the size-dependent default no longer applies.
        DefaultBroadcastAddress = new CanAddress();
        CanAddress.SetPropertiesFromSerializableObject(source.DefaultBroadcastAddress, DefaultBroadcastAddress);
        UseForInternalCombustionEngines = source.UseForInternalCombustionEngines;
        UseForElectricVehicles = source.UseForElectricVehicles;
        MaximumEcuDetectionCount = source.MaximumEcuDetectionCount;
        Comments = source.Comments;
        // A null serialized list becomes an empty list; otherwise a copy is taken, so later edits
        // do not reach the source object.
        BaudRates = source.BaudRates != null ? source.BaudRates.ToList() : new List<uint>();
    }

    /// <summary>
    /// Returns true when the matching flag is set. For example, with UseForElectricVehicles false
    /// and UseForInternalCombustionEngines true, an electric vehicle fails both branches and gets
    /// false, while a combustion vehicle passes the second branch.
    /// </summary>
    public bool IsSuitableForVehicleType(bool vehicleTypeIsElectricVehicle)
    {
        bool isSuitable = false;
        bool vehicleTypeIsInternalCombustionEngine = vehicleTypeIsElectricVehicle == false;
        if (UseForElectricVehicles && vehicleTypeIsElectricVehicle)
        {
            isSuitable = true;
        }
        else if (UseForInternalCombustionEngines && vehicleTypeIsInternalCombustionEngine)
        {
            isSuitable = true;
        }

        return isSuitable;
    }

    /// <summary>
    /// Each concrete profile supplies its own key.
    /// </summary>
    internal abstract string ProfileKey { get; }
}
