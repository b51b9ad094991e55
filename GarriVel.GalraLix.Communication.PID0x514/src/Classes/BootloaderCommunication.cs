using System;
using System.IO;

namespace GarriVel.GalraLix.Communication.PID0x514.Classes
{
    internal class BootloaderCommunication
    {
        const uint MEMORY_SIZE     = 32768; //0x8000
        const uint PAGE_SIZE       = 512; //0x200  For a 32K flash with 512 byte page size
        const byte APP_START_PAGE  =   9; //Starting at Page 9 0x1200 (first 4608 bytes (0x1200) reserved for bootloader
        const uint APP_START_ADDR  = 4608; //0x1200
        const uint APP_STOP_PAGE   =  62; //0x3e

        const byte FLASH_KEY0      = 0xA5; //Required to unlock write to internal FLASH
        const byte FLASH_KEY1      = 0xF1;

        const byte REPORT_ID_CC    = 1;
        const byte REPORT_ID_CCR   = 129;
        const byte REPORT_CC_SIZE  = 60;
        const byte REPORT_CCR_SIZE = 60;

        const byte REPORT_ID_RDSDATA  = 0xFE;
        const byte REPORT_RDSDATA_SIZE= 8;

        const byte REPORT_ID_BL    = 2;
        const byte REPORT_ID_BLR   = 130;
        const byte REPORT_BL_SIZE  = 60;
        const byte REPORT_BLR_SIZE = 60;

        //USB Command package
        const byte BL_ErasePage          = 0xf1;
        const byte BL_WriteBytes         = 0xf2;
        const byte BL_CRCPage            = 0xf3;
        const byte BL_WriteValidation    = 0xf4;
        const byte BL_ExitBootload       = 0xf5;
        const byte BL_MCUFirmwareRevision= 0xf6;
        const byte BL_SetFlashKeyCodes   = 0xf7;
        const byte BL_ReadBytes          = 0xf8;

        //USB Command Response Package
        const byte BLR_ErasePage          = 0x71;
        const byte BLR_WriteBytes         = 0x72;
        const byte BLR_CRCPage            = 0x73;
        const byte BLR_WriteValidation    = 0x74;
        const byte BLR_ExitBootload       = 0x75;
        const byte BLR_MCUFirmwareRevision= 0x76;
        const byte BLR_SetFlashKeyCodes   = 0x77;
        const byte BLR_ReadBytes          = 0x78;

        //Parameter Sizes for Commands
        const byte BL_ErasePage_Size          = 0x03;
        const byte BL_WriteBytes_Size         = 0x03;
        const byte BL_CRCPage_Size            = 0x03;
        const byte BL_WriteValidation_Size    = 0x03;
        const byte BL_ExitBootload_Size       = 0x01;
        const byte BL_MCUFirmwareRevision_Size= 0x01;
        const byte BL_SetFlashKeyCodes_Size   = 0x03;
        const byte BL_ReadBytes_Size          = 0x03;

        const ushort VID_Bootloader          = 0x187c;
        const ushort PID_Bootloader          = 0x8514;

        //Response statuses
        const byte COMMAND_SUCCESS           = 0x00;
        const byte COMMAND_FAIL              = 0x01;
        const byte COMMAND_CRC_FAILED        = 0xc1;
        const byte COMMAND_FLASH_ENABLED     = 0x80;
        const byte COMMAND_FLASH_PROTECTED   = 0x81;

        const ushort F347_VALIDATION_ADDRESS = 0x7DFC; //VALIDATION address on F347 by design was different for board signature

        byte   BL_CommandStatus  = 0;
        ushort BL_CRCreceived    = 0;
        bool   FlashWriteProtected;

        /// <summary>
        /// Holds the whole 32K flash image; bytes that no hex record covers stay 0xFF, which
        /// matches erased flash.
        /// </summary>
        byte[] MemoryImage = new Byte [MEMORY_SIZE];
        /// <summary>
        /// One flag per 512-byte page (64 entries); a page is set to 1 when any record writes into
        /// it, and only flagged pages are written.
        /// </summary>
        byte[] PageFlags = new byte [MEMORY_SIZE / PAGE_SIZE];

