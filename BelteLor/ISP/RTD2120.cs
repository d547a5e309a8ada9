using System;
using System.Linq;
using System.Threading;
using Microsoft.Win32.SafeHandles;
/* 
 * The 2120 doesn't have a USB interface, there's an intermediate microcontroller handling the USB 
 * comms. This code is based on reverse engineering the various ISP algorithms by capturing USB
 * packets for multiple formats of firmware. The microcontroller translates the USB messages
 * into a DDC2Bi communications protocol - essentially I2C with separate 7-bit address and read/write
 * bits.
 * 
 * Protocol - typically a combination of readback from the 8051 downloader from a list of registers.
 * When reading 2b values these seem to be sent together whereas 1b values return only one result.
 * This might be wrong (ie the 8051 code might ignore subsequent bytes), we write 1-byte values
 * back to the chip to protect against that possibility.
 * 
 * Frame 0191
USB control message from host of length 64
0000   00 00 00 00 d0 0d 00 00 00 00 00 00 67 cd 01 00   ............g...
0010   00 00 00 00 40 00 00 00 e0 f7 ba 01 01 00 00 00   ....@...........
0020   00 00 00 00 02 00 00 00 30 00 00 00 54 01 00 00   ........0...T...
0030   2c 01 00 00 35 00 00 00 00 00 00 00 00 00 00 00   ,...5...........

Frame 0194:
USB control message from host of length 103
0000   00 00 00 00 00 10 00 00 07 00 00 00 2a cd 01 00   ............*...
0010   00 00 00 00 55 00 00 00 e0 f7 ba 01 0c 00 00 00   ....U...........
0020   08 00 00 00 02 00 00 00 60 00 00 00 90 12 00 00   ........`.......
0030   28 00 00 00 20 06 00 00 a0 0f 00 00 20 06 00 00   (... ....... ...
0040   eb 0d 00 00 20 06 00 00 76 12 00 00 20 06 00 00   .... ...v... ...
0050   16 12 00 00 20 06 00 00 22 f2 c4 01 20 06 00 00   .... ..."... ...
0060   6e 53 68 72 6f 27 01 00                           nShro'..

Frame 0196:
USB control message from host of length 103
0000   00 00 00 00 00 10 00 00 07 00 00 00 2a cd 01 00   ............*...
0010   00 00 00 00 55 00 00 00 e0 f7 ba 01 0c 00 00 00   ....U...........
0020   08 00 00 00 02 00 00 00 60 00 00 00 20 06 00 00   ........`... ...
0030   88 0f 00 00 20 06 00 00 f0 0d 00 00 20 06 00 00   .... ....... ...
0040   9d 12 00 00 20 06 00 00 1d 12 00 00 20 06 00 00   .... ....... ...
0050   e2 12 00 00 20 06 00 00 75 12 00 00 20 06 00 00   .... ...u... ...
0060   3f 53 68 72 72 30 01 00                           ?Shrr0..

Frame 0198:
USB control message from host of length 103
0000   00 00 00 00 00 10 00 00 07 00 00 00 2a cd 01 00   ............*...
0010   00 00 00 00 55 00 00 00 e0 f7 ba 01 0c 00 00 00   ....U...........
0020   08 00 00 00 02 00 00 00 60 00 00 00 e0 f7 ba 01   ........`.......
0030   18 00 00 00 a0 0f 00 00 18 00 00 00 2c 12 00 00   ............,...
0040   18 00 00 00 02 12 00 00 18 00 00 00 15 12 00 00   ................
0050   18 00 00 00 84 12 00 00 18 00 00 00 94 f2 c4 01   ................
0060   3f 53 68 72 72 30 01 00                           ?Shrr0..

Frame 0200:
USB control message from host of length 103
0000   00 00 00 00 00 10 00 00 07 00 00 00 2a cd 01 00   ............*...
0010   00 00 00 00 55 00 00 00 e0 f7 ba 01 0c 00 00 00   ....U...........
0020   08 00 00 00 02 00 00 00 60 00 00 00 e0 f7 ba 01   ........`.......
0030   18 00 00 00 88 0f 00 00 18 00 00 00 ef 0d 00 00   ................
0040   18 00 00 00 98 12 00 00 18 00 00 00 11 12 00 00   ................
0050   18 00 00 00 28 12 00 00 18 00 00 00 61 12 00 00   ....(.......a...
0060   3f 53 68 72 72 30 01 00                           ?Shrr0..

Frame 0202:
USB control message from host of length 104
0000   00 00 00 00 00 10 00 00 08 00 00 00 a8 cf 03 00   ................
0010   00 00 00 00 56 00 00 00 e0 f7 ba 01 0d 00 00 00   ....V...........
0020   08 00 00 00 01 00 00 00 68 00 00 00 05 12 00 00   ........h.......
0030   08 00 00 00 00 12 00 00 08 00 00 00 13 12 00 00   ................
0040   08 00 00 00 9e 12 00 00 08 00 00 00 6c f2 c4 01   ........l.......
0050   08 00 00 00 1f 12 00 00 78 00 00 00 3f 53 68 72   ........x...?Shr
0060   72 30 01 00                                       r0..

Frame 0204:
USB control message from host of length 104
0000   00 00 00 00 00 10 00 00 08 00 00 00 a8 cf 03 00   ................
0010   00 00 00 00 56 00 00 00 e0 f7 ba 01 0d 00 00 00   ....V...........
0020   08 00 00 00 01 00 00 00 68 00 00 00 40 0f 00 00   ........h...@...
0030   08 00 00 00 c8 0d 00 00 08 00 00 00 6d 12 00 00   ............m...
0040   08 00 00 00 41 12 00 00 08 00 00 00 ba 12 00 00   ....A...........
0050   08 00 00 00 53 12 00 00 78 00 00 00 3f 53 68 72   ....S...x...?Shr
0060   72 30 01 00                                       r0..

Frame 0206:
USB control message from host of length 104
0000   00 00 00 00 00 10 00 00 08 00 00 00 a8 cf 03 00   ................
0010   00 00 00 00 56 00 00 00 e0 f7 ba 01 0d 00 00 00   ....V...........
0020   08 00 00 00 01 00 00 00 68 00 00 00 e6 12 00 00   ........h.......
0030   08 00 00 00 e8 12 00 00 08 00 00 00 e4 12 00 00   ................
0040   08 00 00 00 0b f2 c4 01 08 00 00 00 00 12 00 00   ................
0050   08 00 00 00 de 12 00 00 78 00 00 00 3f 53 68 72   ........x...?Shr
0060   72 30 01 00                                       r0..

Frame 0208:
USB control message from host of length 104
0000   00 00 00 00 00 10 00 00 08 00 00 00 a8 cf 03 00   ................
0010   00 00 00 00 56 00 00 00 e0 f7 ba 01 0d 00 00 00   ....V...........
0020   08 00 00 00 01 00 00 00 68 00 00 00 e8 12 00 00   ........h.......
0030   08 00 00 00 e6 12 00 00 08 00 00 00 e8 12 00 00   ................
0040   08 00 00 00 e4 12 00 00 08 00 00 00 9a f2 c4 01   ................
0050   08 00 00 00 05 12 00 00 78 00 00 00 3f 53 68 72   ........x...?Shr
0060   72 30 01 00                                       r0..

Frame 0210:
USB control message from host of length 64
0000   00 00 00 00 00 02 00 00 03 00 00 00 f4 cf 03 00   ................
0010   00 00 00 00 40 00 00 00 e0 f7 ba 01 04 00 00 00   ....@...........
0020   00 00 00 00 02 00 00 00 1c 00 00 00 34 02 00 00   ............4...
0030   08 01 00 00 93 01 00 00 80 01 00 00 40 01 00 00   ............@...

Frame 0216:
USB control message from host of length 56
0000   00 00 00 00 a0 00 00 00 01 00 00 00 f1 c1 01 00   ................
0010   00 00 00 00 38 00 00 00 e0 f7 ba 01 01 00 00 00   ....8...........
0020   00 00 00 00 02 00 00 00 08 00 00 00 96 00 00 00   ................
*/

