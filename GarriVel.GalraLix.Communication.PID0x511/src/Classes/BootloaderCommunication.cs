using System;
using System.IO;
using System.Linq;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.GalraLix.Communication.PID0x511.Classes
{
    /// <summary>
    /// Drives the board's bootloader over USB HID: parses an Intel HEX image into an in-memory
    /// flash map, then erases, writes and CRC-checks each used page. Status and CRC from the last
    /// reply are kept in fields, so calls must not overlap.
    /// </summary>
    class BootloaderCommunication
    {
        #region Constants

        private const uint MEMORY_SIZE = 32768;           // Define the flash memory size
        private const uint PAGE_SIZE = 512;               // Define the flash memory page size
        /// <summary>
        /// Page 9 times 512 bytes gives 4608, matching APP_START_ADDR; the two must change
        /// together.
        /// </summary>
        private const byte APP_START_PAGE = 9;            // Define the start memory page for the Main App
        private const uint APP_START_ADDR = 4608;         // Define the start address for the Main App
        /// <summary>
        /// Pages 9 to 41 inclusive are programmed, which is 33 pages or 16896 bytes ending at
        /// address 21503.
        /// </summary>
        private const uint APP_STOP_PAGE = 41;            // Define the stop memory page for the Main App (max 43 for data eeprom buffer)
        private const byte FLASH_KEY0 = 0xa5;             // Define key bytes that need to the sent 'UnlockFlash' software command and routine
        private const byte FLASH_KEY1 = 0xf1;

        private const byte REPORT_ID_CC = 0x1;            // Report ID
        /// <summary>
        /// Replies carry the request ID with bit 7 set, so 0x01 answers as 0x81.
        /// </summary>
        private const byte REPORT_ID_CCR = REPORT_ID_CC | 0x80;         // Report ID Response
        private const byte REPORT_CC_SIZE = 60;           // 59 is max for length of payload (including command byte)
        private const byte REPORT_CCR_SIZE = 60;          // 59 is max for length of payload (including command byte)
        private const byte REPORT_ID_RDSDATA = 254;       // Report ID
        private const byte REPORT_RDSDATA_SIZE = 8;       // Number of bytes in packet

        private const byte REPORT_ID_BL = 0x2;            // Report ID
        /// <summary>
        /// 0x02 with bit 7 set gives 0x82, the ID checked when a bootloader reply is parsed.
        /// </summary>
        private const byte REPORT_ID_BLR = REPORT_ID_BL | 0x80;         // Report ID Response
        private const byte REPORT_BL_SIZE = 60;           // 59 is max for length of payload (including command byte)
        private const byte REPORT_BLR_SIZE = 60;          // 59 is max for length of payload (including command byte)

        // Bootloader Commands
        private const byte BL_ErasePage = 0xF1;

        private const byte BL_WriteBytes = 0xF2;

        private const byte BL_CRCPage = 0xF3;

        private const byte BL_WriteValidation = 0xF4;

        private const byte BL_ExitBootload = 0xF5;

        private const byte BL_MCUFirmwareRevision = 0xF6;

        private const byte BL_SetFlashKeyCodes = 0xF7;

        private const byte BL_ReadBytes = 0xF8;  //test command

        /// <summary>
        /// Each reply code is its command code minus 0x80, for example 0xF2 answers as 0x72;
        /// SendBootloadCommand matches replies by that rule.
        /// </summary>
        private const byte BLR_ErasePage = 0x71;

        private const byte BLR_WriteBytes = 0x72;

        private const byte BLR_CRCPage = 0x73;

        private const byte BLR_WriteValidation = 0x74;

        private const byte BLR_ExitBootload = 0x75;

        private const byte BLR_MCUFirmwareRevision = 0x76;

        private const byte BLR_SetFlashKeyCodes = 0x77;

        private const byte BLR_ReadBytes = 0x78;  //test command

        /// <summary>
        /// These sizes count the command byte plus the parameter bytes, so a size of 3 means one
        /// command byte and a two-byte address.
        /// </summary>
        private const byte BL_ErasePage_Size = 0x03;

        private const byte BL_WriteBytes_Size = 0x03;

        private const byte BL_CRCPage_Size = 0x03; //not used


        private const byte BL_WriteValidation_Size = 0x03;

        private const byte BL_ExitBootload_Size = 0x01;

        private const byte BL_MCUFirmwareRevision_Size = 0x01;

        private const byte BL_SetFlashKeyCodes_Size = 0x03;

        private const byte BL_ReadBytes_Size = 0x03;  //test command

        private const ushort VID_Bootloader = 0x187C;  //VID for the MasterIO boards

        private const ushort PID_Bootloader = 0x8512;  //PID for the v1.1 boards (added 8000)

        private const byte COMMAND_SUCCESS = 0;

        private const byte COMMAND_FAIL = 1;

        private const byte COMMAND_INVALID_ADDRESS = 0x80; //for test command

        private const byte COMMAND_FLASH_PROTECTED = 0x81;
        #endregion

        #region BootloaderCommunication attributes
        /// <summary>
        /// A byte-for-byte image of the 32 KB flash. Unwritten bytes stay 0xFF after
        /// InitializeBuffers so they match erased flash.
        /// </summary>
        private byte[] MemoryImage = new byte[MEMORY_SIZE];
        //this array holds all flags for each memory page 
        //0 = page is empty, 1 = page is full (has at least one memory byte is programmed)
        private byte[] PageFlags = new byte[MEMORY_SIZE / PAGE_SIZE];
        
        /// <summary>
        /// The Send_* methods spin on this flag until it turns true or the command fails.
        /// SendBootloadCommand sets it for a matching reply; a failed transfer or a reply whose
        /// report ID or command byte does not match sets BL_CommandStatus to COMMAND_FAIL instead.
        /// </summary>
        private bool BLR_Received = false;                  //set when a response to the sent command was received
        private byte BL_CommandStatus;                      //received command status
        private ushort BL_CRCreceived;                      //received CRC from the MCU

        private static IntPtr hELC = IntPtr.Zero;
        #endregion
        
        #region Public methods
        
        /// <summary>
        /// Asks the running application to restart into bootloader mode by sending two reports with
        /// command bytes 0x07 and then 0x13, in that order. The board is found under product ID
        /// 0x512 here, not PID_Bootloader.
        /// </summary>
        public void CallBootloader()
        {
            Hid HIDDevice = new Hid();
            bool DeviceFound = HIDDevice.FindDevice(VID_Bootloader, 0x512);
            if (DeviceFound == true)
            {
                HIDDevice.OpenElcDevice();

                byte[] SendData = new byte[9] { 0x02, 0x07, 0, 0, 0, 0, 0, 0, 0 };

                IntPtr ptrHIDDevice = Hid.GetDeviceHandle(); //ACTION_OPEN_DEVICE
                Hid.SetReport(ptrHIDDevice, SendData, 9);

                SendData[1] = 0x13; 
                Hid.SetReport(ptrHIDDevice, SendData, 9);

                HIDDevice.CloseElcDevice(ptrHIDDevice);
            }
        }

        #endregion

        #region BootloaderCommunication methods/functions

        /// <summary>
        /// Builds one 61-byte report: report ID, then the length, command and parameters.
        /// PacketLength counts the command byte, so PacketLength - 1 parameter bytes are copied and
        /// Parameters must hold at least that many. It returns false and sets COMMAND_FAIL when the
        /// HID transfer fails.
        /// </summary>
        private bool SendBootloadCommand(IntPtr hHandle, byte Command, byte PacketLength, byte[] Parameters)
        {
            bool bResult;
            uint BufferLength;

            // 60 bytes of report plus one byte for the report ID gives 61.
            BufferLength = REPORT_BL_SIZE + 1;    //report size plus one byte for the report ID
            byte[] packetBytes = new byte[BufferLength];


            packetBytes[0] = REPORT_ID_BL;
            packetBytes[1] = PacketLength;
            packetBytes[2] = Command;

            //copy all other parameters into the array
            for (byte count = 0; count < (PacketLength - 1); count++)
            {
                packetBytes[count + 3] = Parameters[count];
            }

            //set report
            bResult = Hid.SetReport(hHandle, packetBytes, BufferLength);
            if (!bResult)
            {
                BL_CommandStatus = COMMAND_FAIL;
                BLR_Received = false;
                return bResult;
            }

            //get report (if not exit bootload mode) - parameters are hard coded
            if (Command != BL_ExitBootload)
            {
                int pid = Hid.GetPID();
                bResult = Hid.GetReport(hHandle, pid, packetBytes, BufferLength);

                if (!bResult)
                {
                    BL_CommandStatus = COMMAND_FAIL;
                    BLR_Received = false;
                    return bResult;
                }

                //check for bootloader response report
                BL_CommandStatus = COMMAND_FAIL;
                switch (packetBytes[0])
                {
                    case REPORT_ID_BLR:
                        {
                            //check for proper response to command (bit 7 set in commmand byte from slave device)
                            if ((packetBytes[2]) == (Command - 0x80))
                            {
                                BLR_Received = true;
                                BL_CommandStatus = packetBytes[3];
                                if (packetBytes[2] == BLR_WriteBytes)
                                {
                                    // The device sends the CRC of the written block little-endian,
                                    // low byte at offset 4 and high byte at offset 5.
                                    BL_CRCreceived = (ushort)((packetBytes[5] * 256) + packetBytes[4]);
                                }
                            }
                            break;
                        }
                }
            }
            else
            {
                BLR_Received = true;
            }

            return bResult;
        }

        /// <summary>
        /// Must run before ParseHexFile, because parsing only sets bytes and flags and never clears
        /// them.
        /// </summary>
        public void InitializeBuffers()
        {
            // Set all of the bytes in the flash memory map to 0xFF (blank)
            for (int index = 0; index < MEMORY_SIZE; index++)
            {
                MemoryImage[index] = 0xff;
            }

            // Set all of the page flags to "empty"
            for (int index = 0; index < (MEMORY_SIZE / PAGE_SIZE); index++)
            {
                PageFlags[index] = 0;
            }
        }

        /// <summary>
        /// Reads an Intel HEX file two ASCII characters at a time and loads data records into
        /// MemoryImage, marking the pages they touch. Returns false on an empty file, a record not
        /// starting with ':', a bad checksum, an address outside 0x1200 to 0x7FFF, an unknown record
        /// type, or no end-of-file record before the file runs out.
        /// </summary>
        public bool ParseHexFile(string filename)
        {
            bool ReturnValue;

            FileStream fs = File.OpenRead(filename);

            long FileSize = fs.Length;
            if (FileSize == 0)
            {
                fs.Close();
                return (false);
            }
            ReturnValue = true;

            int bytesRead = 0;
            while (bytesRead < FileSize)
            {
                byte RecordStart = (byte)fs.ReadByte();
                bytesRead++;
                if (RecordStart != ':')
                {
                    ReturnValue = false;
                    break;
                }

                byte HexFileChecksum = 0;

                // Get the record length
                byte TempUChar = (byte)fs.ReadByte();
                // Each field is held as two ASCII characters packed into a ushort, first character
                // in the high byte, and ConvertHexToByte turns them into one byte. For example
                // ':10' gives 0x3130, which converts to 0x10.
                ushort RecordLength = Convert.ToUInt16(TempUChar << 8);
                bytesRead++;

                TempUChar = (byte)fs.ReadByte();
                RecordLength = (ushort)(RecordLength | TempUChar);
                bytesRead++;

                // Get the file offset
                TempUChar = (byte)fs.ReadByte();
                bytesRead++;
                // The four address characters are packed big-endian into one uint. Bits 31 to 16
                // hold the high address byte and bits 15 to 0 hold the low byte.
                uint FileOffset = (uint)TempUChar << 24;

                TempUChar = (byte)fs.ReadByte();
                bytesRead++;
                FileOffset = FileOffset | ((uint)TempUChar << 16);

                TempUChar = (byte)fs.ReadByte();
                bytesRead++;
                FileOffset = FileOffset | ((uint)TempUChar << 8);

                TempUChar = (byte)fs.ReadByte();
                bytesRead++;
                FileOffset = FileOffset | TempUChar;

                TempUChar = (byte)fs.ReadByte();
                bytesRead++;
                ushort RecordType = Convert.ToUInt16(TempUChar << 8);
                
                TempUChar = (byte)fs.ReadByte();
                bytesRead++;
                RecordType = (ushort)(RecordType | TempUChar);

                // Make sure there is enough file space left for the number of bytes that this record contains
                if (bytesRead >= FileSize)
                    break;

                // Get the record data length
                byte RecordDataLength = ConvertHexToByte(RecordLength);
                // The checksum is the sum of every decoded byte in the record, including the
                // checksum byte itself. It must come to 0 modulo 256.
                HexFileChecksum = (byte)(HexFileChecksum + RecordDataLength);

                // Get the record address
                ushort RecordAddress;
                RecordAddress = Convert.ToUInt16(ConvertHexToByte((UInt16)(FileOffset >> 16)) & 0x00ff);
                RecordAddress = (ushort)(RecordAddress << 8);
                HexFileChecksum = (byte)(HexFileChecksum + (RecordAddress >> 8));
                ushort RecordAddress_L;
                RecordAddress_L = Convert.ToUInt16(ConvertHexToByte((UInt16)FileOffset));
                RecordAddress = (ushort)(RecordAddress | RecordAddress_L);
                HexFileChecksum = (byte)(HexFileChecksum + RecordAddress);

                // Get the record type
                RecordLength = ConvertHexToByte(RecordType);
                HexFileChecksum = (byte)(HexFileChecksum + RecordLength);

                // Get the data
                if (RecordLength == 0)
                {
                    for (byte index = 0; index < RecordDataLength; index++)
                    {
                        TempUChar = (byte)fs.ReadByte();
                        bytesRead++;
                        RecordType = Convert.ToUInt16(TempUChar << 8);

                        TempUChar = (byte)fs.ReadByte();
                        bytesRead++;
                        RecordType = (ushort)(RecordType | TempUChar);

                        if (bytesRead >= FileSize)
                            break;

                        RecordLength = ConvertHexToByte(RecordType);

                        {
                            // Only addresses 0x1200 to 0x7FFF are accepted. 0x1200 is
                            // APP_START_ADDR, so the bootloader area below it can never be loaded.
                            if (((RecordAddress + index) < APP_START_ADDR) || ((RecordAddress + index) >= MEMORY_SIZE))
                            {
                                ReturnValue = false;   //Invalid address in HEX file
                                break;
                            }

                            MemoryImage[RecordAddress + index] = (byte)RecordLength;
                            PageFlags[(RecordAddress + index) >> 9] = 1;

                            HexFileChecksum = (byte)(HexFileChecksum + RecordLength);
                        }
                    }

                    if (!ReturnValue) break;

                    if (bytesRead >= FileSize) break;
                    // Get the checksum
                    TempUChar = (byte)fs.ReadByte();
                    bytesRead++;
                    RecordType = Convert.ToUInt16(TempUChar << 8);

                    TempUChar = (byte)fs.ReadByte();
                    bytesRead++;
                    RecordType = (ushort)(RecordType | TempUChar);

                    if (bytesRead >= FileSize)
                        break;


                    byte ChecksumByte = ConvertHexToByte(RecordType);
                    HexFileChecksum = (byte)(HexFileChecksum + ChecksumByte);
                    if (HexFileChecksum != 0)
                    {
                        ReturnValue = false;   //One or more checksum errors in HEX file
                        break;
                    }

                    // Move to the next character in the file for checking the file terminator
                    // Get the first value of a hex record
                    TempUChar = (byte)fs.ReadByte();
                    bytesRead++;
                    RecordType = Convert.ToUInt16(TempUChar << 8);

                    // Get the second value of a hex record
                    TempUChar = (byte)fs.ReadByte();
                    bytesRead++;
                    RecordType = (ushort)(RecordType | TempUChar);

                    if (bytesRead >= FileSize)
                        break;
                }
                else if (RecordLength == 1)
                {
                    break;
                }
                else
                {
                    ReturnValue = false;
                    break;                                      //This INHX32 file was not recognized because it did not have a valid file terminator
                }
            }
            // Reaching the end of the file without an end-of-file record counts as failure, even
            // if every data record parsed.
            if (bytesRead >= FileSize)
            {
                ReturnValue = false;              //Hex file is empty or missing its end-of-file record.
            }
            //Close the file
            fs.Close();
            return (ReturnValue);
        }

        /// <summary>
        /// Converts two ASCII hex characters, high one first, into a byte. Only uppercase '0' to
        /// '9' and 'A' to 'F' are recognised; any other character contributes 0 without an error.
        /// </summary>
        private static byte ConvertHexToByte(ushort hex)
        {
            byte currentByte = 0;

            
            //Step 1: Convert MS hex char into binary (upper nibble)
            byte ConvertedSingleHex = (byte)((hex >> 8) & 0xff);
            switch (ConvertedSingleHex)
            {
                case (byte)0x30: //0
                    {
                        currentByte |= 0x0;
                        break;
                    }
                case (byte)'1':
                    {
                        currentByte |= 0x1;
                        break;
                    }
                case (byte)'2':
                    {
                        currentByte |= 0x2;
                        break;
                    }
                case (byte)'3':
                    {
                        currentByte |= 0x3;
                        break;
                    }
                case (byte)'4':
                    {
                        currentByte |= 0x4;
                        break;
                    }
                case (byte)'5':
                    {
                        currentByte |= 0x5;
                        break;
                    }
                case (byte)'6':
                    {
                        currentByte |= 0x6;
                        break;
                    }
                case (byte)'7':
                    {
                        currentByte |= 0x7;
                        break;
                    }
                case (byte)'8':
                    {
                        currentByte |= 0x8;
                        break;
                    }
                case (byte)'9':
                    {
                        currentByte |= 0x9;
                        break;
                    }
                case (byte)'A':
                    {
                        currentByte |= 0xa;
                        break;
                    }
                case (byte)'B':
                    {
                        currentByte |= 0xb;
                        break;
                    }
                case (byte)'C':
                    {
                        currentByte |= 0xc;
                        break;
                    }
                case (byte)'D':
                    {
                        currentByte |= 0xd;
                        break;
                    }
                case (byte)'E':
                    {
                        currentByte |= 0xe;
                        break;
                    }
                case (byte)'F':
                    {
                        currentByte |= 0xf;
                        break;
                    }
            }

            currentByte = (byte)(currentByte << 4);

            //Step 2: Convert LS hex char into binary (lower nibble)
            ConvertedSingleHex = (byte)(hex & 0xff);
            switch (ConvertedSingleHex)
            {
                case (byte)0x30:
                    {
                        currentByte |= 0x0;
                        break;
                    }
                case (byte)'1':
                    {
                        currentByte |= 0x1;
                        break;
                    }
                case (byte)'2':
                    {
                        currentByte |= 0x2;
                        break;
                    }
                case (byte)'3':
                    {
                        currentByte |= 0x3;
                        break;
                    }
                case (byte)'4':
                    {
                        currentByte |= 0x4;
                        break;
                    }
                case (byte)'5':
                    {
                        currentByte |= 0x5;
                        break;
                    }
                case (byte)'6':
                    {
                        currentByte |= 0x6;
                        break;
                    }
                case (byte)'7':
                    {
                        currentByte |= 0x7;
                        break;
                    }
                case (byte)'8':
                    {
                        currentByte |= 0x8;
                        break;
                    }
                case (byte)'9':
                    {
                        currentByte |= 0x9;
                        break;
                    }
                case (byte)'A':
                    {
                        currentByte |= 0xa;
                        break;
                    }
                case (byte)'B':
                    {
                        currentByte |= 0xb;
                        break;
                    }
                case (byte)'C':
                    {
                        currentByte |= 0xc;
                        break;
                    }
                case (byte)'D':
                    {
                        currentByte |= 0xd;
                        break;
                    }
                case (byte)'E':
                    {
                        currentByte |= 0xe;
                        break;
                    }
                case (byte)'F':
                    {
                        currentByte |= 0xf;
                        break;
                    }
            }
            return (currentByte);
        }

        /// <summary>
        /// Adds one byte to a reflected CRC-16 using polynomial 0x8408 and a start value of 0, the
        /// same way the device computes it. Both sides must keep the same algorithm.
        /// </summary>
        private static ushort UpdateCRC(ushort crc, byte nextbyte)
        {
            crc = (ushort)(crc ^ nextbyte);

            for (int index = 0; index < 8; index++)
            {
                if ((crc & 0x01) == 0x01)
                {
                    crc = (ushort)(crc >> 1);
                    crc = (ushort)(crc ^ 0x8408);
                }
                else
                {
                    crc = (ushort)(crc >> 1);
                }
            }
            return (crc);
        }

        #endregion

        #region Bootloader specific command methods
        
        /// <summary>
        /// The address is sent little-endian. Errors are reported only through BL_CommandStatus,
        /// which the caller must check.
        /// </summary>
        private void Send_BL_ErasePage(ushort EraseAddress)
        {
            byte[] Parameters = new byte[BL_ErasePage_Size];
            BLR_Received = false;
            Parameters[0] = (byte)(EraseAddress);
            Parameters[1] = (byte)(EraseAddress >> 8);

            IntPtr ptrHIDDevice = Hid.GetDeviceHandle(); //Get Open Handle
            BLR_Received = false;
            SendBootloadCommand(ptrHIDDevice, BL_ErasePage, BL_ErasePage_Size, Parameters);
            do
            {
            } while (!(BLR_Received) && BL_CommandStatus != COMMAND_FAIL);
        }

        private byte Send_BL_WriteValidation()
        {
            byte[] Parameters = new byte[BL_WriteValidation_Size];
            // Fixed two-byte code sent with the validation command; the device's expected value
            // must match it.
            Parameters[0] = 0xC2;
            Parameters[1] = 0x3D;

            IntPtr ptrHIDDevice = Hid.GetDeviceHandle(); //Get Open Handle

            BLR_Received = false;
            SendBootloadCommand(ptrHIDDevice, BL_WriteValidation, BL_WriteValidation_Size, Parameters);
            do
            {
            } while (!(BLR_Received) && BL_CommandStatus != COMMAND_FAIL);
            return (BL_CommandStatus);
        }

        /// <summary>
        /// Sends BytesToWrite bytes from MemoryImage starting at WriteAddress, then compares the
        /// device's CRC of the block with a local one. A CRC mismatch returns COMMAND_FAIL even
        /// when the device reported success. BytesToWrite can be at most 56, so the report's
        /// 59-byte payload is not exceeded.
        /// </summary>
        private byte Send_BL_WriteBytes(ushort WriteAddress, byte BytesToWrite)
        {

            byte[] Parameters = new byte[BL_WriteBytes_Size + BytesToWrite];

            Parameters[0] = (byte)WriteAddress;
            Parameters[1] = (byte)(WriteAddress >> 8);

            for (byte count = 0; count < BytesToWrite; count++)
            {
                Parameters[count + 2] = MemoryImage[count + WriteAddress];
            }

            IntPtr ptrHIDDevice = Hid.GetDeviceHandle(); //Get Open Handle
            BLR_Received = false;
            SendBootloadCommand(ptrHIDDevice, BL_WriteBytes, (byte)(BL_WriteBytes_Size + BytesToWrite), Parameters);
            do
            {
            } while (!(BLR_Received) && BL_CommandStatus != COMMAND_FAIL);

            if (BL_CommandStatus == COMMAND_SUCCESS)
            {
                ushort calculatedCRC = 0;
                for (int index = 0; index < BytesToWrite; index++)
                {
                    calculatedCRC = UpdateCRC(calculatedCRC, MemoryImage[index + WriteAddress]);
                }

                //compare it against what the device calculated
                if (calculatedCRC != BL_CRCreceived)
                {
                    return COMMAND_FAIL;
                }
                else
                {
                        return BL_CommandStatus;
                }
            }
            else
            {
                return (BL_CommandStatus);
            }
        }

        /// <summary>
        /// No reply is read for the exit command, so the wait loop ends straight away. The handle
        /// is closed only when it is not -1.
        /// </summary>
        public void ExitBootloader()
        {

            Hid HIDDevice = new Hid();

            byte[] Parameters = new byte[BL_ExitBootload_Size];
            BLR_Received = false;

            //get device handle
            IntPtr ptrHIDDevice = Hid.GetDeviceHandle(); //Get Open Handle

            SendBootloadCommand(ptrHIDDevice, BL_ExitBootload, BL_ExitBootload_Size, Parameters);
            do
            {
            } while (!(BLR_Received) && BL_CommandStatus != COMMAND_FAIL);

            // close handle
            IntPtr deviceHandle = Hid.GetDeviceHandle();
            if (deviceHandle.ToInt32() != -1)
            {
                HIDDevice.CloseElcDevice(deviceHandle);
            }
        }

        /// <summary>
        /// Sends the unlock keys, erases the page holding 0x3BFE, then erases and rewrites every
        /// flagged page from 9 to APP_STOP_PAGE. It finishes with the validation code and clears
        /// the keys. The first failure returns false at once and leaves the flash key set.
        /// </summary>
        public bool Upgrade()
        {
            byte[] Parameters = new byte[BL_SetFlashKeyCodes_Size];

            //calculate number of pages to write
            uint pageCount = 0;
            uint index;

            for (index = 0; index < (MEMORY_SIZE / PAGE_SIZE); index++)
            {
                // pageCount is computed but never used below.
                pageCount = pageCount + PageFlags[index];
            }

            //Set flash key before erasing/writing using In-System Self-Programming
            Parameters[0] = FLASH_KEY0;
            Parameters[1] = FLASH_KEY1;

            IntPtr ptrHIDDevice = Hid.GetDeviceHandle();
            BLR_Received = false;
            BL_CommandStatus = COMMAND_FAIL;
            SendBootloadCommand(ptrHIDDevice, BL_SetFlashKeyCodes, BL_SetFlashKeyCodes_Size, Parameters);
            do
            {
            } while (!(BLR_Received) && BL_CommandStatus != COMMAND_FAIL);

            // This erase runs before any application page is written. If it fails, nothing is
            // programmed.
            Send_BL_ErasePage(0x3bfe);
            if (BL_CommandStatus != COMMAND_SUCCESS)
            {
                return false;
            }

            for (byte pageIndex = APP_START_PAGE; pageIndex <= APP_STOP_PAGE; pageIndex++)  //stop at APP_STOP_PAGE, not including data eeprom
            {
                if (PageFlags[pageIndex] != 0)
                {
                    BL_CommandStatus = COMMAND_FAIL;
                    ushort pageOffset = (ushort)(pageIndex * PAGE_SIZE);
                    Send_BL_ErasePage(pageOffset);           //erase page for programming
                    if (BL_CommandStatus != COMMAND_SUCCESS)
                    {
                        return false;
                    }
                    //break down write operations into 50 byte parts and check the CRC of each part

                    for (index = 0; index < PAGE_SIZE - 12; index = index + 50)
                    {
                        if (Send_BL_WriteBytes((ushort)(pageOffset + index), 50) != COMMAND_SUCCESS)
                        {
                            return false;
                        }
                    }
                    // This final 12-byte block at offset 500 fills the page to 512 bytes. If
                    // PAGE_SIZE or the block size changes, this split must change with it.
                    if (Send_BL_WriteBytes((ushort)(pageOffset + PAGE_SIZE - 12), 12) != COMMAND_SUCCESS)
                    {
                        return false;
                    }
                }
            }
            if (Send_BL_WriteValidation() != COMMAND_SUCCESS)
            {
                return false;
            }

            //Clear flash key when done
            BLR_Received = false;
            // Zero keys re-lock flash writes after a successful upgrade.
            Parameters[0] = 0x00;
            Parameters[1] = 0x00;

            SendBootloadCommand(ptrHIDDevice, BL_SetFlashKeyCodes, BL_SetFlashKeyCodes_Size, Parameters);
            do
            {
            } while (!(BLR_Received) && BL_CommandStatus != COMMAND_FAIL);
            return true;
        }


        #endregion
    }
}
