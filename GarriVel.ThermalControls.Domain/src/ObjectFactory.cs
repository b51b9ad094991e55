/*
 * Builds the domain's service objects and caches some of them in static fields. The thermal,
 * venting and open services are created new on every call and all use the same profile service
 * from ProfileServiceFactory. The communication service, thermal monitor, monitor holder and
 * profile processor are each created once and then reused. Asking for the holder first gets the
 * monitor, which tries to reach a remote monitor over TCP on localhost, registers a holder
 * service, and falls back to a local monitor if any step throws.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;

using GarriVel.ThermalControls.DeviceDiscovery;
using GarriVel.ThermalControls.Domain.Profiles;
using GarriVel.ThermalControls.Domain.Profiles.Classes;
using GarriVel.ThermalControls.Domain.Classes;

namespace GarriVel.ThermalControls.Domain
{
    public class ObjectFactory
    {
        #region Fields
        private static ThermalControlsDeviceDiscovery discoveryService;
        private static CommunicationService communicationService;
        private static ThermalMonitor thermalMonitor;
        private static ThermalMonitorHolder thermalMonitorHolder;
        private static ProfileProcessor profileProcessor;
        #endregion
        #region Properties
        public static ThermalControlsDeviceDiscovery DiscoveryService
        {
            // The first read creates the discovery object and stores it, and later reads return
            // that same object.
            get { return discoveryService ?? (discoveryService = DeviceDiscovery.ObjectFactory.NewThermalControlsDeviceDiscovery()); }
        }
        #endregion

        #region factory New methods
        /// <summary>
        /// This method is public in order to allow client application to create and use a proper instance of ThermalService.
        /// </summary>
        public static ThermalService NewThermalService()
        {
            return new ThermalServiceClass { ProfileService = Profiles.Classes.ProfileServiceFactory.ProfileService };
        }

        /// <summary>
        /// Each call builds a new instance, and only the profile service object is shared between
        /// them.
        /// </summary>
        public static ActiveVentingService NewActiveVentingService()
        {
            return new ActiveVentingServiceClass { ProfileService = Profiles.Classes.ProfileServiceFactory.ProfileService };
        }

        public static ActiveOpenService NewActiveOpenService()
        {
            return new ActiveOpenServiceClass { ProfileService = Profiles.Classes.ProfileServiceFactory.ProfileService };
        }

        public static CommunicationService NewCommunicationService()
        {
            if (communicationService == null)
            {
                // The device is read from DiscoveryService at this point, so the first call here
                // also creates the discovery object if it does not exist yet.
                communicationService = new CommunicationServiceClass { ThermalControlsCapableDevice = DiscoveryService.Device };
            }
            return communicationService;
        }

        private static ThermalMonitor newThermalMonitor()
        {
            if (thermalMonitor == null)
            {
                createThermalMonitorInstance();
            }
            return thermalMonitor;
        }

        public static ThermalMonitorHolder NewThermalMonitorHolder()
        {
            if (thermalMonitorHolder == null)
            {
                createThermalMonitorHolderInstance();
            }
            return thermalMonitorHolder;
        }
        #endregion
        
        #region factory create methods
        private static void createThermalMonitorHolderInstance()
        {
            // The monitor is resolved before the holder is constructed, so the first holder
            // request is what runs the remoting setup when no monitor exists yet.
            thermalMonitorHolder = new ThermalMonitorHolder { ThermalMonitor = newThermalMonitor() };
        }

        private static void createThermalMonitorInstance()
        {
            try
            {
                BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
                // Adding the tick count to the name keeps this channel's name apart from others,
                // because registering a second channel under an existing name throws.
                TcpClientChannel clientChannel = new TcpClientChannel("ThermalMonitor_tcp_" + DateTime.Now.Ticks, clientProvider);
                ChannelServices.RegisterChannel(clientChannel, false);
                // GetObject only builds a proxy, and reading PollingInterval forces a real call,
                // so an unreachable server throws here and the catch takes over.
                thermalMonitor = (ThermalMonitor)Activator.GetObject(typeof(ThermalMonitor), "tcp://localhost:45520/ThermalMonitor_SERVER");
                int updatingInterval = thermalMonitor.PollingInterval;

                BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider() { TypeFilterLevel = TypeFilterLevel.Full };
                // Port 0 lets the system pick a free port, and rejectRemoteRequests limits callers
                // to the local machine.
                Hashtable properties = new Hashtable()
                {
                    {"port", 0},
                    {"name", "ThermalMonitorHolder_SERVER_" + DateTime.Now.Ticks},
                    {"typeFilterLevel", TypeFilterLevel.Full},
                    {"exclusiveAddressUse", false},
                    {"rejectRemoteRequests", true}
                };
                TcpServerChannel serverChannel = new TcpServerChannel(properties, serverProvider);
                ChannelServices.RegisterChannel(serverChannel, false);
                // With SingleCall, each incoming call is handled by a new ThermalMonitorHolder
                // instance.
                RemotingConfiguration.RegisterWellKnownServiceType
                    (
                    typeof(ThermalMonitorHolder),
                    "ThermalMonitorHolder_SERVER",
                    WellKnownObjectMode.SingleCall
                    );
            }
            catch
            {
                // If anything fails, even after the proxy was assigned, for example while
                // registering the server channel, the proxy is replaced with a local monitor.
                thermalMonitor = new ThermalMonitorClass();
            }
        }

        /// <summary>
        /// The processor is created on the first call, and every later call returns the same
        /// instance.
        /// </summary>
        public static ProfileProcessor NewProfileProcessor()
        {
            if (profileProcessor == null)
            {
                createProfileProcessorInstance();
            }
            return profileProcessor;
        }

        private static void createProfileProcessorInstance()
        {
            profileProcessor = new ProfileProcessorClass();
        }
        #endregion
    }
}
