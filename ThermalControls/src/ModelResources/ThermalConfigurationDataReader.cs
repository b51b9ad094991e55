/*
 * Looks a model up in an XML table embedded in the assembly and turns its entry into
 * ThermalConfigurationData: the sensors to read and, for each fan, its sensor, RPM range,
 * attributes and optional speed curve. The table is loaded again from the resource on every call.
 * Attribute text is mapped onto enums by name, and the Configuration attribute holds flag names
 * separated by spaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.ThermalControls.ModelResources
{
    /// <summary>
    /// Reads a model's cooling from the table this assembly ships (ThermalConfigurations.xml).
    /// </summary>
    public class ThermalConfigurationDataReader
    {
        /// <summary>
        /// The model's entry for the board's configuration, else the model's first entry; null
        /// for a model the table lacks.
        /// </summary>
        public ThermalConfigurationData ReadModelData(string model, ThermalConfiguration configuration)
        {
            XDocument table;
            // The resource name is the assembly's default namespace, the folder and the file name.
            // A missing resource gives a null stream, and the load then throws.
            using (var stream = typeof(ThermalConfigurationDataReader).Assembly.GetManifestResourceStream("GarriVel.ThermalControls.ModelResources.ThermalConfigurations.xml"))
            {
                table = XDocument.Load(stream);
            }
            // The model name must match exactly, including case.
            List<XElement> entries = table.Root.Elements("Model").Where(e => (string)e.Attribute("Name") == model).ToList();
            // Each entry's flags are combined and compared whole. An entry listing two names
            // matches only a configuration holding exactly those two flags, not one holding just
            // one of them. With no match, the model's first entry is used.
            XElement entry = entries.FirstOrDefault(e => parse((string)e.Attribute("Configuration")) == configuration) ?? entries.FirstOrDefault();
            if (entry == null)
                return null;

            // The int casts on attributes throw when a required attribute is missing.
            // AttachedToSensor and FanSpeedMode are optional, but once FanSpeedMode is present
            // every curve attribute is required. The ushort casts run unchecked, so 70000 would
            // wrap to 4464.
            return new ThermalConfigurationData
            {
                Configuration = (string)entry.Attribute("Configuration"),
                Sensors = entry.Elements("Sensor").Select(s => parse<SensorID>((string)s.Attribute("Id"))).ToList(),
                Fans = entry.Elements("Fan").Select(f => new FanData
                {
                    FanID = parse<FanID>((string)f.Attribute("Id")),
                    AttachedToSensor = f.Attribute("AttachedToSensor") == null ? (SensorID?)null : parse<SensorID>((string)f.Attribute("AttachedToSensor")),
                    MinimumRPM = (ushort)(int)f.Attribute("MinimumRPM"),
                    MaximumRPM = (ushort)(int)f.Attribute("MaximumRPM"),
                    FanAttributes = parse<FanAttribute>((string)f.Attribute("Attributes")),
                    FanSpeedSettings = f.Attribute("FanSpeedMode") == null ? null : new FanSpeedSettings
                    {
                        FanSpeedMode = parse<FanSpeedMode>((string)f.Attribute("FanSpeedMode")),
                        DefaultFixedRPMPerc = (int)f.Attribute("DefaultFixedRPMPerc"),
                        InitialTemp = (int)f.Attribute("InitialTemp"),
                        InitialRPMPerc = (int)f.Attribute("InitialRPMPerc"),
                        MiddleTemp = (int)f.Attribute("MiddleTemp"),
                        MiddleRPMPerc = (int)f.Attribute("MiddleRPMPerc"),
                        FinalTemp = (int)f.Attribute("FinalTemp"),
                        FinalRPMPerc = (int)f.Attribute("FinalRPMPerc")
                    }
                }).ToList()
            };
        }

        /// <summary>
        /// Enum.Parse matches names case-sensitively and throws ArgumentException for an unknown
        /// name.
        /// </summary>
        private static T parse<T>(string name)
        {
            return (T)Enum.Parse(typeof(T), name);
        }

        private static ThermalConfiguration parse(string configuration)
        {
            // Starts from ECR_UNKNOWN and ORs in each name. Names must be separated by single
            // spaces, because a double space yields an empty name, which Enum.Parse rejects.
            return configuration.Split(' ').Aggregate(ThermalConfiguration.ECR_UNKNOWN, (mask, name) => mask | parse<ThermalConfiguration>(name));
        }
    }
}