        public void CallBootloader()
        {
            Hid hid = new Hid();

            bool bResult = hid.FindDevice(VID_Bootloader, DeviceSettings.ProductId);
            if (bResult)
            {
                hid.OpenDevice();

                // Send command to MCU
                // 0x02 is HID report ID
                // 0x07 is command to MCU - Reset to bootloader
                byte[] OutData = new byte [9];
                OutData[0] = 0x02;
                OutData[1] = 0x07;

                IntPtr hHandle = Hid.GetDeviceHandle();
                Hid.SetReport(hHandle, OutData, 9);

                OutData[1] = 0x13;
                Hid.SetReport(hHandle, OutData, 9);

                hid.CloseElcDevice(hHandle);
            }
        }

        //**************************Starting of LowLevelBootload for HMCU******************************

        //Bootloader command
        //The command is sent to the board
        //The response arrives from the board
        bool SendBootloadCommand(IntPtr hHandle, byte Command, byte PacketLength, byte[] Parameters)
        {
            // One extra byte for the report ID in front of the 60-byte payload, so the buffer is
            // 61 bytes.
            const uint ReportLength = REPORT_BL_SIZE + 1;
            byte[] OutData = new byte [ReportLength];
            OutData[0] = REPORT_ID_BL;
            OutData[1] = PacketLength;
            OutData[2] = Command;

            // PacketLength counts the command byte as well, so only PacketLength - 1 parameter
            // bytes are copied from Parameters.
            for (byte i = 0; i < PacketLength - 1; i++)
            {
                OutData[i + 3] = Parameters[i];
            }

            bool bResult = Hid.SendReport(hHandle, OutData, ReportLength);

            if (!bResult)
            {
                BL_CommandStatus = COMMAND_FAIL;
                return bResult;
            }

            // The HID write succeeded.  If this is the last packet that tells the bootloader
            // to boot up the application, there is no response packet and reading the response will
            // fail.  Otherwise, the ReceiveReport call should succeed.

            if (Command != BL_ExitBootload)
            {
                // Passed as the timeout, where 0 means wait forever, so a board that never answers
                // blocks this call.
                uint timeout = 0; // timeout 0 == infinity
                bResult = Hid.ReceiveReport(hHandle, OutData, ReportLength, timeout);
                if (!bResult)
                {
                    BL_CommandStatus = COMMAND_FAIL;
                    return bResult;
                }

                //The expected response is ReportID = 130 and the command code minus 0x80,
                //followed by the command status the MCU reported for the command

                if (OutData[0] == REPORT_ID_BLR && OutData[2] == Command - 0x80)
                {
                    BL_CommandStatus = OutData[3];

                    if (OutData[2] == BLR_WriteBytes)
                    {
                        // The CRC comes back little-endian: bytes 0x34, 0x12 give 0x1234.
                        BL_CRCreceived = (ushort) ((OutData[5] * 0x100) + OutData[4]);
                    }
                }
            }

            return bResult;
        }
        /////////////////////////////////////Ending of LowLevel Bootload for HMCU//////////////////////////////////

        //////////////////////////////////// Start of Microcontroller Buffer Operations ////////////////////////////////
        //Initialize all buffers that will handle the hex file information prior to loading from a file
        public void InitializeBuffers()
        {
            //Initialize jump table with 0xff bytes
            for (int i = 0; i < MEMORY_SIZE; i++)
            {
                MemoryImage [i] = 0xff;
            }

            //Initialize Flags for tracking Pages Used,
            for (int i = 0; i < MEMORY_SIZE / PAGE_SIZE; i++)
            {
                PageFlags [i] = 0;
            }
        }
        //////////////////////////////////// Ending of Microcontroller Buffer Operations ////////////////////////////////

