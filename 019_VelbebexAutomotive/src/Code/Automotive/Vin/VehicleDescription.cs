/*
 * Wraps a VIN string, rejecting any whose length is not 17, and exposes its leading characters as
 * Wmi.
 */
using System;

namespace Velbebex.Automotive.Vin;

public class VehicleDescription
{
    private string vin;

    public VehicleDescription(string vin)
    {
        if (vin.Length != 17)
        {
            throw new ArgumentException("VIN has invalid length.", "vin");
        }

        this.vin = vin;
    }

    public string Wmi
    {
        get
        {
            return vin.Substring(0, IntTable.bai(2));
        }
    }
}
