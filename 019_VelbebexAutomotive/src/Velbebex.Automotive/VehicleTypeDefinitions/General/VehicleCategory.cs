/*
 * Models a category node that holds vehicle types and nested categories, and answers questions
 * over them. ForEachVehicleType walks the types with an early stop, VehicleTypeExistsWhere builds
 * a search on that walk, and ContainsVciConnectableVehicle uses the search to tell whether any
 * type has a pass-through connection when the interface is a J2534 descriptor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.Automotive.VehicleCommunicationInterface;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;
using Velbebex.VehicleCommunications;

namespace Velbebex.Automotive.VehicleTypeDefinitions.General;

public class VehicleCategory : VehicleOrCategory
{
    private readonly ReadOnlyCollection<VehicleType> vehicleTypes;
    private readonly ReadOnlyCollection<VehicleCategory> categories;

    internal VehicleCategory(NamedNode categoryNode, string name, VehicleType[] vehicleTypes,
        VehicleCategory[] categories)
        : base(categoryNode, name)
    {
        this.vehicleTypes = vehicleTypes.AsReadOnly();
        this.categories = categories.AsReadOnly();
    }

    public ReadOnlyCollection<VehicleType> VehicleTypes => vehicleTypes;

    public ReadOnlyCollection<VehicleCategory> Categories => categories;

    /// <summary>
    /// Visits this category's own types before any subcategory and stops at the first callback that
    /// returns false, passing false up through every recursion level; true means the walk finished.
    /// </summary>
    public bool ForEachVehicleType(bool includeCategoriesRecursively, Func<VehicleType, bool> function)
    {
        foreach (var type in VehicleTypes)
        {
            if (!function(type))
            {
                return false;
            }
        }

        if (includeCategoriesRecursively)
        {
            foreach (var category in Categories)
            {
                // The recursive call always passes true, so once recursion is enabled the walk
                // covers the whole subtree.
                if (!category.ForEachVehicleType(true, function))
                {
                    return false;
                }
            }
        }

        return true;
    }

    public bool VehicleTypeExistsWhere(bool includeCategoriesRecursively, Predicate<VehicleType> matchFunction)
    {
        var returnValue = false;
        // The callback returns false on the first match to halt the walk. The captured flag, not
        // the walk's result, carries the answer, because a walk that completes with no match
        // returns true.
        ForEachVehicleType(includeCategoriesRecursively, type =>
        {
            if (matchFunction(type))
            {
                returnValue = true;
                return false;
            }

            return true;
        });
        return returnValue;
    }

    public bool ContainsVciConnectableVehicle(IVehicleCommunicationInterfaceDescriptor vci,
        bool includeCategoriesRecursively = true)
    {
        var containsConnectableVehicle = false;

        // Only J2534 descriptors are checked; any other interface type leaves the result false.
        if (vci is J2534InterfaceDescriptor)
        {
            containsConnectableVehicle |= VehicleTypeExistsWhere(includeCategoriesRecursively,
                type => type.Connections.Any(connection => connection is PassThruConnection));
        }

        return containsConnectableVehicle;
    }
}
