using System;
using System.Collections.Generic;
using BrivaVik.Units;

namespace Velbebex.Automotive;

/// <summary>
/// Keeps a two-way mapping between unit types and integer identifiers, plus a way to obtain an
/// instance of each type. The three maps stay in step: each type and each identifier appears at
/// most once, and every registered type has both an identifier and an acquirer.
/// </summary>
public static class UnitBaseFileSafeIdentifiers
{
    private static Dictionary<Type, int> typeToIdentifierMap;
    private static Dictionary<int, Type> identifierToTypeMap;
    private static Dictionary<Type, Func<UnitBase>> typeToInstanceAcquirerMap;

    static UnitBaseFileSafeIdentifiers()
    {
        // Initialize the dictionaries
        ClearRegistrations();

        // Register default types and identifiers
        RegisterDefaultTypesAndIdentifiers();
    }

    /// <summary>
    /// Registers default types and their corresponding identifiers.
    /// </summary>
    public static void RegisterDefaultTypesAndIdentifiers()
    {
        // Calling this again without ClearRegistrations throws, because every type here is already
        // registered. Each acquirer is invoked once during registration. Singleton types hand back
        // their shared Instance; the others build a new object.
        RegisterTypeAndIdentifier(typeof(FrequencyBase), 0, () => FrequencyBase.Instance);
        RegisterTypeAndIdentifier(typeof(FrequencyRpm), IntTable.bai(1), () => FrequencyRpm.Instance);
        RegisterTypeAndIdentifier(typeof(FrequencyCpm), IntTable.bai(8), () => FrequencyCpm.Instance);
        RegisterTypeAndIdentifier(typeof(CADBase), IntTable.bai(2), () => new CADBase());
        RegisterTypeAndIdentifier(typeof(ComponentValueBase), IntTable.bai(14), () => new ComponentValueBase());
        RegisterTypeAndIdentifier(typeof(IntegerBase), IntTable.bai(9), () => new IntegerBase());
        RegisterTypeAndIdentifier(typeof(PercentageBase), IntTable.bai(15), () => new PercentageBase());
        RegisterTypeAndIdentifier(typeof(PressureBase), IntTable.bai(5), () => new PressureBase());
        RegisterTypeAndIdentifier(typeof(SIUnitBase), IntTable.bai(16), () => new SIUnitBase());
        RegisterTypeAndIdentifier(typeof(TemperatureFBase), IntTable.bai(17), () => new TemperatureFBase());
        RegisterTypeAndIdentifier(typeof(UnitBase), IntTable.bai(13), () => new UnitBase());
        RegisterTypeAndIdentifier(typeof(DSP.GForceBase), IntTable.bai(26), () => DSP.GForceBase.Instance);
        RegisterTypeAndIdentifier(typeof(DSP.GForceDecibelBase), IntTable.bai(31), () => DSP.GForceDecibelBase.Instance);
        RegisterTypeAndIdentifier(typeof(DSP.SiAccelerationBase), IntTable.bai(32), () => DSP.SiAccelerationBase.Instance);
        RegisterTypeAndIdentifier(typeof(DSP.Decibel.DecibelSplBase), IntTable.bai(33), () => DSP.Decibel.DecibelSplBase.Instance);
        RegisterTypeAndIdentifier(typeof(DSP.Decibel.DecibelABase), IntTable.bai(30), () => DSP.Decibel.DecibelABase.Instance);
        RegisterTypeAndIdentifier(typeof(DSP.Decibel.DecibelBBase), IntTable.bai(6), () => DSP.Decibel.DecibelBBase.Instance);
        RegisterTypeAndIdentifier(typeof(DSP.Decibel.DecibelCBase), IntTable.bai(34), () => DSP.Decibel.DecibelCBase.Instance);
        RegisterTypeAndIdentifier(typeof(DSP.Order.OrderBase), IntTable.bai(35), () => DSP.Order.OrderBase.Instance);
    }

