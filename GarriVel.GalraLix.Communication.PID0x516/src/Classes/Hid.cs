/*
 * Uses Win32 SetupAPI, HID and file calls to find a HID device by vendor and product ID, open it,
 * and send output or feature reports to it. All state is static and process-wide: the open handle,
 * the last device path, the connected and open flags, the matched IDs and the last read
 * capabilities. ConnectDevice uses FindDevice only to confirm the device is present and record its
 * IDs. FindAfxCapableDeviceInterface matches against the stored vendorId, so ConnectDevice must
 * have succeeded first. It leaves the chosen interface open in handle for SendReport and
 * SendFeatureReport.
 */
using System;
using System.Runtime.InteropServices;

namespace GarriVel.GalraLix.Communication.PID0x516.Classes
{
    public class Hid
    {
        /// <summary>
        /// Selectors for FindAfxCapableDeviceInterface. Value 2 requires a nonzero output report
        /// length and value 3 a nonzero feature report length; any other value never matches.
        /// </summary>
        public const ushort PeripheralLedInterface = 2;
        public const ushort PeripheralStorageInterface = 3;

        /// <summary>
        /// Written by OpenDevice and set to IntPtr.Zero when opening fails. Callers obtain it
        /// through GetDeviceHandle and pass it to the report methods.
        /// </summary>
        private static IntPtr handle = IntPtr.Zero;
        /// <summary>
        /// Holds the interface path most recently enumerated by either search method. OpenDevice
        /// opens whatever is stored here.
        /// </summary>
        private static string devicePath = "";
        
        /// <summary>
        /// Set only by ConnectDevice. isMouse is always given the same value as isConnected.
        /// </summary>
        public static bool isConnected = false;
        public static bool isOpen = false;
        public static bool isMouse = false;

        /// <summary>
        /// Set to the matched IDs when ConnectDevice finds the device and reset to zero when it
        /// does not.
        /// </summary>
        private static ushort vendorId = 0;
        private static ushort productId = 0;

        /// <summary>
        /// Filled in place by GetDeviceCapabilities, so each call overwrites the values read for
        /// the previous interface.
        /// </summary>
        private static HIDP_CAPS Capabilities;

        private const UInt32 INFINITE = 0xFFFFFFFF;