        //////////////////////////////////// Starting of Hex File Handling /////////////////////////////////////////////
        //Try to read a file into MemoryImage based on the HEX file.  If the entire file is processed we return TRUE
        //If any fails we return FALSE.
        public bool ParseHexFile(string filename)
        {
            // Returns true only when a type 01 end record is reached before end of file with every
            // data record valid; a truncated file fails too.
            bool bResult = true;

            FileStream sr = File.OpenRead(filename);
            long fileLength = sr.Length;

            if (fileLength == 0)
            {
                sr.Close();
                return false;
            }

            int j = 0;

            while (j < fileLength)
            {
                byte c = (byte) sr.ReadByte();
                j++;

                // Each record must start with ':'; anything else fails the parse.
                if (c != 0x3A)
                {
                    bResult = false;
                    break;
                }

                byte calc = 0; //initialize Checksum of the record
                ushort hex;
                byte temp = (byte) sr.ReadByte();

                // Two ASCII hex characters are packed into one ushort, first character in the high
                // byte, so "1A" becomes 0x3141 and ConvertHexToByte turns it into 0x1A.
                hex = Convert.ToUInt16(temp << 8);
                j++;
                temp = (byte) sr.ReadByte();
                hex += temp;
                j++;

                temp = (byte) sr.ReadByte();
                j++;

                // The four address characters are packed the same way into one uint, with the high
                // address byte's characters in the upper 16 bits.
                uint longHex = (uint) (temp << 24);

                temp = (byte) sr.ReadByte();
                j++;
                longHex += (uint) (temp << 16);
                temp = (byte) sr.ReadByte();
                j++;
                longHex += (uint) (temp << 8);
                temp = (byte) sr.ReadByte();
                j++;
                longHex += temp;

                temp = (byte) sr.ReadByte();
                j++;

                ushort hex2 = Convert.ToUInt16(temp << 8);

                temp = (byte) sr.ReadByte();
                j++;
                hex2 += temp;

                //hex and longHex are the read byte count and write location
                if (j >= fileLength)
                    break;

                //initial calc with length in case it's wrong.
                byte length = ConvertHexToByte(hex);
                // The record checksum is the byte sum of length, both address bytes, type, data
                // and checksum, which must come to 0 mod 256.
                calc += length;

                ushort writeLoc = Convert.ToUInt16(ConvertHexToByte((ushort) (longHex >> 16)) & 255);
                writeLoc <<= 8;
                calc += Convert.ToByte(writeLoc >> 8);
                ushort temp2 = (ushort) (longHex & 0xffff);
                writeLoc |= Convert.ToUInt16(ConvertHexToByte(temp2));
                calc += (byte) writeLoc;

                c = ConvertHexToByte(hex2);
                calc += c;

                //Only processing type 00 records in the .hex output file
                if (c == 0)
                {
                    //Parse this record in a for loop
                    byte n;
                    for (n = 0; n < length; n++)
                    {
                        temp = (byte) sr.ReadByte();
                        j++;

                        hex2 = Convert.ToUInt16(temp << 8);
                        temp = (byte) sr.ReadByte();
                        j++;

                        hex2 |= temp;

                        if (j >= fileLength)
                            break;

                        c = ConvertHexToByte(hex2);

                        //Jump Table is OK
                        if (writeLoc + n >= APP_START_ADDR && writeLoc + n < MEMORY_SIZE)
                        {
                            MemoryImage [writeLoc + n] = c;
                            PageFlags [(writeLoc + n) / PAGE_SIZE] = 1;
                            calc += c;
                            continue;
                        }
                        bResult = false;//Hex file will not fit into our jump table
                        break;
                    }

                    if (bResult == false || j >= fileLength)
                        break;

                    //Verify checksum over the bytes we processed.
                    temp = (byte) sr.ReadByte();
                    j++;
                    hex2 = Convert.ToUInt16(temp << 8);

                    temp = (byte) sr.ReadByte();
                    j++;

                    hex2 |= temp;

                    if (j >= fileLength)
                        break;

                    byte hexChecksum = ConvertHexToByte(hex2);
                    calc += hexChecksum;

                    //if calculated and file checksum do not match it is a bad HEX
                    if (calc != 0)
                    {
                        bResult = false;
                        break;
                    }

                    //End of line to advance the read file location
                    temp = (byte) sr.ReadByte();
                    j++;

                    hex2 = Convert.ToUInt16(temp << 8);
                    temp = (byte) sr.ReadByte();
                    j++;

                    hex2 |= temp;

                    if (j >= fileLength)
                        break;

                    continue;
                }
                //We handle type 00 successfully but the HEX file has always ended with 01
                if (c == 1)
                    break;

                //This is bad HEX file we dont process any other file types and they shouldn't be there.
                bResult = false;
                break;
            }

            // Running out of file before the end record counts as failure.
            if (j >= fileLength)
                bResult = false;

            sr.Close();
            return bResult;
        }