namespace BelteLor.ISP
{
    /// <summary>
    /// Programs two banks through a status register; the chip has no read back, so _Read always
    /// throws.
    /// </summary>
    public class RTD2120 : EVVEFENIsp
    {
        const byte RTD_STATUS = 0x90;
        const byte RTD_BANK_SEL = 0x92;
        const byte RTD_ISP_DATA = 0x94;
        const byte RTD_UNKNOWN1 = 0x36;
        const byte RTD_CRC_BOUNDS = 0xA0;
        const byte RTD_CRC_CTRL = 0xA2;
        const byte RTD_CRC_RESULT = 0xa3;

        const byte RTD_STATUS_ISP_RST = 0x40;
        const byte RTD_STATUS_ERASE_BLOCK0 = 0x80;
        const byte RTD_STATUS_PROGRAM_BLOCK0 = 0x20;
        const byte RTD_STATUS_WRCTL = 0x08;
        const byte RTD_CRC_CTRL_GO = 0x80;
        const byte RTD_CRC_CTRL_DONE = 0x40;

        public RTD2120(II2CInterface i2cInt) : base(i2cInt)
        {
            IspDataReg = RTD_ISP_DATA;
        }

        public override void Reset()
        {
            byte status = EnterISPMode();
            // Clears the ISP reset bit so the chip leaves ISP mode and runs its firmware; no
            // acknowledgement is expected.
            status &= unchecked((byte)~RTD_STATUS_ISP_RST);
            RtdWriteRegister(RTD_STATUS, status, false);
        }