        [DllImport("kernel32.dll")]
        public static extern int CancelIo
        (
           IntPtr hFile
        );

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int CreateEvent(ref SECURITY_ATTRIBUTES SecurityAttributes,
           int bManualReset, int bInitialState, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CreateFile
        (
           string lpFileName,
           UInt32 dwDesiredAccess,
           UInt32 dwShareMode,
           IntPtr lpSecurityAttributes,
           UInt32 dwCreationDisposition,
           UInt32 dwFlagsAndAttributes,
           IntPtr hTemplateFile
        );

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern Boolean CloseHandle
        (
           IntPtr hHandle
        );


        private const UInt32 FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
        private const UInt32 FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
        private const UInt32 FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;

        private const short FILE_ATTRIBUTE_NORMAL = 0x80;
        /// <summary>
        /// Handles are converted to integers and compared with this value, which is the
        /// all-bits-set handle Win32 returns from a failed CreateFile or SetupDiGetClassDevs.
        /// </summary>
        public const short INVALID_HANDLE_VALUE = -1;

        private const UInt32 GENERIC_READ = 0x80000000;
        private const UInt32 GENERIC_WRITE = 0x40000000;
        private const UInt32 CREATE_NEW = 1;
        private const UInt32 CREATE_ALWAYS = 2;
        private const UInt32 OPEN_EXISTING = 3;

        private const int FILE_SHARE_READ = 0x00000001;
        private const int FILE_SHARE_WRITE = 0x00000002;
        private const int FILE_SHARE_DELETE = 0x00000004;
        private const UInt32 FILE_FLAG_OVERLAPPED = 0x40000000;

        [DllImport("kernel32.dll")]
        private static extern Boolean ReadFile
        (
           IntPtr hFile,                 // handle to file
           Byte[] lpBuffer,              // data buffer
           UInt32 nNumberOfBytesToRead,  // number of bytes to read
           out UInt32 lpNumberOfBytesRead, // number of bytes read
           [In] IntPtr lpOverlapped      // overlapped buffer
        );

        /// <summary>
        /// Called with a null OVERLAPPED pointer. Handles here are opened without an overlapped
        /// flag, so each write blocks until it completes.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern Boolean WriteFile
        (
           IntPtr hFile,                 // handle to file
           Byte[] lpBuffer,              // data buffer
           UInt32 nNumberOfBytesToWrite, // number of bytes to write
           out UInt32 lpNumberOfBytesWritten, // number of bytes written
           [In] IntPtr lpOverlapped      // overlapped buffer
        );


        private const int WAIT_TIMEOUT = 0x102;
        private const Int16 WAIT_OBJECT_0 = 0;

        [DllImport("kernel32.dll")]
        public static extern int WaitForSingleObject
        (
            int hHandle,
            UInt32 dwMilliseconds
        );

         [DllImport("kernel32.dll")]
         private static extern UInt32 GetLastError();

        [DllImport("Kernel32.dll", EntryPoint = "FormatMessage", SetLastError = true)]
        private static extern UInt32 FormatMessage
        (
            UInt32 dwFlags, 
            IntPtr lpSource,
            UInt32 dwMessageId, 
            UInt32 dwLanguageId, 
            ref IntPtr lpBuffer, 
            UInt32 nSize, 
            IntPtr pArguments
        );

        /// <summary>
        /// Supplies the device interface class GUID for HID devices, which the enumeration calls
        /// below filter on.
        /// </summary>
        [DllImport("hid.dll", SetLastError = true, CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern UInt32 HidD_GetHidGuid(out System.Guid HidGuid);

        [DllImport("hid.dll")]
        public static extern Boolean HidD_GetPreparsedData(IntPtr HidDeviceObject,
              ref IntPtr PreparsedData);

        [DllImport("hid.dll")]
        public static extern Boolean HidD_FreePreparsedData(ref IntPtr PreparsedData);


        [DllImport("hid.dll", SetLastError = true, CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern bool HidD_GetAttributes(IntPtr hDevice, ref HIDD_ATTRIBUTES Attributes);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern Boolean HidD_GetInputReport(IntPtr hDevice,
             IntPtr lpReportBuffer, int ReportBufferLength);

        [DllImport("hid.dll")]
        public static extern Boolean HidD_SetOutputReport(IntPtr hDevice,
             IntPtr lpReportBuffer, int ReportBufferLength);

        [DllImport("hid.dll")]
        public static extern Int32 HidP_GetCaps(IntPtr PreparsedData, ref HIDP_CAPS
            Capabilities);

        [DllImport("hid.dll")]
        public static extern Int32 HidP_GetValueCaps(Int16 ReportType, ref Byte
            ValueCaps, ref Int16 ValueCapsLength, IntPtr PreparsedData);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern Boolean HidD_SetFeature(IntPtr hDevice,
             IntPtr lpReportBuffer, int ReportBufferLength);

        [DllImport("hid.dll", SetLastError = true)]
        public static extern Boolean HidD_GetFeature(IntPtr hDevice,
             IntPtr lpReportBuffer, int ReportBufferLength);

        const int DIGCF_DEFAULT = 0x00000001;
        const int DIGCF_PRESENT = 0x00000002;
        const int DIGCF_ALLCLASSES = 0x00000004;
        const int DIGCF_PROFILE = 0x00000008;
        const int DIGCF_DEVICEINTERFACE = 0x00000010;

        /// <summary>
        /// With DIGCF_PRESENT | DIGCF_DEVICEINTERFACE, the returned list holds only attached
        /// devices that expose the given interface class.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern IntPtr SetupDiGetClassDevsA(ref System.Guid ClassGuid,
            IntPtr sEnumerator, IntPtr hWndParent, UInt32 dwFlags);

        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern Boolean SetupDiEnumDeviceInterfaces(IntPtr hDevInfo,
             IntPtr pDeviceInfoData, ref System.Guid guid, UInt32 dw,
             ref SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);


        /// <summary>
        /// Fills DetailedInterfaceData.DevicePath with the path that CreateFile needs to open the
        /// interface.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern bool SetupDiGetDeviceInterfaceDetailW(IntPtr hDevInfo, ref
            SP_DEVICE_INTERFACE_DATA DeviceInterfaceData, ref SP_DEVICE_INTERFACE_DETAIL_DATA
            DeviceInterfaceDetailData, uint dwDeviceInterfaceDetailDataSize, ref uint
            dwRequiredSize, IntPtr DeviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto, ExactSpelling = true)]
        private static extern Boolean SetupDiGetDeviceRegistryPropertyA(IntPtr hDevInfo, ref
            SP_DEVINFO_DATA DevInfoData, UInt32 dwProperty, ref UInt32 dwPropertyRefDataType,
            ref Byte[] bPropertyBuffer, uint dwPropertyBufferSize, ref UInt32 dwRequiredSize);

         [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto, ExactSpelling = true)]
         private static extern Boolean SetupDiDestroyDeviceInfoList(IntPtr hDevInfo);
        
        [DllImport("User32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient,
            DEV_BROADCAST_DEVICEINTERFACE NotificationFilter, UInt32 Flags);
       
       
        [DllImport("User32.dll", CharSet = CharSet.Auto) ]
        public static extern int CallWindowProc(IntPtr wndProc, IntPtr hwnd, int msg,
             IntPtr wparam, IntPtr lparam);         
 
         [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
          public struct SECURITY_ATTRIBUTES
          {
            public Int32 nLength;
            public Int32 lpSecurityDescriptor;
            public Int32 bInheritHandle;
          }

          [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
          private struct SP_DEVICE_INTERFACE_DATA 
          {
              public UInt32 cbSize;
              public System.Guid InterfaceClassGuid;
              public UInt32 Flags;
              public IntPtr Reserved;
          }

          [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
          private struct SP_DEVICE_INTERFACE_DETAIL_DATA
          {
              public uint cbSize;
              [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4096)]
              public string DevicePath;
          }

          [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
          private struct SP_DEVINFO_DATA 
          {
              public UInt32 cbSize;
              public System.Guid ClassGuid;
              public UInt32 DevInst;
              public IntPtr Reserved;
          }

          [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
          public struct DEV_BROADCAST_HDR
          {
               public Int32 dbch_size;
               public Int32 dbch_devicetype;
               public Int32 dbch_reserved;
          }

          [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
           public struct DEV_BROADCAST_DEVICEINTERFACE
           {
              public UInt32 dbcc_size;
              public UInt32 dbcc_devicetype;
              public UInt32 dbcc_reserved;
              public System.Guid dbcc_classguid;
              [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
              public string dbcc_name;
           }

          [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
          private struct HIDD_ATTRIBUTES
          {
             public UInt32 Size;
             public UInt16 VendorID;
             public UInt16 ProductID;
             public UInt16 VersionNumber;
          }
          
          /// <summary>
          /// Field order and widths mirror the native capability struct, so HidP_GetCaps can fill
          /// it directly. Reserved spans 17 USHORTs between the report lengths and the count
          /// fields.
          /// </summary>
          public struct HIDP_CAPS
          {
             public Int16 Usage;                       //USHORT
             public Int16 UsagePage;                   //USHORT
             public Int16 InputReportByteLength;       //USHORT
             public Int16 OutputReportByteLength;      //USHORT
             public Int16 FeatureReportByteLength;     //USHORT
             [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
             public Int16[] Reserved;                  //USHORT `17
             public Int16 NumberLinkCollectionNodes;   //USHORT
             public Int16 NumberInputButtonCaps;       //USHORT
             public Int16 NumberInputValueCaps;        //USHORT
             public Int16 NumberInputDataIndices;      //USHORT
             public Int16 NumberOutputButtonCaps;      //USHORT
             public Int16 NumberOutputValueCaps;       //USHORT
             public Int16 NumberOutputDataIndices;     //USHORT
             public Int16 NumberFeatureButtonCaps;     //USHORT
             public Int16 NumberFeatureValueCaps;      //USHORT
             public Int16 NumberFeatureDataIndices;    //USHORT
          }
 

         public struct OVERLAPPED
          {
               public int Internal;
               public int InternalHigh;
               public int Offset;            
               public int OffsetHigh;
               public int hEvent;
         } 

        public static bool IsConnected
        {
            get { return Hid.isConnected; }
        }

        public static bool IsOpen
        {
            get { return Hid.isOpen; }
        }

        public static ushort GetVID()
        {
            return vendorId;
        }


        public static ushort GetPID()
        {
            return productId;
        }

        public static IntPtr GetDeviceHandle()
        {
            return handle;
        }

        /// <summary>
        /// Searches for vendor 0x187C with the product ID from DeviceSettings. On failure the IDs
        /// are cleared to zero, so a later FindAfxCapableDeviceInterface call cannot match any
        /// interface.
        /// </summary>
        public static void ConnectDevice()
        {
            ushort VendorId = 0x187C, ProductId = DeviceSettings.ProductId;
            bool foundDevice = FindDevice(VendorId, ProductId);

            if (foundDevice)
            {
                vendorId = VendorId;
                productId = ProductId;
                isConnected = true;
                isMouse = true;
            }
            else
            {
                vendorId = 0;
                productId = 0;
                isConnected = false;
                isMouse = false;
            }
        }

      

        /// <summary>
        /// Walks the present HID interfaces by index until one reports both IDs or enumeration runs
        /// out. Every handle opened here is closed again, so the only lasting effect is devicePath,
        /// which keeps the last path examined.
        /// </summary>
        private static bool FindDevice(ushort VendorId,ushort ProductId)
        {
            bool deviceFound = false;
            Guid hidGuid;

            HidD_GetHidGuid(out hidGuid);

            IntPtr hDevInfo = SetupDiGetClassDevsA(ref hidGuid, IntPtr.Zero,
                   IntPtr.Zero, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE);
            // A failed SetupDiGetClassDevs returns the invalid handle value, so there is no list
            // to walk or destroy.
            if (hDevInfo.ToInt64() == INVALID_HANDLE_VALUE)
            {
                return false;
            }

            UInt32 MemberIndex = 0;

            SP_DEVICE_INTERFACE_DATA DeviceInterfaceData = new SP_DEVICE_INTERFACE_DATA();
            DeviceInterfaceData.cbSize = (uint)Marshal.SizeOf(DeviceInterfaceData);

            SP_DEVICE_INTERFACE_DETAIL_DATA DetailedInterfaceData = new SP_DEVICE_INTERFACE_DETAIL_DATA();
            // cbSize must describe SetupAPI's native fixed header rather than this managed struct:
            // 6 in a 32-bit process and 8 in a 64-bit one.
            DetailedInterfaceData.cbSize = (uint)(IntPtr.Size == 4 ? 6 : 8);
            
            // The loop ends either on a match or when SetupDiEnumDeviceInterfaces fails, which it
            // does once MemberIndex passes the last interface.
            while (deviceFound == false)
            {
                Boolean Success = SetupDiEnumDeviceInterfaces(hDevInfo, IntPtr.Zero, ref hidGuid,
                   MemberIndex, ref DeviceInterfaceData);

                // Running out of interfaces returns false, after the device info list is
                // destroyed.
                if (Success==false)
                {
                    UInt32 ErrorCode = GetLastError();
                    SetupDiDestroyDeviceInfoList(hDevInfo);
                    return false;
                }

                // The index advances before the detail call. An interface whose detail cannot be
                // read is therefore skipped instead of retried forever.
                MemberIndex = MemberIndex + 1;

                UInt32 bufferSize = 0;

                Success = SetupDiGetDeviceInterfaceDetailW(hDevInfo, ref DeviceInterfaceData,
                     ref DetailedInterfaceData, 0x1004, ref bufferSize, IntPtr.Zero);

                if (Success==true)
                {
                    devicePath = DetailedInterfaceData.DevicePath;

                    const UInt32 GENERIC_READ_WRITE = GENERIC_READ | GENERIC_WRITE;
                    const UInt32 FILE_SHARE_READ_WRITE = FILE_SHARE_READ | FILE_SHARE_WRITE;
                    // Read and write sharing keeps this open from excluding other handles to the
                    // same interface. A flags value of 0 gives a synchronous handle.
                    IntPtr hidHandle = CreateFile(devicePath, GENERIC_READ_WRITE, FILE_SHARE_READ_WRITE,
                        IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero); 
                    
                    // Interfaces that cannot be opened are skipped, and the loop moves on to the
                    // next index.
                    if(hidHandle.ToInt32()!=INVALID_HANDLE_VALUE)
                    {
                        HIDD_ATTRIBUTES Attributes = new HIDD_ATTRIBUTES();
                        // Size counts the fields without padding, 4 + 2 + 2 + 2 = 10, and must be
                        // set before HidD_GetAttributes fills in the rest.
                        Attributes.Size = 10;

                        Boolean success = HidD_GetAttributes(hidHandle,ref Attributes);

                        if (success)
                        {
                            if (Attributes.VendorID == VendorId && Attributes.ProductID == ProductId)
                            {
                                deviceFound = true;
                            }

                            CloseHandle(hidHandle);       
                        }
                        else
                        {
                            CloseHandle(hidHandle);
                        }
                    }
                    else
                    {
                        UInt32 ErrorCode = GetLastError();
                    }
                }
            }
            SetupDiDestroyDeviceInfoList(hDevInfo);
            return deviceFound;
        }

        /// <summary>
        /// Uses the same enumeration as FindDevice, but opens each interface through OpenDevice
        /// into the shared handle. A match needs the stored vendorId, the given PID, usage page
        /// 0x08 with usage 0x52, and a nonzero report length for the requested interface kind. On a
        /// match the loop exits with handle still open for sending reports.
        /// </summary>
        public static bool FindAfxCapableDeviceInterface(ushort PID, ushort DeviceInterface)
        {
            bool deviceAFX = false;
            Guid hidGuid;

            HidD_GetHidGuid(out hidGuid);

            IntPtr hDevInfo = SetupDiGetClassDevsA(ref hidGuid, IntPtr.Zero,
                   IntPtr.Zero, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE);
            if (hDevInfo.ToInt64() == INVALID_HANDLE_VALUE)
            {
                return false;
            }

            UInt32 MemberIndex = 0;

            SP_DEVICE_INTERFACE_DATA DeviceInterfaceData = new SP_DEVICE_INTERFACE_DATA();
            DeviceInterfaceData.cbSize = (uint)Marshal.SizeOf(DeviceInterfaceData);

            SP_DEVICE_INTERFACE_DETAIL_DATA DetailedInterfaceData = new SP_DEVICE_INTERFACE_DETAIL_DATA();
            DetailedInterfaceData.cbSize = (uint)(IntPtr.Size == 4 ? 6 : 8);

            while (deviceAFX == false)
            {
                Boolean Success = SetupDiEnumDeviceInterfaces(hDevInfo, IntPtr.Zero, ref hidGuid,
                   MemberIndex, ref DeviceInterfaceData);

                if (Success == false)
                {
                    SetupDiDestroyDeviceInfoList(hDevInfo);
                    return false;
                }

                MemberIndex = MemberIndex + 1;

                UInt32 bufferSize = 0;

                Success = SetupDiGetDeviceInterfaceDetailW(hDevInfo, ref DeviceInterfaceData,
                     ref DetailedInterfaceData, 0x1004, ref bufferSize, IntPtr.Zero);

                if (Success)
                {
                    devicePath = DetailedInterfaceData.DevicePath;

                    // Each pass overwrites handle and isOpen with the interface just opened.
                    // Interfaces that fail to open are skipped.
                    OpenDevice();
                    if (isOpen == true)
                    {
                        HIDD_ATTRIBUTES Attributes = new HIDD_ATTRIBUTES();
                        Attributes.Size = 10;

                        Boolean success = HidD_GetAttributes(handle, ref Attributes);

                        if (success)
                        {
                            if (Attributes.VendorID == vendorId && Attributes.ProductID == PID)
                            {
                                // GetDeviceCapabilities writes the shared Capabilities field and
                                // also returns it, so both hold the caps of this interface.
                                Capabilities = GetDeviceCapabilities(handle);

                                if ((Capabilities.UsagePage == 0x08) && (Capabilities.Usage == 0x52))
                                {
                                    // For example, a request for interface 2 on an interface whose
                                    // OutputReportByteLength is 0 does not match, and the search
                                    // continues to the next index.
                                    if ((DeviceInterface == Hid.PeripheralLedInterface) && (Capabilities.OutputReportByteLength != 0))
                                    {
                                        deviceAFX = true;
                                    }
                                    else if ((DeviceInterface == Hid.PeripheralStorageInterface) && (Capabilities.FeatureReportByteLength != 0))
                                    {
                                        deviceAFX = true;
                                    }
                                }
                            }
                            else
                            {
                                // When the IDs differ, the path is cleared and the handle closed
                                // before moving on.
                                devicePath = "";
                                CloseHandle(handle);
                            }
                        }
                        else
                        {
                            CloseHandle(handle);
                        }
                    }
                }
            }
            SetupDiDestroyDeviceInfoList(hDevInfo);
            return deviceAFX;
        }

        /// <summary>
        /// Opens devicePath synchronously for read and write, then reports the outcome through
        /// handle and isOpen. Both zero and the invalid value count as failure and leave handle at
        /// IntPtr.Zero.
        /// </summary>
        private static void OpenDevice()
        {
            const UInt32 GENERIC_READ_WRITE = GENERIC_READ | GENERIC_WRITE;
            const UInt32 FILE_SHARE_READ_WRITE = FILE_SHARE_READ | FILE_SHARE_WRITE;

            handle = CreateFile
            (
                devicePath,
                GENERIC_READ_WRITE,
                FILE_SHARE_READ_WRITE,
                IntPtr.Zero,
                OPEN_EXISTING,
                0,
                IntPtr.Zero
            );

            if ((handle == IntPtr.Zero) || ((Int32)handle == INVALID_HANDLE_VALUE))
            {
                handle = IntPtr.Zero;
                isOpen = false;
            }
            else
            {
                isOpen = true;
            }
        }

        /// <summary>
        /// Closes only the given handle. The static handle and isOpen fields keep their values.
        /// </summary>
        public static bool CloseDevice(IntPtr hDevice)
        {
            return CloseHandle(hDevice);
        }
      
        /// <summary>
        /// Reads the preparsed descriptor and lets HidP_GetCaps fill the shared Capabilities field,
        /// then returns that field. If the preparsed read fails, the previously stored capabilities
        /// are returned unchanged.
        /// </summary>
        private static HIDP_CAPS GetDeviceCapabilities(IntPtr hidHandle)
        {
            IntPtr PreparsedData = new IntPtr();
            Boolean result = HidD_GetPreparsedData(hidHandle, ref PreparsedData);

            Int32 HidRes = 0;
            if (result)
            {
                HidRes = HidP_GetCaps(PreparsedData, ref Capabilities);
            }

            // HidP_GetCaps signals success with a nonzero status. A zero HidRes means either the
            // preparsed read or the caps call failed.
            if (HidRes != 0)
            {
                HidD_FreePreparsedData(ref PreparsedData);
            }

            return Capabilities;
        }

        /// <summary>
        /// Writes nReportLength bytes of abReport to hDevice in one blocking WriteFile call and
        /// returns its result. On failure the error text is fetched into a local only, so callers
        /// see just false.
        /// </summary>
        public static bool SendReport(IntPtr hDevice, byte[] abReport, uint nReportLength)
        {
            Boolean success;
            UInt32 nBytesWritten;

            success = WriteFile(hDevice, abReport, nReportLength, out nBytesWritten, IntPtr.Zero);

            if(!success)
            {
                string errMessage = GetErrorMessage();
            }

            return success;
        }

        public static bool SendFeatureReport(IntPtr Handle, byte[] Report, int ReportLength)
        {
            Boolean success;
            // Pinning stops the garbage collector from moving the array while HidD_SetFeature
            // reads it through the raw pointer. The pin is released right after the call.
            GCHandle pinnedReport = GCHandle.Alloc(Report, GCHandleType.Pinned);
            IntPtr pointerToPinnedReport = pinnedReport.AddrOfPinnedObject();
            
            success = HidD_SetFeature(Handle, pointerToPinnedReport, ReportLength);
            pinnedReport.Free();
            if (!success)
            {
                string errMessage = GetErrorMessage();
            }

            return success;
        }

        /// <summary>
        /// Turns the calling thread's last Win32 error code into system message text. With
        /// FORMAT_MESSAGE_ALLOCATE_BUFFER the system allocates the text and stores its pointer in
        /// buffer, which is then read as an ANSI string.
        /// </summary>
        private static string GetErrorMessage()
        {
            UInt32 errCode = GetLastError();
            IntPtr buffer = IntPtr.Zero;

            var count = FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_ALLOCATE_BUFFER | FORMAT_MESSAGE_IGNORE_INSERTS, IntPtr.Zero, errCode, 0, ref buffer, 0, IntPtr.Zero);
            return Marshal.PtrToStringAnsi(buffer);
        }
    }
}