    /// <summary>
    /// Forces static constructor to run so that default types and identifiers are registered, if the caller
    /// needs to ensure that they are registered in advance.
    /// </summary>
    public static void ForceInitialization()
    {
    }

    /// <summary>
    /// Removes all previously registered type-identifier and type-instance acquirer pairs.
    /// </summary>
    public static void ClearRegistrations()
    {
        // The maps are replaced rather than emptied, and the defaults go too. Callers must
        // register again, for example through RegisterDefaultTypesAndIdentifiers.
        typeToIdentifierMap = new Dictionary<Type, int>();
        identifierToTypeMap = new Dictionary<int, Type>();
        typeToInstanceAcquirerMap = new Dictionary<Type, Func<UnitBase>>();
    }

    /// <summary>
    /// Registers a type and identifier pair.
    /// </summary>
    /// <param name="type">The type to register.</param>
    /// <param name="identifier">The identifier to register.</param>
    /// <param name="instanceAcquirer">
    /// Specifies a means of obtaining an instance of the type that the identifier will map to. 
    /// Types like <see cref="FrequencyBase"/> do not have public constructors since they are singletons, so
    /// by specifying an instance acquisition function a step is taken to ensure that UnitBase types can always be
    /// properly deserialized, regardless of how they need to be instantiated.
    /// </param>
    public static void RegisterTypeAndIdentifier(Type type, int identifier, Func<UnitBase> instanceAcquirer)
    {
        ArgumentNullException.ThrowIfNull(instanceAcquirer, "instanceAcquirer");

        // Both duplicate checks run before any Add, so a rejected registration leaves all three
        // maps unchanged. A null type makes Dictionary.ContainsKey throw ArgumentNullException.
        if (typeToIdentifierMap.ContainsKey(type) || identifierToTypeMap.ContainsKey(identifier))
        {
            throw new Exceptions.UnitTypeOrUnitIdentifierAlreadyRegisteredException(
                "Either the specified type is already registered with a different identifier or the specified identifier is already "
                + "used by another type.");
        }

        // The acquirer must be callable at registration time. Its result must have exactly the
        // registered type; an instance of a subclass is rejected.
        UnitBase instance = instanceAcquirer();
        if ((instance == null) || (instance.GetType() != type))
        {
            throw new Exceptions.UnitBaseInstanceAcquirerInvalidException("A call to the specified instanceAcquirer did not produce an object with the" +
                " expected type.");
        }

        // After the checks above these Adds cannot hit a duplicate key, so the maps cannot drift
        // apart.
        typeToIdentifierMap.Add(type, identifier);
        identifierToTypeMap.Add(identifier, type);
        typeToInstanceAcquirerMap.Add(type, instanceAcquirer);
    }

    /// <summary>
    /// Returns the identifier for a given type.
    /// </summary>
    /// <param name="type">The type to get the identifier for.</param>
    /// <returns>The identifier for the given type, null if not registered.</returns>
    public static int? GetIdentifierForType(Type type)
    {
        // Nullable so that an unregistered type can be told apart from identifier 0, which
        // FrequencyBase uses.
        int? value = null;
        if (typeToIdentifierMap.TryGetValue(type, out int result))
        {
            value = result;
        }

        return value;
    }

    /// <summary>
    /// Returns the identifier for a given UnitBase instance.
    /// </summary>
    /// <param name="unitType">The instance of a UnitBase subclass to get the registered identifier for.</param>
    /// <returns>The identifier for the given UnitBase instance, null if its type is not registered.</returns>
    public static int? GetIdentifierForUnitType(UnitBase unitType)
    {
        // Matches only the exact runtime type, not base types. A null unitType throws
        // NullReferenceException.
        return GetIdentifierForType(unitType.GetType());
    }