        public override void Erase()
        {
            /* This takes a long time, but the operation doesn't return a response */
            byte status = EnterISPMode();
            // Erase takes a long time, so completion is taken from the erase bit clearing.
            status |= (RTD_STATUS_ERASE_BLOCK0);
            RtdWriteRegister(RTD_STATUS, status);

            byte newStatus = RtdStatusWait(RTD_STATUS, RTD_STATUS_ERASE_BLOCK0, 0);
            newStatus &= unchecked((byte)~RTD_STATUS_ISP_RST);
            RtdWriteRegister(RTD_STATUS, newStatus, false);
        }

        protected override void _Program(byte[] bank0Image, byte[] bank1Image)
        {
            // The full erase is followed by a second ISP entry and block-0 erase before writing.
            Erase();

            byte status = EnterISPMode();
            status |= RTD_STATUS_ERASE_BLOCK0;
            RtdWriteRegister(RTD_STATUS, status);
            RtdStatusWait(RTD_STATUS, RTD_STATUS_ERASE_BLOCK0, 0);

            StartSection(0);
            ISPData(bank0Image);

            RtdWriteRegister(RTD_STATUS, RTD_STATUS_ISP_RST);
            // Bank select and CRC bounds together cover 0x0000-0xFFFF for bank 0; bank 1 below
            // stops at 0x7FFF.
            RtdWriteRegisters(RTD_BANK_SEL, new byte[] { 0x00, 0x00 });
            RtdWriteRegisters(RTD_CRC_BOUNDS, new byte[] { 0xFF, 0xFF });
            RtdStatusWait(RTD_STATUS, RTD_STATUS_WRCTL, 0);
            RtdWriteRegister(RTD_CRC_CTRL, RTD_CRC_CTRL_GO);
            // Done means DONE set and GO clear, so a CRC still running is not read early.
            RtdStatusWait(RTD_CRC_CTRL, RTD_CRC_CTRL_DONE | RTD_CRC_CTRL_GO, RTD_CRC_CTRL_DONE);

            byte crc1 = Crc8Calc.Checksum(bank0Image);
            byte crc2 = RtdReadRegister(RTD_CRC_RESULT);
            Log(String.Format("Expected CRC: 0x{0:X2}", crc1));
            Log(String.Format("RTD2120 reports: 0x{0:X2} ({1})", crc2, crc1 == crc2 ? "OK" : "Bad"));
            if (crc1 != crc2)
                throw new StringException("CRC Error on bank 0 image - Device reports different result than expected");

            // The value 0x60 comes from USB captures of the vendor tool and precedes the bank 1
            // write.
            RtdWriteRegister(RTD_STATUS, 0x60);
            StartSection(1);
            ISPData(bank1Image);

            RtdWriteRegister(RTD_STATUS, 0x60);
            RtdWriteRegisters(RTD_BANK_SEL, new byte[] { 0x00, 0x00 });
            RtdWriteRegisters(RTD_CRC_BOUNDS, new byte[] { 0x7F, 0xFF });
            RtdStatusWait(RTD_STATUS, RTD_STATUS_WRCTL, 0);
            RtdWriteRegister(RTD_CRC_CTRL, RTD_CRC_CTRL_GO);
            RtdStatusWait(RTD_CRC_CTRL, RTD_CRC_CTRL_DONE | RTD_CRC_CTRL_GO, RTD_CRC_CTRL_DONE);

            byte crc3 = Crc8Calc.Checksum(bank1Image);
            byte crc4 = RtdReadRegister(RTD_CRC_RESULT);
            Log(String.Format("Expected CRC: 0x{0:X2}", crc3));
            Log(String.Format("RTD2120 reports: 0x{0:X2} ({1})", crc4, crc3 == crc4 ? "OK" : "Bad"));
            if (crc3 != crc4)
                throw new StringException("CRC Error on bank 1 image - Device reports different result than expected");

            /* Boot the new image */
            RtdWriteRegister(RTD_STATUS, 0, false);

            OperationComplete();
        }