        //Convert HEX data into bits & bytes
        static byte ConvertHexToByte(ushort hex)
        {
            byte returnValue = 0;
            int hiByte = (hex >> 8) & 0xff;

            switch (hiByte)
            {
                case 48:
                    returnValue |= 0;
                    break;
                case 49:
                    returnValue |= 1;
                    break;
                case 50:
                    returnValue |= 2;
                    break;
                case 51:
                    returnValue |= 3;
                    break;
                case 52:
                    returnValue |= 4;
                    break;
                case 53:
                    returnValue |= 5;
                    break;
                case 54:
                    returnValue |= 6;
                    break;
                case 55:
                    returnValue |= 7;
                    break;
                case 56:
                    returnValue |= 8;
                    break;
                case 57:
                    returnValue |= 9;
                    break;
                case 65:
                    returnValue |= 10;
                    break;
                case 66:
                    returnValue |= 11;
                    break;
                case 67:
                    returnValue |= 12;
                    break;
                case 68:
                    returnValue |= 13;
                    break;
                case 69:
                    returnValue |= 14;
                    break;
                case 70:
                    returnValue |= 15;
                    break;
            }

            returnValue <<= 4;
            switch (hex & 255)
            {
                case 48:
                    returnValue |= 0;
                    break;
                case 49:
                    returnValue |= 1;
                    break;
                case 50:
                    returnValue |= 2;
                    break;
                case 51:
                    returnValue |= 3;
                    break;
                case 52:
                    returnValue |= 4;
                    break;
                case 53:
                    returnValue |= 5;
                    break;
                case 54:
                    returnValue |= 6;
                    break;
                case 55:
                    returnValue |= 7;
                    break;
                case 56:
                    returnValue |= 8;
                    break;
                case 57:
                    returnValue |= 9;
                    break;
                case 65:
                    returnValue |= 10;
                    break;
                case 66:
                    returnValue |= 11;
                    break;
                case 67:
                    returnValue |= 12;
                    break;
                case 68:
                    returnValue |= 13;
                    break;
                case 69:
                    returnValue |= 14;
                    break;
                case 70:
                    returnValue |= 15;
                    break;
            }
            return returnValue;
        }
        //////////////////////////////////// Ending of Hex File Handling /////////////////////////////////////////////
        /////////////////////////////////// Begin Register Calculation of CRC Value //////////////////////////////

        // Bit-reflected CRC16 with polynomial 0x8408, updated one byte at a time
        static ushort UpdateCRC(ushort crc, byte nextByte)
        {
            crc ^= nextByte;
            for (int i = 0; i < 8; i++)
            {
                if ((crc & 1) == 1)
                {
                    crc >>= 1;
                    crc ^= 0x8408;
                }
                else
                {
                    crc >>= 1;
                }
            }
            return crc;
        }

        ///////////////////////////////// Starting of Low Level Commands For Bootload ////////////////////////

        //Handles all low level bootload commands

        //BL_ErasePage = 0xf1 - Erase Individual page in the device
        void Send_BL_ErasePage(ushort EraseAddress)
        {
            // The key codes are sent before each flash operation, and protection is restored
            // afterwards.
            if (FlashWriteProtected)
                WriteEnableFlashMemory();

            //##f1 0xf1 ID for Erase Page b/c page size is 512 and addr is 16 bit then
            //we have to send page select bits everytime, binary transfer
            //so we send low and high addresses into an array

            if (FlashWriteProtected)
                BL_CommandStatus = COMMAND_FLASH_PROTECTED;

            byte[] txArray = new byte [BL_ErasePage_Size];

            txArray [0] = (byte) EraseAddress;
            txArray [1] = (byte) (EraseAddress >> 8);

            IntPtr hHandle = Hid.GetDeviceHandle();
            SendBootloadCommand(hHandle, BL_ErasePage, BL_ErasePage_Size, txArray);
            byte commandStatus = BL_CommandStatus;

            // Protection is restored even if the erase failed, so a failed erase never leaves
            // flash unlocked. The erase's status is kept over the lock command's reply.
            WriteProtectFlashMemory();
            BL_CommandStatus = commandStatus;
            if (!FlashWriteProtected)
                BL_CommandStatus = COMMAND_FLASH_PROTECTED;
        }

