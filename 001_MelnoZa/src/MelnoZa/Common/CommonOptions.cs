/*
 * Holds a fixed set of named options in one dictionary, filled with defaults in the constructor
 * and then read by key. Every typed lookup goes through TryGetOptionValue, which succeeds only
 * when the stored value is an instance of the requested type. The GetOptionValueOrDefaultValue
 * overloads turn a failed lookup into the caller's fallback. ResetAllOptionsToDefaultValues writes
 * each option's default back into its value and clears Valid, while MeasurementSystemValue
 * resolves the Default setting against the current region.
 */
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using MelnoZa.Common.Security;
using HellCat.Properties;
using Velbebex.Common;
using BrivaVik.Ranges;
using BrivaVik.Units;
using System;
using System.Collections.Generic;
using System.Globalization;
using TorleLia.BrivaVik.Core.Units;

namespace MelnoZa
{
    public partial class CommonOptions : ICommonOptions
    {
        public CommonOptions()
        {
            // Road speed defaults to mph. Only a feature value equal to the kph unit's name
            // switches it, so a missing feature or any other string keeps mph.
            UnitBase speedUnit = RoadSpeedUnits.Mph;
            var speedFeature = FeaturesLookup.GetInstance().GetFeature("DefaultRoadSpeedUnit");
            if (speedFeature != null && speedFeature == RoadSpeedUnits.Kph.Name)
            {
                speedUnit = RoadSpeedUnits.Kph;
            }

            _options = new Dictionary<string, Option>();
            _options["Language"] = new StringOption("Language", AppResources.GetString("CurrentCulture", true, false));
            _options[OptionConstants.Diagnostics.TraceToDebugOutput] = new BoolOption(Resources.LocalizedString069(), true);
            _options[OptionConstants.MeasuredValues.MeasurementSystem] = new EnumOption<MeasurementSystems>(Resources.LocalizedString047(), MeasurementSystems.Default);
            _options[OptionConstants.MeasuredValues.RoadSpeedUnit] = new UnitOption(Resources.LocalizedString060(), speedUnit);
            _options[OptionConstants.MeasuredValues.TemperatureUnit] = new UnitOption(Resources.LocalizedString066(), StaticUnits.Temperature);
            _options[OptionConstants.MeasuredValues.PressureUnit] = new UnitOption(Resources.LocalizedString055(), StaticUnits.Pressure);
            _options[OptionConstants.MSPickupOffset.LFA] = new DoubleOption(Resources.LocalizedString021(), 0.0, new RangeD(-20.0, 20.0));
            _options[OptionConstants.Temporary.SelectedTab] = new StringOption(string.Empty, string.Empty);
            _options[OptionConstants.MetaData.FileNumberFormat] = new StringOption(Resources.LocalizedString074(), string.Empty);
            _options[OptionConstants.MetaData.VIN] = new StringOption(Resources.LocalizedString076(), string.Empty);
            _options[OptionConstants.DataAcquisition.RoadChannels] = new StringOption(string.Empty);
            _options[OptionConstants.DataAcquisition.MSSampleLength] = new IntOption(Resources.LocalizedString020(), 1, new RangeI(1, 20));
            _options[OptionConstants.MSPickupOffset.LFO] = new DoubleOption(Resources.LocalizedString016(), 0.0, new RangeD(-20.0, 20.0));
            _options[OptionConstants.MetaData.CFH] = new StringOption(Resources.LocalizedString038(), string.Empty);
            _options[OptionConstants.MetaData.CarMake] = new CarMakeOption(null);
            _options[OptionConstants.MetaData.VTR] = new StringOption(Resources.LocalizedString029(), string.Empty);
            _options[OptionConstants.MetaData.VTJ] = new StringOption(Resources.LocalizedString028(), string.Empty);
            // The car model option receives the car make option stored a few lines above, so the
            // make entry must be added first. If that entry were not a CarMakeOption, the as cast
            // would pass null.
            _options[OptionConstants.MetaData.CarModel] = new CarModelOption(_options[OptionConstants.MetaData.CarMake] as CarMakeOption);
            _options[OptionConstants.MetaData.PhoneticVIN] = new BoolOption(string.Empty, false);
            _options["PageType"] = new StringOption(string.Empty, string.Empty);   // the paper size the print documents last printed on
        }

        public bool Valid { get; set; }

        public int Count => _options.Count;

        public IEnumerable<string> Keys => _options.Keys;

        public MeasurementSystems MeasurementSystemValue
        {
            get
            {
                // A null value becomes an empty nullable and a boxed MeasurementSystems unboxes. A
                // value of any other type throws InvalidCastException here.
                var result = (MeasurementSystems?)_options[OptionConstants.MeasuredValues.MeasurementSystem].Value;

                // Null or Default is replaced by the region's convention: a metric current region
                // gives Metric, any other region gives Imperial, so callers never receive Default.
                if (!result.HasValue || result.Value == MeasurementSystems.Default)
                {
                    result = RegionInfo.CurrentRegion.IsMetric ? MeasurementSystems.Metric : MeasurementSystems.Imperial;
                }

                return result.Value;
            }
        }

        /// <summary>
        /// This indexes the dictionary directly, so an unknown key throws KeyNotFoundException. Use
        /// TryGetOption when the key may be absent.
        /// </summary>
        public Option Option(string key)
        {
            return _options[key];
        }

        public T GetOptionValueOrDefaultValue<T>(string key, T defaultValue)
        {
            return TryGetOptionValue<T>(key,out var value) ? value : defaultValue;
        }

        public object GetOptionValueOrDefaultValue(string key, object defaultValue)
        {
            // With T as object any non-null stored value matches, so the fallback is returned only
            // for a missing key or a null value.
            return GetOptionValueOrDefaultValue<object>(key, defaultValue);
        }

        public bool Contains(string optionName)
        {
            return _options.ContainsKey(optionName);
        }

        public void ResetAllOptionsToDefaultValues()
        {
            // The car model's current value is copied into its default first, so the loop below
            // writes that same value back. The model therefore survives a reset while the other
            // options go back to their defaults.
            _options[OptionConstants.MetaData.CarModel].DefaultValue = _options[OptionConstants.MetaData.CarModel].Value;
            foreach (var o in _options.Values)
            {
                try
                {
                    // A setter that throws is traced and skipped, so one failing option does not
                    // stop the rest from being reset.
                    o.Value = o.DefaultValue;
                }
                catch (Exception ex)
                {
                    Velbebex.Common.Tracer.WriteError($"Error whilst trying to set property: {o.Name} to value {o.DefaultValue}");
                    Velbebex.Common.Tracer.WriteException(ex, true);
                }
            }

            // Valid is cleared after every reset, whether or not a setter failed.
            Valid = false;
        }

        public bool TryGetOption(string key, out Option option)
        {
            return TryGetOption<Option>(key, out option);
        }

        public bool TryGetOptionValue<T>(string key, out T value)
        {
            T typedResult = default;

            var returnValue = false;
            value = default;

            if (TryGetOption(key, out var option))
            {
                var o = option.Value;
                // The type pattern fails for null and does no conversion. For example, a stored
                // int requested as double returns false and leaves value at default, 0.0.
                if (o is T o1)
                {
                    typedResult = o1;
                    value = typedResult;
                    returnValue = true;
                }
            }
            return returnValue;
        }

        public bool TryGetOptionValue(string key, out object value)
        {
            return TryGetOptionValue<object>(key, out value);
        }
        private readonly Dictionary<string, Option> _options;
    }
}
