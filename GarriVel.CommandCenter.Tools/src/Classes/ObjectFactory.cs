/*
 * Builds the vendor-specific services for keyboard reading, stealth mode, battery charging and app
 * events, and also wires the image-name, manufacturer, model and UI-mode providers. Each static
 * New method for a vendor-dependent service forwards to a Create method on the shared instance.
 * That Create method tests ODMNameIsASUS first, then ODMNameIsQuanta, and otherwise builds the WMI
 * variant with BiosSupportAPIFactory.Instance assigned. Every vendor test asks ODMSystemReader for
 * the name again, so a single Create call can fetch it twice.
 */
using GarriVel.Tools;
using GarriVel.Tools.Classes;
using Microsoft.Win32;

namespace GarriVel.CommandCenter.Tools.Classes
{
    /// <summary>
    /// Picks vendor-specific implementations from the BIOS vendor name, with WMI as the fallback.
    /// </summary>
    public class ObjectFactory
    {
        /// <summary>
        /// Static methods go through this instance so the vendor checks stay overridable virtual
        /// members.
        /// </summary>
        private static readonly ObjectFactory Instance = new ObjectFactory();

        // GalraLixKeyboardReader ===========================================================

        public static GalraLixKeyBoardReader NewGalraLixKeyBoardReader() {
            return Instance.CreateGalraLixKeyBoardReader();
        }

        /// <summary>
        /// Only the first matching test applies. For example, "Quanta Computer" becomes "QUANTA
        /// COMPUTER", fails the MEGATRENDS test, passes the QUANTA test, and gets the Quanta
        /// reader.
        /// </summary>
        public GalraLixKeyBoardReader CreateGalraLixKeyBoardReader() {
            // The "MEGATRENDS" vendor match selects the ASUS variants throughout; it is checked
            // before Quanta.
            if (ODMNameIsASUS) {
                ASUSGalraLixKeyboardReader reader = new ASUSGalraLixKeyboardReader();
                // The ASUS reader only wraps the registry reader.
                reader.Reader = NewRegistryGalraLixKeyboardReader();
                return reader;
            }
            if (ODMNameIsQuanta) {
                // The Quanta reader is returned without any extra setup, unlike the ASUS and WMI
                // variants.
                return new QuantaGalraLixKeyboardReader();
            }
            return NewWMIGalraLixKeyBoardReader();
        }

        public static RegistryGalraLixKeyboardReader NewRegistryGalraLixKeyboardReader() {
            return new RegistryGalraLixKeyboardReader();
        }

        /// <summary>
        /// The WMI reader gets the shared BiosSupportAPIFactory.Instance before it is returned, so
        /// callers receive it ready to use.
        /// </summary>
        internal static GalraLixKeyBoardReader NewWMIGalraLixKeyBoardReader() {
            WMIGalraLixKeyBoardReader reader = new WMIGalraLixKeyBoardReader();
            reader.BiosSupportAPI = BiosSupportAPIFactory.Instance;
            return reader;
        }

        // StealthModeReader ===========================================================

        public static IStealthModeReader NewStealthModeReader() {
            return Instance.CreateStealthModeReader();
        }

        /// <summary>
        /// Follows the same ASUS, then Quanta, then WMI order as the keyboard reader.
        /// </summary>
        public IStealthModeReader CreateStealthModeReader() {
            if (ODMNameIsASUS) {
                return new ASUSStealthModeReader();
            }
            if (ODMNameIsQuanta) {
                return new QuantaStealthModeReader();
            }

            return NewWMIStealthModeReader();
        }

        internal static IStealthModeReader NewWMIStealthModeReader() {
            WMIStealthModeReader reader = new WMIStealthModeReader();
            reader.BiosSupportAPI = BiosSupportAPIFactory.Instance;
            return reader;
        }

        // BatteryChargingService ======================================================

        public ODMRegistrySystemReader ODMSystemReader = new ODMRegistrySystemReader();

        public static BatteryChargingDisableAPI NewBatteryChargingDisableAPI() {
            return Instance.CreateBatteryChargingDisableAPI();
        }

        /// <summary>
        /// The WMI branch must set BiosSupportAPI, because every member of
        /// WMIBatteryChargingDisableAPI calls through it.
        /// </summary>
        public BatteryChargingDisableAPI CreateBatteryChargingDisableAPI() {
            if (ODMNameIsASUS) {
                return new ASUSBatteryChargingDisableAPI();
            }
            if (ODMNameIsQuanta) {
                return new QuantaBatteryChargingDisableAPI();
            }
            WMIBatteryChargingDisableAPI api = new WMIBatteryChargingDisableAPI();
            api.BiosSupportAPI = BiosSupportAPIFactory.Instance;
            return api;
        }

