/*
 * Drives a RTD266x chip through in-system programming of its external SPI flash over I2C. Reset,
 * Erase, _Program and _Read each enter ISP mode, identify the flash against FlashDevices.xml, and
 * load the chip's SPI opcode registers before doing their own work. A finally block always leaves
 * ISP mode. Flash commands share one pattern: write a common-instruction byte to RTD_SPI_MEM_CTRL,
 * the opcode to RTD_SPI_MEM_CMD, and any address or data to the scratch registers. Then rewrite
 * the control byte with GO set and poll until the chip clears GO.
 */
using System;
using System.Linq;
using System.Threading;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace BelteLor.ISP
{
    public class RTD2660 : EVVEFENIsp
    {
        #region Flash commands
        const byte SPIFLASH_WRITE_STATUS = 0x01;    // Write Status Register
        const byte SPIFLASH_WRITE = 0x02;           // Program Data
        const byte SPIFLASH_READ = 0x03;            // Read Data
        const byte SPIFLASH_WRITE_DISABLE = 0x04;   // Write Disable
        const byte SPIFLASH_READ_STATUS = 0x05;     // Read Status
        const byte SPIFLASH_FAST_READ = 0x0B;       // Fast Read
        const byte SPIFLASH_WRITE_ENABLE = 0x06;    // Write Enable
        const byte SPIFLASH_CHIP_ERASE = 0xC7;      // Erase Data Flash
        const byte SPIFLASH_READ_ES = 0xAB;         // Release Power-down Command
        const byte SPIFLASH_READ_ID = 0x9F;         // Read Manufacturer and Product ID
        #endregion

        #region RTD266x registers + bits
        const byte RTD_ISP_DATA = 0x70;

        const byte RTD_PROGRAM_INSTRUCTION = 0x6f;
        const byte RTD_RESET_CONTROL = 0xee;


        const byte RTD_SPI_MEM_CTRL = 0x60;
        const byte RTD_SPI_MEM_CMD = 0x61;
        const byte RTD_SPI_WRITE_ENABLE_CMD = 0x62;
        const byte RTD_SPI_WRITE_REG_ENABLE_CMD = 0x63;
        const byte RTD_SPI_WRSCRATCH0 = 0x64;
        const byte RTD_SPI_WRSCRATCH1 = 0x65;
        const byte RTD_SPI_WRSCRATCH2 = 0x66;
        const byte RTD_SPI_RDSCRATCH0 = 0x67;
        const byte RTD_SPI_RDSCRATCH1 = 0x68;
        const byte RTD_SPI_RDSCRATCH2 = 0x69;
        const byte RTD_SPI_WRITE_READ_CMD = 0x6A;
        const byte RTD_SPI_FAST_READ_CMD = 0x6b;
        const byte RTD_SPI_WRITE_CMD = 0x6d;
        const byte RTD_SPI_READ_STATUS_CMD = 0x6e;

        const byte RTD_CRC_END_ADDR = 0x72;
        const byte RTD_CRC_RESULT = 0x75;

        const byte RTD_CINST_WRITE = 0x01;          // Common Instruction - Write
        const byte RTD_CINST_READ = 0x02;           // Common Instruction - Read
        const byte RTD_CINST_WR_AFTER_WREN = 0x03;  // Common Instruction - Write After Write enable
        const byte RTD_CINST_WR_AFTER_EWSR = 0x04;  // Common Instruction - Write After Extended Write Enable
        const byte RTD_CINST_ERASE = 0x05;          // Common Instruction - Erase block

        const byte RTD_PGM_ISP_MODE = 0x80;         // ROM_PGM - ISP_MODE
        const byte RTD_PGM_EN = 0x20;               // ROM_PGM - PGM_EN
        const byte RTD_PGM_CRC_GO = 0x4;

        const byte RTD_SPI_MEM_CTRL_GO = 0x1;
        #endregion

        /// <summary>
        /// Set by DetectMemoryDevice and null until a detection succeeds; IspRead takes its Size.
        /// </summary>
        EVVEFENMemDevice _mem;

        public RTD2660(II2CInterface i2cInt) : base(i2cInt)
        {
            IspDataReg = RTD_ISP_DATA;
        }

        public EVVEFENMemDevice MemDevice
        {
            get { return _mem; }
        }


        /// <summary>
        /// Only detects the flash and loads opcodes, then leaves ISP mode; no flash contents
        /// change.
        /// </summary>
        public override void Reset()
        {
            EnterIspMode();
            try
            {
                DetectMemoryDevice();
                SetupSpiCommands();
            }
            finally
            {
                ExitIspMode();
            }
        }

        public override void Erase()
        {
            EnterIspMode();
            try
            {
                DetectMemoryDevice();
                SetupSpiCommands();
                DoErase();
            }
            finally
            {
                ExitIspMode();
            }
        }

        /// <summary>
        /// Order matters here. Erase must come before writing, because IspWrite skips all-0xFF
        /// blocks and relies on erased flash already reading 0xFF. The CRC is checked before
        /// ProtectFlashBlocks, so a mismatch throws and leaves the status register as DoErase set
        /// it.
        /// </summary>
        protected override void _Program(byte[] bank0Image, byte[] bank1Image)
        {
            EnterIspMode();
            try
            {
                DetectMemoryDevice();
                SetupSpiCommands();
                DoErase();
                RtdStatusWait(RTD_PROGRAM_INSTRUCTION, RTD_PGM_ISP_MODE, RTD_PGM_ISP_MODE);
                IspWrite(bank0Image);
                // Both CRCs cover the same bytes, because GetCrc has the chip run from address 0
                // to bank0Image.Length - 1.
                byte crc8 = Crc8Calc.Checksum(bank0Image);
                byte crc = GetCrc(bank0Image.Length);
                Log(String.Format("Expected CRC: 0x{0:X2}", crc8));
                Log(String.Format("RTD266x reports: 0x{0:X2} ({1})", crc, crc == crc8 ? "OK" : "Bad"));
                if (crc != crc8)
                    throw new StringException("CRC Error - Device reports different result than expected");

                ProtectFlashBlocks();

                OperationComplete();
            }
            finally
            {
                ExitIspMode();
            }
        }


        protected override void _Read()
        {
            EnterIspMode();
            try
            {
                DetectMemoryDevice();
                SetupSpiCommands();
                RtdStatusWait(RTD_PROGRAM_INSTRUCTION, RTD_PGM_ISP_MODE, RTD_PGM_ISP_MODE);
                IspRead(SaveFileName);

                OperationComplete();
            }
            finally
            {
                ExitIspMode();
            }
        }

        /// <summary>
        /// Looks the flash ID up in FlashDevices.xml, resolved against the process's current
        /// working directory; the first entry whose Signature equals the ID wins. An unknown ID
        /// throws with the ID in hex, before any erase or write. _mem is assigned before the
        /// MemoryDevice event is raised, so handlers can read MemDevice.
        /// </summary>
        private void DetectMemoryDevice()
        {
            uint id = GetMemoryDeviceId();

            XmlSerializer ser = new XmlSerializer(typeof(FlashDevices));
            using (XmlReader reader = XmlReader.Create(@"." + System.IO.Path.DirectorySeparatorChar + "FlashDevices.xml"))
            {
                FlashDevices fds = (FlashDevices)ser.Deserialize(reader);
                EVVEFENMemDevice device = new EVVEFENMemDevice();

                FlashDevice entry = fds.FirstOrDefault((FlashDevice el) => el.Signature == id);
                if (entry != null)
                {
                    device.Type = entry.Description;
                    device.Size = (int)entry.Size;
                    device.Usable = true;
                }
                else
                {
                    throw new StringException(String.Format("Unsupported memory device: 0x{0:X8}. Please add a new entry to FlashDevices.xml", id));
                }

                _mem = device;
                DetectMemoryDevice(device);

                if (!device.Usable)
                    throw new StringException("File is too large for memory device");
            }
        }

        /// <summary>
        /// Dumps the whole flash into saveFileName, which FileMode.Create creates or truncates. One
        /// READ instruction from address 0 starts the stream, and each byte after the first comes
        /// from one read of RTD_ISP_DATA. A Size of 0x40000 gives 0x400 blocks of 256 bytes. After
        /// an abort, the file keeps the bytes read so far and _Read still raises OperationComplete.
        /// </summary>
        private void IspRead(string saveFileName)
        {
            using (FileStream fs = new FileStream(saveFileName, FileMode.Create, FileAccess.Write))
            {
                // Issued once for the whole dump; with GO set, the control byte becomes 0x5B.
                byte start = BuildCommonInstruction(RTD_CINST_READ, 3, 1);
                RtdWriteRegister(RTD_SPI_MEM_CTRL, start);
                RtdWriteRegister(RTD_SPI_MEM_CMD, SPIFLASH_READ);
                SetMemAddr(0);

                RtdWriteRegister(RTD_SPI_MEM_CTRL, (byte)(start | RTD_SPI_MEM_CTRL_GO));
                RtdStatusWait(RTD_SPI_MEM_CTRL, RTD_SPI_MEM_CTRL_GO, 0);

                var readCount = _mem.Size;
                var blocks = (_mem.Size + 0x100 - 1) / 0x100;
                for (int i = 0; i < blocks; i++)
                {
                    if (_abort)
                        return;

                    var r = readCount > 0x100 ? 0x100 : readCount;
                    readCount -= r;
                    for (int j = 0; j < 0x100; j++)
                    {
                        byte[] b;
                        if (0x100 * i + j == 0)  // First byte ready in reg E7
                        {
                            b = new byte[] {RtdReadRegister(RTD_SPI_RDSCRATCH0)};
                            // Now flag out this byte and reg74 -> reg70
                            RtdReadRegister(RTD_ISP_DATA);
                        }
                        else
                        {
                            b = new byte[] { RtdReadRegister(RTD_ISP_DATA) };
                        }

                        fs.Write(b, 0, b.Length);
                    }
                    CompletedBlock(i + 1, blocks, false);
                }
            }
        }


        /// <summary>
        /// Rounds the block count up, so the last block may be short: a 0x1050-byte image gives 17
        /// blocks, the last holding 0x50 bytes. Blocks that are all 0xFF are skipped and not
        /// reported through CompletedBlock.
        /// </summary>
        private void IspWrite(byte[] image)
        {
            /* Algorithm:
             * 1. Work out if each 256b block has significant data in it - write only if yes.
             * 2. Write each such block of 256b.
             */

            int image_len = image.Length;
            bool start = true;
            bool doneFirst = false;
            int blocks = (image.Length + 0x100 - 1) / 0x100;
            for (int i = 0; i < blocks; i++)
            {
                if (_abort)
                    return;

                bool writeBlock = false;

                int w = image_len > 0x100 ? 0x100 : image_len;
                image_len -= w;

                byte[] s = new byte[w];
                Buffer.BlockCopy(image, 256 * i, s, 0, w);

                /* Check if any of the data is non-FF */
                for (int j = 0; j < w; j++)
                {
                    if (s[j] != 0xFF)
                    {
                        writeBlock = true;
                        break;
                    }
                }

                // start marks the first block of each run of written blocks, and only there is the
                // flash address sent. Trace: blocks 0 and 1 hold data, block 2 is all 0xFF, and
                // block 3 holds data. The address is set to 0 at block 0 and to 0x300 at block 3,
                // while block 1 is written with no new address.
                if (!doneFirst && writeBlock)
                    start = true;

                doneFirst = writeBlock;
                if (writeBlock)
                {
                    if (start)
                    {
                        int addr = 0x100 * i;
                        RtdWriteRegister(RTD_ISP_DATA + 1, 0xFF);
                        SetMemAddr(addr);
                    }
                    // The burst goes to IspDataReg, so the auto-increment bit stays clear; setting
                    // ISP_MODE with PGM_EN (0xA0) then programs the block, and the wait ends when
                    // the chip clears PGM_EN.
                    RtdWriteRegisters(RTD_ISP_DATA, s);
                    RtdWriteRegister(RTD_PROGRAM_INSTRUCTION, RTD_PGM_ISP_MODE + RTD_PGM_EN);
                    RtdStatusWait(RTD_PROGRAM_INSTRUCTION, RTD_PGM_EN, 0);
                    if (start)
                        start = false;
                    CompletedBlock(i + 1, blocks, true);
                }
            }
        }

        /// <summary>
        /// Sends two flash commands in turn. First comes WRITE_STATUS after write-enable, with one
        /// data byte, 0, from RTD_SPI_WRSCRATCH0; this clears the status register, which on common
        /// SPI flash holds the block-protect bits. Then comes CHIP_ERASE, with no address or data.
        /// </summary>
        private void DoErase()
        {
            byte start = BuildCommonInstruction(RTD_CINST_WR_AFTER_WREN, 1, 0);
            RtdWriteRegister(RTD_SPI_MEM_CTRL, start);
            RtdWriteRegister(RTD_SPI_MEM_CMD, SPIFLASH_WRITE_STATUS);
            RtdWriteRegister(RTD_SPI_WRSCRATCH0, 0);
            RtdWriteRegister(RTD_SPI_MEM_CTRL, (byte)(start | RTD_SPI_MEM_CTRL_GO));
            RtdStatusWait(RTD_SPI_MEM_CTRL, RTD_SPI_MEM_CTRL_GO, 0);


            start = BuildCommonInstruction(RTD_CINST_ERASE, 0, 0);
            RtdWriteRegister(RTD_SPI_MEM_CTRL, start);
            RtdWriteRegister(RTD_SPI_MEM_CMD, SPIFLASH_CHIP_ERASE);
            RtdWriteRegister(RTD_SPI_MEM_CTRL, (byte)(start | RTD_SPI_MEM_CTRL_GO));
            RtdStatusWait(RTD_SPI_MEM_CTRL, RTD_SPI_MEM_CTRL_GO, 0);
        }

        /// <summary>
        /// Writes 0x1C into the flash status register using the same sequence as DoErase's first
        /// step, then sends WRITE_DISABLE as a plain write instruction with no payload.
        /// </summary>
        private void ProtectFlashBlocks()
        {
            byte start = BuildCommonInstruction(RTD_CINST_WR_AFTER_WREN, 1, 0);
            RtdWriteRegister(RTD_SPI_MEM_CTRL, start);
            RtdWriteRegister(RTD_SPI_MEM_CMD, SPIFLASH_WRITE_STATUS);
            RtdWriteRegister(RTD_SPI_WRSCRATCH0, 0x1C);
            RtdWriteRegister(RTD_SPI_MEM_CTRL, (byte)(start | RTD_SPI_MEM_CTRL_GO));
            RtdStatusWait(RTD_SPI_MEM_CTRL, RTD_SPI_MEM_CTRL_GO, 0);

            start = BuildCommonInstruction(RTD_CINST_WRITE, 0, 0);
            RtdWriteRegister(RTD_SPI_MEM_CTRL, start);
            RtdWriteRegister(RTD_SPI_MEM_CMD, SPIFLASH_WRITE_DISABLE);
            RtdWriteRegister(RTD_SPI_MEM_CTRL, (byte)(start | RTD_SPI_MEM_CTRL_GO));
            RtdStatusWait(RTD_SPI_MEM_CTRL, RTD_SPI_MEM_CTRL_GO, 0);
        }

        /// <summary>
        /// Has the chip compute a CRC from address 0 to imageLen - 1, given big-endian in three
        /// bytes: imageLen 0x40000 gives end 0x3FFFF, sent as {0x03, 0xFF, 0xFF}. CRC_GO plus
        /// ISP_MODE (0x84) starts it, and the result is read once CRC_GO clears.
        /// </summary>
        private byte GetCrc(int imageLen)
        {
            SetMemAddr(0);
            var endAddr = imageLen - 1;
            RtdWriteRegisters(RTD_CRC_END_ADDR, new byte[] {
                (byte) (endAddr >> 16),
                (byte) (endAddr >> 8),
                (byte) (endAddr >> 0)
            });
            RtdWriteRegister(RTD_PROGRAM_INSTRUCTION, RTD_PGM_CRC_GO + RTD_PGM_ISP_MODE);
            RtdStatusWait(RTD_PROGRAM_INSTRUCTION, RTD_PGM_CRC_GO, 0);
            return RtdReadRegister(RTD_CRC_RESULT);
        }

        /// <summary>
        /// Loads a 24-bit big-endian address into the three write scratch registers in one
        /// auto-increment burst: 0x012345 is sent as {0x01, 0x23, 0x45}. The byte casts drop any
        /// bits above 23.
        /// </summary>
        private void SetMemAddr(int addr)
        {
            RtdWriteRegisters(RTD_SPI_WRSCRATCH0, new byte[] {
                (byte) (addr >> 16),
                (byte) (addr >> 8),
                (byte) (addr & 0xFF)
            });
        }

        /// <summary>
        /// Packs the opcode into bits 7-5, the write length into bits 4-3 and the read length into
        /// bits 2-1, each masked so excess bits are dropped; bit 0 stays clear for
        /// RTD_SPI_MEM_CTRL_GO. Opcode 2, write 3, read 1 gives 0x40 | 0x18 | 0x02 = 0x5A.
        /// </summary>
        static byte BuildCommonInstruction(int opcode, int writeLen, int readLen)
        {
            return (byte)(
                ((opcode & 0x7) << 5) |
                ((writeLen & 0x3) << 3) |
                ((readLen & 0x3) << 1));
        }

        /// <summary>
        /// Re-reads the ISP mode bit up to 10 times with a 1 ms sleep between reads, so at least
        /// about 10 ms pass before StringException is thrown.
        /// </summary>
        private void EnterIspMode()
        {
            RtdWriteRegister(RTD_PROGRAM_INSTRUCTION, RTD_PGM_ISP_MODE);

            bool enteredIsp = false;
            for (int i = 0; i < 10; i++)
            {
                if ((RtdReadRegister(RTD_PROGRAM_INSTRUCTION) & RTD_PGM_ISP_MODE) == RTD_PGM_ISP_MODE)
                {
                    enteredIsp = true;
                    break;
                }
                Thread.Sleep(1);
            }

            if (!enteredIsp)
                throw new StringException("Timed out waiting to enter ISP mode");
        }

        /// <summary>
        /// Issues two reads. The first is 0xAB, sent with three zero address bytes from
        /// SetMemAddr(0) and returning two bytes. The second is READ_ID, with no address and three
        /// bytes returned. The result packs the first READ_ID byte, the first 0xAB byte, then the
        /// other two READ_ID bytes: {0xAA, 0xBB, 0xCC} and 0x11 give 0xAA11BBCC.
        /// </summary>
        private uint GetMemoryDeviceId()
        {
            SetMemAddr(0);

            byte start = BuildCommonInstruction(RTD_CINST_READ, 3, 2);
            RtdWriteRegister(RTD_SPI_MEM_CTRL, start);
            RtdWriteRegister(RTD_SPI_MEM_CMD, SPIFLASH_READ_ES);
            RtdWriteRegister(RTD_SPI_MEM_CTRL, (byte)(start | RTD_SPI_MEM_CTRL_GO));
            RtdStatusWait(RTD_SPI_MEM_CTRL, RTD_SPI_MEM_CTRL_GO, 0);

            byte[] idm = RtdReadRegisters(RTD_SPI_RDSCRATCH0, 2);

            SetMemAddr(0);

            start = BuildCommonInstruction(RTD_CINST_READ, 0, 3);
            RtdWriteRegister(RTD_SPI_MEM_CTRL, start);
            RtdWriteRegister(RTD_SPI_MEM_CMD, SPIFLASH_READ_ID);
            RtdWriteRegister(RTD_SPI_MEM_CTRL, (byte)(start | RTD_SPI_MEM_CTRL_GO));
            RtdStatusWait(RTD_SPI_MEM_CTRL, RTD_SPI_MEM_CTRL_GO, 0);

            byte[] id = RtdReadRegisters(RTD_SPI_RDSCRATCH0, 3);

            return (uint)id[0] << 24 | (uint)(idm[0] << 16) | (uint)(id[1] << 8) | id[2];
        }

        /// <summary>
        /// Loads the SPI opcodes the chip itself sends to the flash; every operation calls this
        /// after detection and before any erase, read or write.
        /// </summary>
        private void SetupSpiCommands()
        {
            RtdWriteRegister(RTD_SPI_WRITE_ENABLE_CMD, SPIFLASH_WRITE_ENABLE);
            RtdWriteRegister(RTD_SPI_WRITE_REG_ENABLE_CMD, 0x50);   // Enable Write Status Register
            RtdWriteRegister(RTD_SPI_WRITE_READ_CMD, SPIFLASH_READ);
            RtdWriteRegister(RTD_SPI_FAST_READ_CMD, SPIFLASH_FAST_READ);
            RtdWriteRegister(RTD_SPI_WRITE_CMD, SPIFLASH_WRITE);
            RtdWriteRegister(RTD_SPI_READ_STATUS_CMD, SPIFLASH_READ_STATUS);
        }

        /// <summary>
        /// Called from every finally block, so it runs even when an operation throws; the first
        /// write does not wait for a response.
        /// </summary>
        private void ExitIspMode()
        {
            RtdWriteRegister(RTD_RESET_CONTROL, 2, false);
            RtdWriteRegister(RTD_PROGRAM_INSTRUCTION, 1);
        }

    }
}
