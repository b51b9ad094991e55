/*
 * Holds the settings catalogue and the application's plan list as one typed DataSet built in code.
 * Each table class declares its columns and row type, and each row class reads its columns through
 * casts. A single shared instance is loaded lazily from the plans file, plans are added as rows,
 * and the whole set is written back as XML.
 */
using System;
using System.Data;
using System.IO;

namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// The settings catalogue (settings.xml): subgroups, their settings, the range or the
    /// possible values of each setting, hardware requirements; and the application's plans.
    /// </summary>
    public class SettingsDS : DataSet
    {
        /// <summary>
        /// File of the application's plans, beside the domain assembly.
        /// </summary>
        public static string appDSFile = impl.SysInfoAPI.AssemblyPath + "\\plans.xml";

        /// <summary>
        /// Filled on the first read of AppDS and kept for the life of the process.
        /// </summary>
        static SettingsDS appDataSet;
        public static SettingsDS AppDS
        {
            get
            {
                // Later reads return the same object, so in-memory changes persist until writeXml
                // saves them. A missing file leaves every table empty rather than failing.
                if (appDataSet == null)
                {
                    appDataSet = new SettingsDS();
                    if (File.Exists(appDSFile))
                        appDataSet.ReadXml(appDSFile);
                }
                return appDataSet;
            }
        }

        public SettingsDS()
        {
            // The DataSet name becomes the XML root element. The table names become the element
            // names that ReadXml matches rows against.
            DataSetName = "SettingsDS";
            // Each property is assigned in the same expression that registers its table, so the
            // typed accessors and Tables refer to the same objects.
            Tables.Add(SubGroups = new SubGroupsDataTable());
            Tables.Add(Settings = new SettingsDataTable());
            Tables.Add(RangeSpec = new RangeSpecDataTable());
            Tables.Add(DiscreteValues = new DiscreteValuesDataTable());
            Tables.Add(HardwareRequirements = new HardwareRequirementsDataTable());
            Tables.Add(Plans = new PlansDataTable());
        }

        public SubGroupsDataTable SubGroups { get; private set; }
        public SettingsDataTable Settings { get; private set; }
        public RangeSpecDataTable RangeSpec { get; private set; }
        public DiscreteValuesDataTable DiscreteValues { get; private set; }
        public HardwareRequirementsDataTable HardwareRequirements { get; private set; }
        public PlansDataTable Plans { get; private set; }

        /// <summary>
        /// Values follow the Plans column order: guid, personality, preferred. Nothing checks for a
        /// plan already listed, so the same guid can be added twice.
        /// </summary>
        public void addPlan(Guid guid, Guid personality, bool preferred)
        {
            Plans.Rows.Add(guid, personality, preferred);
        }

        public void writeXml(string file)
        {
            // WriteXml with only a file name writes data without an inline schema, so reading back
            // relies on the tables the constructor builds.
            WriteXml(file);
        }

        /// <summary>
        /// Columns come as alternating name and type arguments. The two overrides make the
        /// DataTable create TRow objects instead of plain DataRow.
        /// </summary>
        public abstract class Table<TRow> : DataTable where TRow : DataRow
        {
            protected Table(string name, params object[] columns) : base(name)
            {
                // Arguments are read in pairs: ("id", typeof(int), "guid", typeof(Guid)) gives an
                // int column id and a Guid column guid. An odd count makes columns[i + 1] run past
                // the end and throw.
                for (int i = 0; i < columns.Length; i += 2)
                    Columns.Add((string)columns[i], (Type)columns[i + 1]);
            }

            /// <summary>
            /// NewRow, Rows.Add and ReadXml produce TRow instances only through these overrides;
            /// the cast in FindBysetting depends on that.
            /// </summary>
            protected override Type GetRowType() { return typeof(TRow); }
            /// <summary>
            /// Activator looks for a public TRow constructor taking a DataRowBuilder, so every row
            /// class must keep one.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return (DataRow)Activator.CreateInstance(typeof(TRow), builder); }
        }

        public class Row : DataRow
        {
            public Row(DataRowBuilder builder) : base(builder) { }
        }

        public class SubGroupsDataTable : Table<SubGroupsRow>
        {
            public SubGroupsDataTable() : base("SubGroups", "id", typeof(int), "guid", typeof(Guid), "name", typeof(string), "description", typeof(string)) { }
        }

        public class SubGroupsRow : Row
        {
            public SubGroupsRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// Accessors cast the stored value directly, so an empty (DBNull) field throws
            /// InvalidCastException. Use the Is...Null methods first.
            /// </summary>
            public int id { get { return (int)this["id"]; } }
            public Guid guid { get { return (Guid)this["guid"]; } }
            public string name { get { return (string)this["name"]; } }
            public string description { get { return (string)this["description"]; } }
            public bool IsnameNull() { return IsNull("name"); }
            public bool IsdescriptionNull() { return IsNull("description"); }
        }

        public class SettingsDataTable : Table<SettingsRow>
        {
            /// <summary>
            /// Columns: the subgroup id as an int, the GUID, text, visibility, and default indexes
            /// per power source. The defaults are given both generically and per personality
            /// (balanced, performance, power saver).
            /// </summary>
            public SettingsDataTable() : base("Settings", "id", typeof(int), "subGroup", typeof(int), "guid", typeof(Guid), "name", typeof(string),
                "description", typeof(string), "visible", typeof(bool), "defaultACIndex", typeof(int), "defaultDCIndex", typeof(int),
                "defaultBalancedACIndex", typeof(int), "defaultBalancedDCIndex", typeof(int), "defaultPerformanceACIndex", typeof(int),
                "defaultPerformanceDCIndex", typeof(int), "defaultPowerSaverACIndex", typeof(int), "defaultPowerSaverDCIndex", typeof(int)) { }
        }

        public class SettingsRow : Row
        {
            public SettingsRow(DataRowBuilder builder) : base(builder) { }
            public int id { get { return (int)this["id"]; } }
            public Guid guid { get { return (Guid)this["guid"]; } }
            public string name { get { return (string)this["name"]; } }
            public string description { get { return (string)this["description"]; } }
            public bool visible { get { return (bool)this["visible"]; } }
            /// <summary>
            /// Read each default index only after its Is...Null check returns false.
            /// </summary>
            public int defaultACIndex { get { return (int)this["defaultACIndex"]; } }
            public int defaultDCIndex { get { return (int)this["defaultDCIndex"]; } }
            public int defaultBalancedACIndex { get { return (int)this["defaultBalancedACIndex"]; } }
            public int defaultBalancedDCIndex { get { return (int)this["defaultBalancedDCIndex"]; } }
            public int defaultPerformanceACIndex { get { return (int)this["defaultPerformanceACIndex"]; } }
            public int defaultPerformanceDCIndex { get { return (int)this["defaultPerformanceDCIndex"]; } }
            public int defaultPowerSaverACIndex { get { return (int)this["defaultPowerSaverACIndex"]; } }
            public int defaultPowerSaverDCIndex { get { return (int)this["defaultPowerSaverDCIndex"]; } }
            public bool IsnameNull() { return IsNull("name"); }
            public bool IsdescriptionNull() { return IsNull("description"); }
            public bool IsvisibleNull() { return IsNull("visible"); }
            public bool IsdefaultACIndexNull() { return IsNull("defaultACIndex"); }
            public bool IsdefaultDCIndexNull() { return IsNull("defaultDCIndex"); }
            public bool IsdefaultBalancedACIndexNull() { return IsNull("defaultBalancedACIndex"); }
            public bool IsdefaultBalancedDCIndexNull() { return IsNull("defaultBalancedDCIndex"); }
            public bool IsdefaultPerformanceACIndexNull() { return IsNull("defaultPerformanceACIndex"); }
            public bool IsdefaultPerformanceDCIndexNull() { return IsNull("defaultPerformanceDCIndex"); }
            public bool IsdefaultPowerSaverACIndexNull() { return IsNull("defaultPowerSaverACIndex"); }
            public bool IsdefaultPowerSaverDCIndexNull() { return IsNull("defaultPowerSaverDCIndex"); }
        }

        public class RangeSpecDataTable : Table<RangeSpecRow>
        {
            public RangeSpecDataTable() : base("RangeSpec", "setting", typeof(int), "units", typeof(string), "min", typeof(int), "max", typeof(int), "inc", typeof(int))
            {
                // Keying on setting allows at most one range per setting and is what Rows.Find
                // needs. A second row for the same setting throws on add.
                PrimaryKey = new[] { Columns["setting"] };
            }

            /// <summary>
            /// Returns null when no range row exists for the setting.
            /// </summary>
            public RangeSpecRow FindBysetting(int setting) { return (RangeSpecRow)Rows.Find(setting); }
        }

        public class RangeSpecRow : Row
        {
            public RangeSpecRow(DataRowBuilder builder) : base(builder) { }
            public string units { get { return (string)this["units"]; } }
            public int min { get { return (int)this["min"]; } }
            public int max { get { return (int)this["max"]; } }
            public int inc { get { return (int)this["inc"]; } }
            public bool IsunitsNull() { return IsNull("units"); }
            public bool IsminNull() { return IsNull("min"); }
            public bool IsmaxNull() { return IsNull("max"); }
            public bool IsincNull() { return IsNull("inc"); }
        }

        public class DiscreteValuesDataTable : Table<DiscreteValuesRow>
        {
            /// <summary>
            /// No key here: a setting has one row per possible value, kept in the order added.
            /// </summary>
            public DiscreteValuesDataTable() : base("DiscreteValues", "setting", typeof(int), "value", typeof(string)) { }
        }

        public class DiscreteValuesRow : Row
        {
            public DiscreteValuesRow(DataRowBuilder builder) : base(builder) { }
            public string value { get { return (string)this["value"]; } }
        }

        public class HardwareRequirementsDataTable : Table<HardwareRequirementsRow>
        {
            public HardwareRequirementsDataTable() : base("HardwareRequirements", "guid", typeof(Guid), "wmiQuery", typeof(string)) { }
        }

        public class HardwareRequirementsRow : Row
        {
            public HardwareRequirementsRow(DataRowBuilder builder) : base(builder) { }
            public Guid guid { get { return (Guid)this["guid"]; } }
            public string wmiQuery { get { return (string)this["wmiQuery"]; } }
        }

        public class PlansDataTable : Table<PlansRow>
        {
            /// <summary>
            /// No primary key, so duplicate guids are not rejected.
            /// </summary>
            public PlansDataTable() : base("Plans", "guid", typeof(Guid), "personality", typeof(Guid), "preferred", typeof(bool)) { }

            /// <summary>
            /// Rows.Remove takes the row out of the table entirely, so the next writeXml leaves it
            /// out.
            /// </summary>
            public void RemovePlansRow(PlansRow row) { Rows.Remove(row); }
        }

        public class PlansRow : Row
        {
            public PlansRow(DataRowBuilder builder) : base(builder) { }
            public Guid guid { get { return (Guid)this["guid"]; } }
            public Guid personality { get { return (Guid)this["personality"]; } }
            /// <summary>
            /// The only column with a setter: the preferred flag changes in place while guid and
            /// personality stay fixed.
            /// </summary>
            public bool preferred { get { return (bool)this["preferred"]; } set { this["preferred"] = value; } }
        }
    }
}
