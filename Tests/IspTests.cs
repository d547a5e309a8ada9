/*
 * Runs the ISP classes on each programmer type opened through Target: flash program, read-back and
 * erase, per-bank block progress, flash part detection, FTDI reuse after Dispose, and EDID reads.
 * Target.Run returns null on success, as each Assert.Null shows. A fresh RTD2660 is built on the
 * same interface before each Run. Each test holds its II2CInterface in a using block.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelteLor;
using BelteLor.ISP;
using Xunit;

namespace Tests
{
    public class IspTests
    {
        [Theory]
        [InlineData(ProgrammerType.EvvefenUsb)]
        [InlineData(ProgrammerType.FTDI)]
        [InlineData(ProgrammerType.Parallel)]
        public void Rtd2660ProgramsReadsBackAndErases(ProgrammerType type)
        {
            // 512 KiB, the MemDevice.Size the reset test expects for the detected part.
            byte[] image = Target.Image(512 * 1024, 1);
            // Blank blocks are skipped, so the block after one starts a new run at its address.
            for (int i = 0x300; i < 0x500; i++) image[i] = 0xFF;
            // Read writes the whole flash into this temporary file. The file is compared with the
            // image, then checked for all 0xFF after the erase.
            string saved = Path.GetTempFileName();
            using (II2CInterface i2c = Target.Open(type))
            {
                RTD2660 isp = new RTD2660(i2c);
                Assert.Null(Target.Run(isp, () => isp.Program(image, null)));
                isp = new RTD2660(i2c);
                Assert.Null(Target.Run(isp, () => isp.Read(saved)));
                Assert.Equal(image, File.ReadAllBytes(saved));

                // Erase runs directly, not through Target.Run. The next read must then find every
                // byte blank.
                isp.Erase();
                isp = new RTD2660(i2c);
                Assert.Null(Target.Run(isp, () => isp.Read(saved)));
                Assert.True(File.ReadAllBytes(saved).All(b => b == 0xFF));
            }
            File.Delete(saved);
        }

        [Theory]
        [InlineData(ProgrammerType.EvvefenUsb)]
        [InlineData(ProgrammerType.FTDI)]
        [InlineData(ProgrammerType.Parallel)]
        public void Rtd2120ProgramsBothBanksAndCountsEveryBlock(ProgrammerType type)
        {
            using (II2CInterface i2c = Target.Open(type))
            {
                RTD2120 isp = new RTD2120(i2c);
                // Keyed by the total count 'of', so the two banks keep separate entries. 64 KiB
                // and 32 KiB give 256 and 128 blocks, 256 bytes each, and the last number reported
                // equals the count.
                Dictionary<int, int> lastBlock = new Dictionary<int, int>();
                isp.OnCompletedBlock += (sender, block, of, write) => lastBlock[of] = block;

                // Success means that the chip's CRC of each bank matched.
                Assert.Null(Target.Run(isp, () => isp.Program(Target.Image(64 * 1024, 2), Target.Image(32 * 1024, 3))));
                Assert.Equal(256, lastBlock[256]);
                Assert.Equal(128, lastBlock[128]);
            }
        }

        [Fact]
        public void ResetDetectsTheFlashPartAndRefusesOneMissingFromTheList()
        {
            using (II2CInterface i2c = Target.Open(ProgrammerType.Parallel))
            {
                RTD2660 isp = new RTD2660(i2c);
                string part = null;
                isp.OnDetectMemoryDevice += (sender, device) => part = device.Type;
                isp.Reset();
                Assert.Equal("MX25L4005", part);
                Assert.Equal(512 * 1024, isp.MemDevice.Size);

                // An empty FlashDevices.xml in a new current directory leaves no part to match, so
                // Reset must throw with the device ID in its message.
                string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "FlashDevices.xml"), "<FlashDevices />");
                Directory.SetCurrentDirectory(folder);
                try
                {
                    Assert.StartsWith("Unsupported memory device: 0xC2122013", Assert.ThrowsAny<System.Exception>(() => isp.Reset()).Message);
                }
                finally
                {
                    // The current directory is process-wide, so it is restored and the temporary
                    // folder removed even when the assertion fails.
                    Directory.SetCurrentDirectory(Target.Folder);
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void FtdiReopensItsChannelAfterDispose()
        {
            using (II2CInterface i2c = Target.Open(ProgrammerType.FTDI))
            {
                // Disposing first means the FTDI interface must open its channel again for Reset
                // to detect the part. The using block disposes it a second time.
                i2c.Dispose();
                RTD2660 isp = new RTD2660(i2c);
                isp.Reset();
                Assert.Equal("MX25L4005", isp.MemDevice.Type);
            }
        }

        [Theory]
        [InlineData(ProgrammerType.EvvefenUsb)]
        [InlineData(ProgrammerType.FTDI)]
        [InlineData(ProgrammerType.Parallel)]
        public void ReadEdidReturnsTheEepromBytes(ProgrammerType type)
        {
            byte[] edid = Target.Image(256, (int)type);
            using (II2CInterface i2c = Target.Open(type))
            {
                // A 24C02 takes eight bytes a write.
                for (int offset = 0; offset < 256; offset += 8)
                {
                    // Each write sends the one-byte word offset and then the next eight bytes to
                    // address 0xA0. The 32 writes cover all 256 bytes.
                    i2c.Write(0xA0, new[] { (byte)offset }.Concat(edid.Skip(offset).Take(8)).ToArray(), true);
                }
                RTD2660 isp = new RTD2660(i2c);
                // ReadEDID(true) must return all 256 bytes and ReadEDID(false) only the first 128.
                Assert.Equal(edid, isp.ReadEDID(true));
                Assert.Equal(edid.Take(128), isp.ReadEDID(false));
            }
        }
    }
}