    /// <summary>
    /// Returns the type for a given identifier.
    /// </summary>
    /// <param name="identifier">The identifier to get the type for.</param>
    /// <returns>The type for the given identifier, null if not registered.</returns>
    public static Type GetTypeForIdentifier(int identifier)
    {
        identifierToTypeMap.TryGetValue(identifier, out var result);
        return result; // Will return null if not found
    }

    /// <summary>
    /// Returns the "instance acquirer" function for a given type: the one that was provided when the type was specified to <see cref="RegisterTypeAndIdentifier(Type, int, Func{UnitBase})"/>.
    /// The instance acquirer function provides a constructor-like function to provide access to an instantiated instance of that type. It 
    /// is provided at registration time because not all UnitBase classes provide a public constructor, and so that
    /// the system has some other way to get instances of unit types. 
    /// </summary>
    /// <param name="type">The type to get the instance acquirer for.</param>
    /// <returns>The instance acquirer function for the given type, null if not registered.</returns>
    public static Func<UnitBase> GetInstanceAcquirerForType(Type type)
    {
        typeToInstanceAcquirerMap.TryGetValue(type, out var result);
        return result; // Will return null if not found
    }

    /// <summary>
    /// Returns an instance of the type registered for a given identifier, obtained through its instance acquirer function.
    /// The instance acquirer function provides a constructor-like function to provide access to an instantiated instance of that type. It 
    /// is provided at registration time because not all UnitBase classes provide a public constructor, and so that
    /// the system has some other way to get instances of unit types. 
    /// </summary>
    /// <param name="identifier">The identifier to get the instance for.</param>
    /// <returns>An instance of the type for the given identifier, null if not registered.</returns>
    public static UnitBase GetTypeInstanceForIdentifier(int identifier)
    {
        Type type = GetTypeForIdentifier(identifier);
        if (type == null)
        {
            return null;
        }

        Func<UnitBase> instanceAcquirer = GetInstanceAcquirerForType(type);
        // Because the maps are filled only through RegisterTypeAndIdentifier, a registered type
        // always has an acquirer.
        if (instanceAcquirer == null)
        {
            return null;
        }

        // Each call invokes the acquirer again, so constructor-based types return a fresh object
        // and singleton types return the shared one.
        return instanceAcquirer();
    }

    /// <summary>
    /// Returns a list of all registered identifiers.
    /// </summary>
    /// <returns>An enumerable collection of all registered identifiers.</returns>
    public static IEnumerable<int> GetRegisteredIdentifiers()
    {
        // Returns a copy, so later registrations do not change it. The order follows dictionary
        // enumeration and is not guaranteed.
        List<int> identifiers = new List<int>(identifierToTypeMap.Count);

        foreach (var identifier in identifierToTypeMap)
        {
            identifiers.Add(identifier.Key);
        }

        return identifiers;
    }

    /// <summary>
    /// A convenience method meant to be a clearer syntax for checking whether a given unit type has been registered.
    /// </summary>
    /// <param name="type">The type of the unit to check for</param>
    /// <returns>True if the unit type has been properly registered and can be identified, false if it has not.</returns>
    public static bool IdentifierExistsForType(Type type)
    {
        return GetIdentifierForType(type).HasValue;
    }

    /// <summary>
    /// A convenience method meant to be a clearer syntax for checking whether a given identifier has been registered.
    /// </summary>
    /// <param name="identifier">The identifier to check for</param>
    /// <returns>True if the identifier has been properly registered and can be mapped to a type, false if it has not.</returns>
    public static bool TypeExistsForIdentifier(int identifier)
    {
        return GetTypeForIdentifier(identifier) != null;
    }

    /// <summary>
    /// A convenience method meant to be a clearer syntax for checking whether a given unit type has been registered.
    /// </summary>
    /// <param name="type">The type of the unit to check for</param>
    /// <returns>True if  the unit type has been properly registered and can be mapped to a type, false if it has not.</returns>
    public static bool InstanceAcquirerExistsForType(Type type)
    {
        return GetInstanceAcquirerForType(type) != null;
    }
}