        protected override void _Read()
        {
            throw new NotSupportedException();
        }

        private int ISPData(byte[] image)
        {
            int count = 0;
            // Truncating division drops any trailing partial block, e.g. 0x10080 bytes write only
            // 0x100 blocks.
            int blocks = image.Length / 0x100;
            for (int i = 0; i < blocks; i++)
            {
                if (_abort)
                    break;

                bool writeBlock = false;

                byte[] s = new byte[0x100];
                Buffer.BlockCopy(image, 0x100 * i, s, 0, 0x100);

                /* Check if any of the data is non-FF */
                for (int j = 0; j < 0x100; j++)
                {
                    if (s[j] != 0xFF)
                    {
                        writeBlock = true;
                        break;
                    }
                }

                if (writeBlock)
                {
                    // The block index is used as the page number, so an image over 256 blocks
                    // wraps in the byte cast.
                    RtdWriteRegisters(RTD_BANK_SEL, new byte[] { (byte)i, 0x00 });
                    RtdWriteRegisters(RTD_ISP_DATA, s);
                    RtdStatusWait(RTD_STATUS, RTD_STATUS_WRCTL, 0);
                    count += 256;
                    CompletedBlock(i + 1, blocks, true);
                }
            }
            // Counts only bytes actually written; all-0xFF blocks are skipped and rely on the
            // prior erase.
            return count;
        }

        private byte EnterISPMode()
        {
            RtdWriteRegister(RTD_STATUS, RTD_STATUS_ISP_RST);
            // Copied from the vendor tool's sequence; its effect is not shown.
            RtdWriteRegister(RTD_UNKNOWN1, 0);   // Dunno what this does but windows tool does it here

            bool enteredIsp = false;
            byte status = 0;
            for (int i = 0; i < 10; i++)
            {
                status = RtdReadRegister(RTD_STATUS);
                if ((status & RTD_STATUS_ISP_RST) == RTD_STATUS_ISP_RST)
                {
                    enteredIsp = true;
                    break;
                }
                Thread.Sleep(1);
            }

            if (!enteredIsp)
                throw new StringException("Timed out waiting to enter ISP mode");

            // Returns the status as read, so callers can set or clear bits while keeping ISP reset
            // on.
            return status;
        }
    }
}