        //BL_WriteValidation = 0xf4 This is two bytes written for the validation
        byte Send_BL_WriteValidation()
        {
            if (FlashWriteProtected)
                WriteEnableFlashMemory();

            if (FlashWriteProtected)
                return COMMAND_FLASH_PROTECTED;

            //##f4 0xf4 ID for the WriteValidation command writing 2 bytes
            byte[] txArray = new byte [BL_WriteValidation_Size];

            // These two bytes are the signature the bootloader checks in the validation location.
            txArray [0] = 0xC2;
            txArray [1] = 0x3D;

            IntPtr hHandle = Hid.GetDeviceHandle();
            SendBootloadCommand(hHandle, BL_WriteValidation, BL_WriteValidation_Size, txArray);
            byte commandStatus = BL_CommandStatus;

            WriteProtectFlashMemory();
            BL_CommandStatus = commandStatus;
            if (!FlashWriteProtected)
                BL_CommandStatus = COMMAND_FLASH_ENABLED;

            return BL_CommandStatus;
        }

        //BL_WriteBytes = 0xf2 - Write bytes to flash after erase and before validation
        byte Send_BL_WriteBytes(ushort WriteAddress, byte BytesToWrite)
        {
            if (FlashWriteProtected)
                WriteEnableFlashMemory();

            //##f2 0xf2 ID, the first 2 bytes are the 16bit WriteAddress followed by the data
            if (FlashWriteProtected)
                return COMMAND_FLASH_PROTECTED;

            // Two address bytes plus data; the buffer has one byte more than is filled, because
            // the length sent also counts the command byte.
            byte[] txArray = new byte [BL_WriteBytes_Size + BytesToWrite];

            txArray [0] = (byte) WriteAddress;
            txArray [1] = (byte) (WriteAddress >> 8);

            for (byte i = 0; i < BytesToWrite; i++)
            {
                // Data comes from MemoryImage at the same address, so the image must be parsed
                // before writing.
                txArray [i + 2] = MemoryImage [i + WriteAddress];
            }

            IntPtr hHandle = Hid.GetDeviceHandle();
            SendBootloadCommand(hHandle, BL_WriteBytes, (byte) (BL_WriteBytes_Size + BytesToWrite), txArray);
            byte commandStatus = BL_CommandStatus;

            WriteProtectFlashMemory();
            if (!FlashWriteProtected)
                return COMMAND_FLASH_ENABLED;

            //Compare the CRC16 of the written bytes with the one reported by the MCU
            if (commandStatus == COMMAND_SUCCESS)
            {
                ushort CRCcalculated = 0;
                for (int i = 0; i < BytesToWrite; i++)
                {
                    CRCcalculated = UpdateCRC(CRCcalculated, MemoryImage [i + WriteAddress]);
                }

                // A write counts only if the CRC computed here over the sent bytes matches the CRC
                // the board returns.
                if (CRCcalculated != BL_CRCreceived)
                    commandStatus = COMMAND_CRC_FAILED;
            }

            return commandStatus;
        }

        //BL_ExitBootload = 0xf5 Tells the microcontroller we are done, EXIT flash Mode and jump to RESET Vector
        public void ExitBootloader()
        {
            Hid hid = new Hid();

            //##Send ReportID = 2, length of 1, f5 (ExitBootload) Binary HID will wrap the MCU ID for BootLoad = 2;
            byte[] txArray = new byte [BL_ExitBootload_Size];

            IntPtr hHandle = Hid.GetDeviceHandle();
            SendBootloadCommand(hHandle, BL_ExitBootload, BL_ExitBootload_Size, txArray);

            // The handle is closed only if it is valid; -1 is the invalid-handle value.
            IntPtr deviceHandle = Hid.GetDeviceHandle();
            if (deviceHandle.ToInt32() != -1)
            {
                hid.CloseElcDevice(deviceHandle);
            }
        }

