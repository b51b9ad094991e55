using System;
using System.Linq;
using System.IO;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.MasterIOBoard.Communication.PID0x513
{
    #region Commands
    // ==========================================================
    //							      COMMANDS
    // ==========================================================
    internal class BootloaderCommunication
    {
        /// <summary>
        /// The image covers the whole 62 KiB flash: 124 pages of 512 bytes. The application starts
        /// at page 9, byte 4608.
        /// </summary>
        private const uint MEMORY_SIZE = 63488;
        private const uint PAGE_SIZE = 512;
        private const byte APP_START_PAGE = 0x9;					    //Points to the application start page.
        private const uint APP_START_ADDR = APP_START_PAGE * PAGE_SIZE;
        private const uint APP_STOP_PAGE = 124;
        private const byte FLASH_KEY0 = 0xA5;						    //Writing of the key 1st
        private const byte FLASH_KEY1 = 0xF1;						    //Writing of the key 2nd
        private const byte REPORT_ID_BL = 0x02;                         // Report ID for sending Bootloader commands
        private const byte REPORT_ID_BLR = 0x82;			            //Bootload Response Report ID

        //Boot loader commands
        private const byte BL_ErasePage = 0xF1;			                // Command for erasing a single flash page
        private const byte BL_WriteBytes = 0xF2;			            // Command for writing bytes to flash
        private const byte BL_WriteValidation = 0xF4;		            // Command for signaling end of transmission and exit
        private const byte BL_ExitBootload = 0xF5;			            // Command for exiting without any other actions
        private const byte BL_SetFlashKeyCodes = 0xF7;	                // Command for enabling/disabling write to code flash
        private const byte BLR_WriteBytes = 0x72;			            // Command of the response for the writing the flash

        // Length of commands in bytes
        private const byte BL_ErasePage_Size = 0x03;
        private const byte BL_WriteBytes_Size = 0x03;
        private const byte BL_WriteValidation_Size = 0x03;
        private const byte BL_ExitBootload_Size = 0x01;
        private const byte BL_SetFlashKeyCodes_Size = 0x03;

        //Command response status
        private const byte COMMAND_SUCCESS = 0x00;
        private const byte COMMAND_FAIL = 0x01;
        private const byte COMMAND_CRC_FAILED = 0xC1;
        private const byte COMMAND_FLASH_ENABLED = 0x80;
        private const byte COMMAND_FLASH_PROTECTED = 0x81;

        //F320 locations
        private const ushort F340_VALIDATION_ADDRESS = 0xF9FC;
        #endregion

        /// <summary>
        /// Local copy of flash built from the HEX file; bytes not set by the file stay 0xFF, the
        /// erased value.
        /// </summary>
        private readonly byte[] MemoryImage = new byte[MEMORY_SIZE];

        /// <summary>
        /// One flag per 512-byte page, 1 when the HEX file put data in it.
        /// </summary>
        private readonly byte[] PageFlags = new byte[APP_STOP_PAGE];

        private byte BL_CommandStatus;
        private ushort BL_CRCreceived;

        private bool FlashWriteProtected;

        public void CallBootloader()
        {
            // preparatio step: Calling APPLICATION driver 
            Hid hid = new Hid();
            bool devFound = hid.FindDevice(Hid.VendorId, Hid.ELCAppPID);
            if (devFound)
            {
                hid.OpenDevice();
                
                byte[] sendReport = new byte[9];
                sendReport[0] = REPORT_ID_BL;  // report ID
                // The same report is reused: first go-to-bootloader, then disable watchdog, both
                // with report id 0x02.
                sendReport[1] = (byte)RoutineCommand.GO_TO_BOOTLOADER; // 0x07: 
                Hid.SetReport(sendReport, 9);
                // Sending Disable watchdog command. Without this, the microocntroller will NOT erase
                sendReport[1] = (byte)RoutineCommand.DISABLE_WATCHDOG;
                Hid.SetReport(sendReport, 9);
                
                IntPtr hHandle = Hid.GetDeviceHandle();
                hid.CloseElcDevice(hHandle);
            }
        }

        private bool SendBootloadCommand(IntPtr hHandle, byte Command, byte PacketLength, byte[] Parameters)
        {
            // Bootloader reports are always 61 bytes; a command's parameters fill bytes 3 onward.
            uint ReportLength = 0x3D;					//Length of report, always 61
            byte[] ReportPacket = new byte[ReportLength];

            ReportPacket[0] = REPORT_ID_BL;  // REPORT ID
            ReportPacket[1] = PacketLength;  // length of the command
            ReportPacket[2] = Command;
            // PacketLength counts the command byte, so PacketLength - 1 parameter bytes are
            // copied.
            for (byte i = 0; i < PacketLength - 1; i++)
            {
                ReportPacket[i + 3] = Parameters[i];
            }

            bool isSent = Hid.SendReport(hHandle, ReportPacket, ReportLength);
            if (!isSent)
            {
                BL_CommandStatus = COMMAND_FAIL;
                return isSent;
            }

            if (Command != BL_ExitBootload)								//Response expected from all commands but exit
            {
                uint ByteOut = 0;
                isSent = Hid.ReceiveReport(hHandle, ReportPacket, ReportLength, ByteOut); //Wait for a response

                if (!isSent)
                {
                    BL_CommandStatus = COMMAND_FAIL;
                    return isSent;
                }
                //Report ID verification
                if (ReportPacket[0] == REPORT_ID_BLR && ReportPacket[2] == Command - 0x80)	
                {
                    BL_CommandStatus = ReportPacket[3];
                    if (ReportPacket[2] == BLR_WriteBytes)
                    {
                        // The CRC in a write response is little-endian in bytes 4-5.
                        BL_CRCreceived = (ushort)((ReportPacket[5] * 0x0100) + ReportPacket[4]);
                    }
                }
            }
            return isSent;
        }

        public void InitializeBuffers()
        {
            //Initialize the memory image
            for (long i = 0; i < MEMORY_SIZE; i++)					//Make all memory image elements at 0xFF
            {
                MemoryImage[i] = 0xFF;                              // Erased flash value     
            }

            //Initialize the page flags
            for (long i = 0; i < APP_STOP_PAGE; i++)				//Default - No page needs to be erased
            {
                PageFlags[i] = 0x00;									
            }
        }

        /// <summary>
        /// Reads Intel HEX character by character, each field as pairs of ASCII hex digits. The
        /// 16-bit address is built from four characters, two per byte. Returns false on an empty
        /// file, a record not starting with ':', bad record type, bad checksum, an address outside
        /// 4608..63487, or reaching end of stream before an end-of-file record.
        /// </summary>
        public bool ParseHexFile(string filename)
        {
            bool isParseOk = true;

            FileStream streamHexFile = File.OpenRead(filename);
            long streamLength = streamHexFile.Length;
            if (streamLength == 0)			// The file is empty !!!
            {
                streamHexFile.Close();
                return false;
            }
            
            int i = 0;		// index of the character into streamHexFile
          
            while (i < streamLength)
            {
                byte nextbyte = (byte)streamHexFile.ReadByte();					// Begin of a IHEX record
                ++i;
                if (nextbyte != 0x3A)
                {
                    isParseOk = false;
                    break;		// Not the start of a record
                }
                byte crc = 0;

                // --------- BYTECOUNT
                byte datum = (byte)streamHexFile.ReadByte();			//Get the byte count
                ushort byte_count = Convert.ToUInt16((datum << 8)); 
                ++i;
                datum = (byte)streamHexFile.ReadByte();
                byte_count |= datum;
                ++i;
                
                // --------- ADDRESS
                datum = (byte)streamHexFile.ReadByte();					//Upper address
                ++i;
                uint address = (uint)datum << 24;
                datum = (byte)streamHexFile.ReadByte();					
                ++i;
                address |= (uint)datum << 16;
                datum = (byte)streamHexFile.ReadByte();					
                ++i;
                address |= (uint)datum << 8;
                datum = (byte)streamHexFile.ReadByte();					//Lower address
                ++i;
                address |= datum;

                // --------- TYPE (this is a mandatory block according to SPEC HEX)
                datum = (byte)streamHexFile.ReadByte();
                ++i;
                ushort record_type = Convert.ToUInt16((datum << 8));
                datum = (byte)streamHexFile.ReadByte();
                ++i;
                record_type |= datum;

                // Each truncation check stops parsing; the final check then turns reaching the end
                // of the stream into a failure.
                if (i >= streamLength)
                {
                    break;
                }

                // CRC is the sum of all nibbles.
                byte dataLength = ConvertHexToByte(byte_count);
                crc += dataLength;
                // The 16-bit record address is decoded high byte first.
                ushort recordAddress = Convert.ToUInt16((ConvertHexToByte((ushort)((address & 4294901760)>>16)) & (0x00FF))<<8);
                crc += Convert.ToByte(recordAddress >> 8);
                ushort lowerAddress = (ushort)(address & 65535);
                recordAddress |= Convert.ToUInt16(ConvertHexToByte(lowerAddress));
                crc += (byte)recordAddress;
                nextbyte = ConvertHexToByte(record_type);
                crc += nextbyte;
                
                if (nextbyte == 0)			// Not an 'End of file' record
                {
                    for (byte j = 0; j < dataLength; j++)
                    {
                        datum = (byte)streamHexFile.ReadByte();			// Each byte is stored in 4 bits (nibbles) withing the HEX file! 
                        ++i;
                        record_type = Convert.ToUInt16((datum<<8));
                        datum = (byte)streamHexFile.ReadByte();
                        ++i;
                        record_type |= datum;
                        
                        if (i >= streamLength)
                        {
                            break;
                        }
                        
                        nextbyte = ConvertHexToByte(record_type);

                        if ((recordAddress + j) < APP_START_ADDR)				// record address is before/outside the ELC program area - abort
                        {
                            isParseOk = false;
                            break;
                        }
                        if ((recordAddress + j) >= MEMORY_SIZE)				// record address is beyond the end of the maximum 'file'  off 62.5K size - abort
                        {
                            isParseOk = false;
                            break;
                        }
                        MemoryImage[recordAddress + j] = nextbyte;
                        PageFlags[(recordAddress + j) / PAGE_SIZE] = 0x01;			//The page is used
                        crc += nextbyte;
                    }

                    if (!isParseOk)
                    {	
                        break;		// abort!
                    }

                    if (i >= streamLength)
                    {
                        break;
                    }

                    datum = (byte)streamHexFile.ReadByte();			//Read CRC from HEX file
                    ++i;
                    ushort streamCRC = Convert.ToUInt16((datum << 8));
                    datum = (byte)streamHexFile.ReadByte();
                    ++i;
                    streamCRC |= datum;

                    if (i >= streamLength)
                    {
                        break;
                    }

                    byte allNibblesCrc = ConvertHexToByte(streamCRC);

                    crc += allNibblesCrc;

                    if (crc != 0)			//Confirm CRC is zero
                    {
                        isParseOk = false;
                        break;
                    }

                    // Consumes the line terminator characters (two of them) before the next
                    // record's colon.
                    datum = (byte)streamHexFile.ReadByte();			// Begin of a IHEX record
                    ++i;
                    record_type = Convert.ToUInt16((datum << 8));
                    datum = (byte)streamHexFile.ReadByte();
                    ++i;
                    record_type |= datum;

                    if (i < streamLength)
                    {
                        continue;
                    }

                    break;

                }
                else if (nextbyte == 1)		// Yes, it is end of file record.
                {
                    break;
                }
                else                          // The record type has an invalid value.
                {
                    isParseOk = false;
                    break;
                }
            }

            if (i >= streamLength)
                isParseOk = false;

            streamHexFile.Close();
            return isParseOk;
        }

        /// <summary>
        /// Converts two ASCII hex digits packed as (high char &lt;&lt; 8 | low char) into a byte;
        /// "3A" -&gt; 0x3A. Only upper-case digits are recognised; any other character counts as 0.
        /// </summary>
        private static byte ConvertHexToByte(ushort hex)
        {
            byte value = 0x00;
            int firstDigit = ((hex & (0xFF00))>>8); 
            switch (firstDigit)
            {
                case (byte)'0': value |= 0; break;
                case (byte)'1': value |= 1; break;
                case (byte)'2': value |= 2; break;
                case (byte)'3': value |= 3; break;
                case (byte)'4': value |= 4; break;
                case (byte)'5': value |= 5; break;
                case (byte)'6': value |= 6; break;
                case (byte)'7': value |= 7; break;
                case (byte)'8': value |= 8; break;
                case (byte)'9': value |= 9; break;
                case (byte)'A': value |= 10; break;
                case (byte)'B': value |= 11; break;
                case (byte)'C': value |= 12; break;
                case (byte)'D': value |= 13; break;
                case (byte)'E': value |= 14; break;
                case (byte)'F': value |= 15; break;
            }

            value <<= 4;

            int secondDigit = ((hex & (0x00FF)));
            switch (secondDigit)
            {
                case (byte)'0': value |= 0; break;
                case (byte)'1': value |= 1; break;
                case (byte)'2': value |= 2; break;
                case (byte)'3': value |= 3; break;
                case (byte)'4': value |= 4; break;
                case (byte)'5': value |= 5; break;
                case (byte)'6': value |= 6; break;
                case (byte)'7': value |= 7; break;
                case (byte)'8': value |= 8; break;
                case (byte)'9': value |= 9; break;
                case (byte)'A': value |= 10; break;
                case (byte)'B': value |= 11; break;
                case (byte)'C': value |= 12; break;
                case (byte)'D': value |= 13; break;
                case (byte)'E': value |= 14; break;
                case (byte)'F': value |= 15; break;
            }

            return value;
        }

        /// <summary>
        /// Bitwise reflected CRC-16 with polynomial 0x8408, one byte per call, starting from 0 in
        /// Send_BL_WriteBytes.
        /// </summary>
        private static ushort UpdateCRC(ushort crc, byte nextbyte)
        {
            crc ^= nextbyte;	    // XOR in the data into the LSB of crc

            for (int n = 0; n < 8; n++)
            {
                if ((crc & 1) == 1)
                {       // check LSB of crc
                    crc = (ushort)(crc >> 1);  // crc is shifted right by 1 place
                    crc ^= 0x8408;	     // the CRC is must be XOR-ed
                }
                else
                {
                    crc = (ushort)(crc >> 1);
                }
            }

            return crc;
        }

        /// <summary>
        /// Every erase is bracketed by unlocking flash with the key codes and locking it again.
        /// </summary>
        private void Send_BL_ErasePage(ushort EraseAddress)
        {
            if (FlashWriteProtected)
            {
                WriteEnableFlashMemory();
            }

            if (FlashWriteProtected)
            {
                BL_CommandStatus = COMMAND_FLASH_PROTECTED;
            }

            byte[] Parameters = new byte[BL_ErasePage_Size];
            Parameters[0] = (byte)(EraseAddress);					//Value of erase address Low byte
            Parameters[1] = (byte)(EraseAddress >> 8);				//Value of erase address High byte
            IntPtr hHandle = Hid.GetDeviceHandle();
            SendBootloadCommand(hHandle, BL_ErasePage, BL_ErasePage_Size, Parameters);
            byte commandStatus = BL_CommandStatus;

            // The erase's status is kept over the lock command's reply.
            WriteProtectFlashMemory();
            BL_CommandStatus = commandStatus;

            if (!FlashWriteProtected)
            {
                BL_CommandStatus = COMMAND_FLASH_PROTECTED;
            }
            return;
        }

        private byte Send_BL_WriteValidation()
        {
            if (FlashWriteProtected)
            {
                WriteEnableFlashMemory();
            }

            if (FlashWriteProtected)
            {
                return COMMAND_FLASH_PROTECTED;
            }
            
            byte[] Parameters = new byte[BL_WriteValidation_Size];
            Parameters[0] = 0xC2;
            Parameters[1] = 0x3D;
            IntPtr hHandle = Hid.GetDeviceHandle();
			SendBootloadCommand(hHandle, BL_WriteValidation, BL_WriteValidation_Size, Parameters);
            byte commandStatus = BL_CommandStatus;

            WriteProtectFlashMemory();
            BL_CommandStatus = commandStatus;

            if (!FlashWriteProtected)
            {
                BL_CommandStatus = COMMAND_FLASH_ENABLED;
            }

            return BL_CommandStatus;
        }

        private byte Send_BL_WriteBytes(ushort WriteAddress, byte BytesToWrite)
        {
            if (FlashWriteProtected)
            {
                WriteEnableFlashMemory();
            }

            if (FlashWriteProtected)
                return COMMAND_FLASH_PROTECTED;
            
            byte[] Parameters = new byte[BL_WriteBytes_Size + BytesToWrite];
            Parameters[0] = (byte)(WriteAddress);					// Value of write address Low byte
            Parameters[1] = (byte)(WriteAddress >> 8);				// Value of write address High byte
            for (byte i = 0; i < BytesToWrite; i++)
            {
                // Parameters start at index 2 because SendBootloadCommand places them after the
                // command byte.
                Parameters[i + 2] = MemoryImage[i + WriteAddress];	//Copy selected bytes to write into the Parameters array
            }
            IntPtr hHandle = Hid.GetDeviceHandle();
            SendBootloadCommand(hHandle, BL_WriteBytes, (byte)(BL_WriteBytes_Size + BytesToWrite), Parameters);
            byte BL_status = BL_CommandStatus;

            WriteProtectFlashMemory();

            if (!FlashWriteProtected)
            {
                return COMMAND_FLASH_ENABLED;
            }

            // The CRC is compared only for a successful write; it is computed over the same bytes
            // from MemoryImage that were sent.
            if (BL_status == COMMAND_SUCCESS)					//Only update status if the preceeding write succeeded
            {
                ushort CRCcalculated = 0;
                for (int i = 0; i < BytesToWrite; i++)
                {
                    CRCcalculated = UpdateCRC(CRCcalculated, MemoryImage[i + WriteAddress]);
                }
                if (CRCcalculated != BL_CRCreceived)
                    BL_status = COMMAND_CRC_FAILED;
            }
            return BL_status;
        }

        // Send the start of the app command.  
        public void ExitBootloader()
        {
            Hid hid = new Hid();
            byte[] Parameters = new byte[BL_ExitBootload_Size];
            IntPtr hHandle = Hid.GetDeviceHandle();
            SendBootloadCommand(hHandle, BL_ExitBootload, BL_ExitBootload_Size, Parameters);

            IntPtr hDevice = Hid.GetDeviceHandle();
            if (hDevice.ToInt32() != Hid.INVALID_HANDLE_VALUE)
            {
                hid.CloseElcDevice(hDevice);
            }
        }

        /// <summary>
        /// Page count: scanning down from the last page stops after the last page the HEX file
        /// used, and two extra pages are erased after it when the total is under 122. The validation
        /// page is erased before anything is written and written last, so an interrupted flash
        /// leaves no valid marker.
        /// </summary>
        public bool Upgrade()
        {
            byte CallsRequired = (byte)APP_STOP_PAGE;
            for (; CallsRequired > APP_START_PAGE && PageFlags[CallsRequired - 1] == 0x00; CallsRequired--) ;
            if ((CallsRequired - 1) > APP_STOP_PAGE)
                return false;
            if (CallsRequired < 122)
                CallsRequired += 2;
            Send_BL_ErasePage(F340_VALIDATION_ADDRESS);
            if (BL_CommandStatus != COMMAND_SUCCESS)
                return false;

            for (byte i = APP_START_PAGE; i < CallsRequired; i++)
            {
                BL_CommandStatus = COMMAND_FAIL;
                ushort AddressToWrite = (ushort)(i * PAGE_SIZE);
                Send_BL_ErasePage(AddressToWrite);
                if (BL_CommandStatus != COMMAND_SUCCESS)
                {
                    return false;
                }
                if (PageFlags[i] != 0)			// only write for pages that are flagged
                {
                    // A page is written in ten 50-byte chunks (0..499), then the last 12 bytes at
                    // offset 500.
                    for (uint j = 0; j < PAGE_SIZE - 12; j += 50)
                    {
                        byte statusCode = Send_BL_WriteBytes((ushort)(AddressToWrite + j), 50);
                        if (statusCode != COMMAND_SUCCESS)
                        {
                            return false;
                        }
                    }
                    byte lastChunkStatus = Send_BL_WriteBytes((ushort)(AddressToWrite + 500), 12); //Note that a page is 512 and RAM is write protected w/last 12 bytes of flash
                    if (lastChunkStatus != COMMAND_SUCCESS)
                    {
                        return false;
                    }
                }
            }

            if (Send_BL_WriteValidation() != COMMAND_SUCCESS)
                return false;

            return true;
        }

        private void WriteProtectFlashMemory()
        {
            // Zero key codes relock flash; FlashWriteProtected only follows when the command was
            // sent.
            byte[] Parameters = new byte[BL_SetFlashKeyCodes_Size - 1];
            Parameters[0] = 0x00;										//FLASH_KEY0
            Parameters[1] = 0x00;										//FLASH_KEY1
            IntPtr hHandle = Hid.GetDeviceHandle();
            bool isWriteProtected = SendBootloadCommand(hHandle, BL_SetFlashKeyCodes, BL_SetFlashKeyCodes_Size, Parameters);
            if (isWriteProtected)
                FlashWriteProtected = true;
        }

        private void WriteEnableFlashMemory()
        {
            byte[] Parameters = new byte[BL_SetFlashKeyCodes_Size - 1]; 
            Parameters[0] = FLASH_KEY0;						//FLASH_KEY0
            Parameters[1] = FLASH_KEY1;						//FLASH_KEY1
            IntPtr hHandle = Hid.GetDeviceHandle();
            bool isWriteEnable = SendBootloadCommand(hHandle, BL_SetFlashKeyCodes, BL_SetFlashKeyCodes_Size, Parameters);
            if(isWriteEnable)
                FlashWriteProtected = false;
        }
    }
}
