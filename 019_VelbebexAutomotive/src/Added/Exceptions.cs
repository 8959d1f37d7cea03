using System;

namespace Velbebex.Automotive.Exceptions
{
    /// <summary>Raised when a vehicle type definition (XML) holds a node or value that is missing or not valid.</summary>
    public class VehicleTypeDefinitionInvalidException : Exception
    {
        public VehicleTypeDefinitionInvalidException(string message)
            : base(message)
        {
        }

        public VehicleTypeDefinitionInvalidException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

namespace Velbebex.Automotive.Exceptions
{
    /// <summary>Raised when a unit type or its file-safe identifier is registered a second time.</summary>
    public class UnitTypeOrUnitIdentifierAlreadyRegisteredException : Exception
    {
        public UnitTypeOrUnitIdentifierAlreadyRegisteredException(string message)
            : base(message)
        {
        }
    }

    /// <summary>Raised when the function registered to create a unit does not create an instance of the unit's type.</summary>
    public class UnitBaseInstanceAcquirerInvalidException : Exception
    {
        public UnitBaseInstanceAcquirerInvalidException(string message)
            : base(message)
        {
        }
    }
}