        /// <summary>
        /// Makes no vendor test of its own; the API it wraps comes from the vendor choice in
        /// CreateBatteryChargingDisableAPI.
        /// </summary>
        public static BatteryChargingDisableService NewBatteryChargingDisableService() {
            BatteryChargingDisableServiceClass service = new BatteryChargingDisableServiceClass();
            service.API = NewBatteryChargingDisableAPI();
            return service;
        }

        // ODMProvider ======================================================

        public virtual string ODMName {
            // Upper-cased so the Contains checks below do not depend on case.
            get { return this.ODMSystemReader.ODMName.ToUpper(); }
        }

        /// <summary>
        /// ODMName has already been upper-cased, so calling ToUpper again does not change the
        /// result here.
        /// </summary>
        public virtual bool ODMNameIsASUS {
            // A BIOS vendor string matching neither name takes the WMI path.
            get { return ODMName.ToUpper().Contains("MEGATRENDS"); }
        }

        public virtual bool ODMNameIsQuanta {
            get { return ODMName.ToUpper().Contains("QUANTA"); }
        }

        // AppEventNotifier ============================================================

        public static AppEventsNotifier NewAppEventsNotifier()
        {
            return Instance.CreateAppEventsNotifier();
        }

        /// <summary>
        /// Chooses the notifier the same way as the other vendor services; only the WMI notifier is
        /// given the BIOS support API.
        /// </summary>
        public AppEventsNotifier CreateAppEventsNotifier()
        {
            if (ODMNameIsASUS)
            {
                return new ASUSAppEventsNotifier();
            }
            if (ODMNameIsQuanta)
            {
                return new QuantaAppEventsNotifier();
            }
            WMIAppEventsNotifier notifier = new WMIAppEventsNotifier();
            notifier.BiosSupportAPI = BiosSupportAPIFactory.Instance;
            return notifier;
        }

        internal static ChassisColorReader NewChassisColorReader() 
        {
            return new ChassisColorReaderClass();
        }

        /// <summary>
        /// Each formatter gets its own new chassis colour reader from NewChassisColorReader.
        /// </summary>
        public static ImageNameFormatter NewImageNameFormatter()
        {
            ImageNameFormatterClass formatter = new ImageNameFormatterClass();
            formatter.ColorReader = NewChassisColorReader();
            return formatter;
        }

        /// <summary>
        /// The reader comes from the ObjectFactory in GarriVel.Tools.Classes, not from this class.
        /// </summary>
        public static ManufacturerProvider NewManufacturerProvider()
        {
            ManufacturerProviderClass manufacturer = new ManufacturerProviderClass();
            manufacturer.ManufacturerReader = GarriVel.Tools.Classes.ObjectFactory.NewManufacturerReader();
            return manufacturer;
        }

        /// <summary>
        /// The provider holds both a WMI reader and a registry reader, each taken from the other
        /// factory.
        /// </summary>
        public static ModelProvider NewModelProvider() {
            ModelProviderClass modelProvider = new ModelProviderClass();
            modelProvider.WMIModelReader = GarriVel.Tools.Classes.ObjectFactory.NewWMIModelReader();
            modelProvider.RegistryModelReader = GarriVel.Tools.Classes.ObjectFactory.NewRegistryModelReader();
            return modelProvider;
        }

        /// <summary>
        /// Wired like NewModelProvider, but the board variant also keeps the delegate it is given.
        /// </summary>
        public static ModelProviderWithBoardSupport NewModelProviderWithBoardSupportClass(ReadModelFromBoardDelegate readBoardModelDelegate) {
            ModelProviderWithBoardSupportClass modelProvider = new ModelProviderWithBoardSupportClass(readBoardModelDelegate);
            modelProvider.WMIModelReader = GarriVel.Tools.Classes.ObjectFactory.NewWMIModelReader();
            modelProvider.RegistryModelReader = GarriVel.Tools.Classes.ObjectFactory.NewRegistryModelReader();
            return modelProvider;
        }

        /// <summary>
        /// Cached without locking; concurrent first calls may each build a provider, and the last
        /// one stored wins.
        /// </summary>
        private static UIModeProvider uiMode;
        public static UIModeProvider NewUIModeProvider() {
            // The first call builds the provider and later calls return that same object. Its
            // RegistryService points at LocalMachine "Software" joined with "Cyberel\\Command
            // Center" and has forceCreation set to false, so a write to a missing key reports
            // false and does not create the key.
            return (uiMode) ?? (uiMode = new UIModeProviderClass {RegistryService = GarriVel.Tools.Classes.ObjectFactory.NewRegistryService(false, Registry.LocalMachine, "Software", "Cyberel\\Command Center")});
        }
    }
}