        //Here, we process the bootloader three ways for flash upgrade, ERASE, WRITE, VALIDATE
        public bool Upgrade()
        {
            //We know the FLASH uses 512 byte pages and that we start upgrading with the next page after ROM Bootloader
            //which cannot be altered, so the MemoryMap upgrade is done on the Hex file and we handle it using Flags
            //to determine which pages to upgrade

            //Then determine which page to stop upgrade writes because of the # of pages
            byte stopPage = (byte) (MEMORY_SIZE / PAGE_SIZE);

            // The end of the image is the page after the last page with data in it; pages
            // without data before it are erased and left empty.
            while (stopPage > APP_START_PAGE && PageFlags [stopPage - 1] == 0x00)
            {
                --stopPage;
            }

            // Fails if the last data page is past page 62.
            if (stopPage - 1 > APP_STOP_PAGE)
                return false;

            // Two more pages past the data are erased, but only while that stays below page 62.
            if (stopPage < 60)
                stopPage += 2;

            // Erase F347 Validation FLASH location.
            // Even though we may not write to this page, we should erase it to ensure
            // that a fail was recorded if bootloader is left and app isn't downloaded.
            Send_BL_ErasePage(F347_VALIDATION_ADDRESS);

            if (BL_CommandStatus != COMMAND_SUCCESS)
            {
                return false;
            }

            for (byte i = APP_START_PAGE; i < stopPage; i++ )
            {
                BL_CommandStatus = COMMAND_FAIL;

                ushort addrPage = (ushort) (i * PAGE_SIZE);

                //##First Erase each Page because it must be done so before writing
                //can be done
                Send_BL_ErasePage(addrPage);

                if (BL_CommandStatus != COMMAND_SUCCESS)
                {
                    return false;
                }

                if (PageFlags [i] != 0x00)
                {
                    //we erase all pages from 9 to end of code but only write those needed
                    byte writeStatus;
                    // Ten writes of 50 bytes cover 500 bytes (0-499), and the final 12-byte write
                    // covers 500-511.
                    for (uint j = 0; j < (PAGE_SIZE - 0x0c); j += 50)
                    {
                        //We send 50 bytes at a time to hit our 512 bytes for a flash page.
                        writeStatus = Send_BL_WriteBytes((ushort) (addrPage + j), 50);

                        if (writeStatus != COMMAND_SUCCESS)
                        {
                            return false;
                        }
                    }

                    //then finally get to the last 12 bytes
                    writeStatus = Send_BL_WriteBytes((ushort) (addrPage + PAGE_SIZE - 0x0c), 0x0c);

                    if (writeStatus != COMMAND_SUCCESS)
                    {
                        return false;
                    }
                } // We dont have to update any pages in the image so PageFlags[i] is zero
            }

            // The signature is written only after every page has been written and checked.
            if (Send_BL_WriteValidation() != COMMAND_SUCCESS)
            {
                return false;
            }
            return true;
        }

        //WriteProtectFlashMemory = 0xf7 Populate the MCU registers with the lock value - essentially lock the mcu to verify write
        void WriteProtectFlashMemory()
        {
            byte[] txArray = new byte [BL_SetFlashKeyCodes_Size];

            // Zero key codes lock the flash again.
            txArray [0] = 0;
            txArray [1] = 0;

            IntPtr hHandle = Hid.GetDeviceHandle();
            bool bResult = SendBootloadCommand(hHandle, BL_SetFlashKeyCodes, BL_SetFlashKeyCodes_Size, txArray);

            if (bResult)
                FlashWriteProtected = true;
        }

        //WriteEnableFlashMemory = 0xf7 Populate the MCU registers with the lock value - essentially unlock the mcu to verify write
        void WriteEnableFlashMemory()
        {
            //##f7 0xf7 ID for the SetFlashKeyCode command to enable flash
            // Send ManualEC Flash to MCU to enable flash for writing
            byte[] txArray = new byte [BL_SetFlashKeyCodes_Size];

            txArray [0] = FLASH_KEY0; //A5
            txArray [1] = FLASH_KEY1; //F1

            IntPtr hHandle = Hid.GetDeviceHandle();
            bool bResult = SendBootloadCommand(hHandle, BL_SetFlashKeyCodes, BL_SetFlashKeyCodes_Size, txArray);

            if (bResult)
                FlashWriteProtected = false;
        }
    }
}
