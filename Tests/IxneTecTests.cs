/*
 * Tests the IxneTec set, the firmware editor and the Phoenix EDID text format, using files in a
 * temporary folder that Dispose deletes along with its contents. WriteSet lays down bank files and
 * the XML that names them, so the set tests load, edit and save through real files. FirmwareImage
 * builds a 64 KiB image of 0xFF holding one copy of each code pattern the editor searches for. The
 * editor tests check the exact bytes each property changes. Edid builds 128-byte blocks that start
 * with the standard EDID header.
 */
using System;
using System.IO;
using System.Linq;
using IxneTec;
using Xunit;

namespace Tests
{
    public class IxneTecTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder, which the
        /// constructor creates.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public IxneTecTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string PathOf(string name)
        {
            return Path.Combine(_folder, name);
        }

        /// <summary>
        /// Stores each int as one byte from offset onward, keeping only its low eight bits.
        /// </summary>
        private static void Put(byte[] image, int offset, params int[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
                image[offset + i] = (byte)bytes[i];
        }

        private static readonly byte[] EdidHeader = { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };

        /// <summary>
        /// Eight header bytes plus 120 counting bytes make 128. Edid(0x40) fills 0x40 through 0xB7.
        /// </summary>
        private static byte[] Edid(int fill)
        {
            return EdidHeader.Concat(Enumerable.Range(fill, 120).Select(i => (byte)i)).ToArray();
        }

        /// <summary>
        /// 0xFF padding holding, once each, the 8051 code and tables that the editor searches for.
        /// </summary>
        private static byte[] FirmwareImage()
        {
            // Bytes that Put does not write stay 0xFF, so the only pattern matches are the copies
            // placed below.
            byte[] image = Enumerable.Repeat((byte)0xFF, 64 * 1024).ToArray();
            // LCALL 0x0600 ten bytes before the VDIS code; 0x0600 loads the table address 0x0700.
            Put(image, 0x00F6, 0x12, 0x06, 0x00);
            Put(image, 0x0100, 0x54, 0x80, 0x13, 0x13, 0x13, 0x54, 0x1F);
            Put(image, 0x0600, 0x78, 0x10, 0xE6, 0x08, 0xF6, 0x09, 0xDF, 0x07, 0x00);
            Put(image, 0x0700, 0x00, 0x00, 0x26, 0x05, 0x00, 0x05, 0x26, 0x06, 0x90, 0x11, 0x22, 0x33, 0x44,
                0x00, 0x08, 0x04, 0x00, 0x04, 0x08, 0x04, 0x26, 0x55, 0x66, 0x77, 0x88, 0x20, 0x03, 0x99);
            // TCON code, then its four LVDS bytes.
            Put(image, 0x0200, 0x8B, 0x78, 0x04, 0x01, 0x46, 0x00, 0x09, 0x01, 0x8C, 0x00, 0x1C, 0x10, 0x20, 0x30, 0x40);
            // No signal: the LCALL 0x0780 two bytes past the register writes.
            Put(image, 0x0300, 0x08, 0x01, 0x02, 0x09, 0x03, 0x04, 0x0A, 0x05, 0x06, 0x0B, 0x07, 0x08, 0x0C, 0x09, 0x0A,
                0x0D, 0x00, 0x00, 0xE4, 0xF0, 0x12, 0x07, 0x80);
            // Input popups: the code at 0x0400, and an ACALL to it before its register loads.
            Put(image, 0x0400, 0x7F, 0x20, 0x12, 0x05, 0x00, 0x7B, 0x01, 0x7D, 0x05, 0x7F, 0x06, 0x02, 0x05, 0x10);
            // This ACALL 0x0400 is the call the save test clears when the VGA/DVI popup is hidden.
            Put(image, 0x0420, 0x91, 0x00, 0x7B, 0x01, 0x7A, 0x02, 0x79, 0x03, 0x7F, 0x04, 0x7E, 0x01);
            // Auto adjust: CALL, MOV R5, MOV R4, MOV R7, LCALL 0x05A0, whose code starts with MOV R6.
            Put(image, 0x0500, 0x12, 0x05, 0x80, 0x7D, 0x01, 0x7C, 0x02, 0x7F, 0x03, 0x12, 0x05, 0xA0, 0xE4);
            Put(image, 0x05A0, 0x7E, 0x01, 0x22);
            // DPLL current: ORL A,#80h; MOV dir,A; MOV ...
            Put(image, 0x0800, 0x44, 0x80, 0xF5, 0xE3, 0x75);
            // Two EDID copies, at 0x1000 and 0x1080. Save writes EdidBlocks over both.
            Put(image, 0x1000, Edid(0x10).Select(b => (int)b).ToArray());
            Put(image, 0x1080, Edid(0x10).Select(b => (int)b).ToArray());
            return image;
        }

        /// <summary>
        /// The XML names the banks by bare file name, and they load from beside it. A null bank1
        /// leaves out both the .bn1 file and its element.
        /// </summary>
        private string WriteSet(string name, string device, int softwareFamily, byte[] bank0, byte[] bank1)
        {
            File.WriteAllBytes(PathOf(name + ".bn0"), bank0);
            string bank1Xml = "";
            if (bank1 != null)
            {
                File.WriteAllBytes(PathOf(name + ".bn1"), bank1);
                bank1Xml = string.Format("<Bank1Image><FileName>{0}.bn1</FileName></Bank1Image>", name);
            }
            File.WriteAllText(PathOf(name + ".xml"), string.Format(
                "<RTDIspSet><Device>{0}</Device><Bank0Image><FileName>{1}.bn0</FileName></Bank0Image>{2}<SoftwareFamily>{3}</SoftwareFamily></RTDIspSet>",
                device, name, bank1Xml, softwareFamily));
            return PathOf(name + ".xml");
        }

        [Fact]
        public void SetSavedUnderANewNameLoadsAgainWithTheSameBanks()
        {
            // Both banks take the RTD2120 sizes. SetupEditor returns false for this set.
            byte[] bank0 = Target.Image(64 * 1024, 6);
            byte[] bank1 = Target.Image(32 * 1024, 7);
            EVVEFENSet set = new EVVEFENSet();
            set.LoadXml(WriteSet("panel", "RTD2120", 0, bank0, bank1));
            Assert.True(set.CanProgram);
            Assert.False(set.SetupEditor());

            // SaveXmlAs writes the banks beside the new XML under its base name. The reloaded set
            // takes its name and bank file name from there.
            set.SaveXmlAs(PathOf("foo.xml"));
            Assert.Equal(bank0, File.ReadAllBytes(PathOf("foo.bn0")));
            Assert.Equal(bank1, File.ReadAllBytes(PathOf("foo.bn1")));

            EVVEFENSet again = new EVVEFENSet();
            again.LoadXml(PathOf("foo.xml"));
            Assert.Equal("foo", again.SetName);
            Assert.Equal("foo.bn0", again.Bank0Filename);
            Assert.Equal(bank0, again.Bank0Image);
            Assert.Equal(bank1, again.Bank1Image);
        }

        [Fact]
        public void SetWithoutABank1SavesAndSavesAs()
        {
            byte[] bank0 = Target.Image(1024, 10);
            EVVEFENSet set = new EVVEFENSet();
            // No Bank1Image element, so neither save may create a .bn1, and the reloaded
            // Bank1Filename stays null.
            set.LoadXml(WriteSet("panel", "RTD2660", 0, bank0, null));
            set.SaveXml();
            set.SaveXmlAs(PathOf("foo.xml"));
            Assert.False(File.Exists(PathOf("foo.bn1")));

            EVVEFENSet again = new EVVEFENSet();
            again.LoadXml(PathOf("foo.xml"));
            Assert.Equal(bank0, again.Bank0Image);
            Assert.Null(again.Bank1Filename);
        }

        [Fact]
        public void BankLoadErrorsComeOutAsTheirMessages()
        {
            File.WriteAllBytes(PathOf("short.bn0"), new byte[1024]);
            EVVEFENSet set = new EVVEFENSet();
            // Before Device is set, a 1024-byte bank 0 is refused with the 65536-byte message.
            Assert.Equal("File is wrong length (should be 65536 bytes)", Assert.ThrowsAny<Exception>(() => set.LoadBank0(PathOf("short.bn0"))).Message);
            Assert.Equal("No such file", Assert.ThrowsAny<Exception>(() => set.LoadBank0(PathOf("missing.bn0"))).Message);

            // After switching to RTD2660, the same 1024-byte file loads as bank 0, but any bank 1
            // is refused.
            set.Device = Device.RTD2660;
            set.LoadBank0(PathOf("short.bn0"));
            Assert.Equal("RTD2660 does not support Bank 1", Assert.ThrowsAny<Exception>(() => set.LoadBank1(PathOf("short.bn0"))).Message);
        }

        [Fact]
        public void EditorFindsTheBlocksAndSaveWritesTheEdits()
        {
            byte[] image = FirmwareImage();
            EVVEFENFirmwareEditor editor = new EVVEFENFirmwareEditor();
            // Load succeeds here with null as its second argument. The table at 0x0700 then gives
            // an active start of 48 and a width of 1280.
            Assert.True(editor.Load(image, null));
            Assert.Equal(48, editor.HorizontalActiveStart);
            Assert.Equal(1280, editor.HorizontalActive);

            editor.HorizontalActiveStart = 58;
            editor.HorizontalActiveEnd = 1348;
            editor.HorizontalTotal = 1688;
            editor.HorizontalSyncEnd = 0x22;
            editor.VerticalActiveStart = 0x10;
            editor.VerticalActiveEnd = 0x410;
            editor.VerticalTotal = 0x42A;
            editor.VerticalSyncEnd = 0x05;
            editor.Is18Bit = true;
            editor.IsDualPort = true;
            editor.IsLvdsFpDlinkMapping = true;
            editor.ShowVgaDviPopup = false;
            editor.ShowNoSignalPopup = false;
            editor.OverrideDPllCrnt = true;
            editor.DPLL_CRNT = 0x2A;
            editor.EdidBlocks = Edid(0x40);
            // 60 × VerticalTotal × HorizontalTotal / 2 = 60 × 1066 × 1688 / 2 = 53,982,240.
            Assert.Equal(60 * 0x42A * 1688 / 2, editor.DclkFrequency);

            byte[] saved = editor.Save();
            // The table takes the new timings. Bytes that no edit covers, such as 0x11 to 0x44,
            // 0x55 to 0x88 and 0x99, stay as loaded.
            Assert.Equal(new byte[] { 0x88, 0x00, 0x30, 0x05, 0x0A, 0x05, 0x3A, 0x06, 0x94, 0x11, 0x22, 0x33, 0x44,
                0x00, 0x10, 0x04, 0x00, 0x04, 0x10, 0x04, 0x2A, 0x55, 0x66, 0x77, 0x88, 0x22, 0x05, 0x99 }, saved.Skip(0x700).Take(28));
            // Of the four LVDS bytes after the TCON code, only the second changes (0x20 to 0x21)
            // under these flag settings.
            Assert.Equal(new byte[] { 0x10, 0x21, 0x30, 0x40 }, saved.Skip(0x20B).Take(4));
            // Hiding the VGA/DVI popup turns the ACALL into two 0x00 bytes and leaves the MOV
            // after it.
            Assert.Equal(new byte[] { 0x00, 0x00, 0x7B }, saved.Skip(0x420).Take(3));
            // Hiding the no-signal popup turns the LCALL 0x0780 into three 0x00 bytes.
            Assert.Equal(new byte[] { 0x00, 0x00, 0x00 }, saved.Skip(0x314).Take(3));
            // No auto-adjust property changed, so the LCALL 0x05A0 stays as found.
            Assert.Equal(new byte[] { 0x12, 0x05, 0xA0 }, saved.Skip(0x509).Take(3));
            // The DPLL override replaces ORL A,#80h with MOV A,#2Ah, the DPLL_CRNT value, and
            // keeps the MOV dir,A after it.
            Assert.Equal(new byte[] { 0x74, 0x2A, 0xF5 }, saved.Skip(0x800).Take(3));
            Assert.Equal(Edid(0x40), saved.Skip(0x1000).Take(128));
            Assert.Equal(Edid(0x40), saved.Skip(0x1080).Take(128));

            // The later setter changes the array returned by Save, so that array is the editor's
            // working image.
            editor.ShowVgaDviPopup = true;
            Assert.Equal(new byte[] { 0x91, 0x00 }, saved.Skip(0x420).Take(2));
        }

        [Fact]
        public void EditorRefusesAnImageWithAPatternTwice()
        {
            byte[] image = FirmwareImage();
            // A second copy of the DPLL pattern makes Load fail, so each pattern must match
            // exactly once.
            Put(image, 0x0900, 0x44, 0x80, 0xF5, 0xE3, 0x75);
            Assert.False(new EVVEFENFirmwareEditor().Load(image, null));
        }

        [Fact]
        public void SetKeepsTheEditorsChangesAndItsFindingsForTheNextLoad()
        {
            EVVEFENSet set = new EVVEFENSet();
            string xml = WriteSet("panel", "RTD2120", 1, FirmwareImage(), Target.Image(32 * 1024, 8));
            set.LoadXml(xml);
            Assert.True(set.SetupEditor());
            Assert.True(set.CanEdit);
            set.Editor.HorizontalTotal = 1688;
            set.Editor.ShowNoSignalPopup = false;
            // SaveXml writes the edited bank 0 back, which the reload shows as 0x06 0x94 at 0x0707
            // for HorizontalTotal 1688.
            set.SaveXml();

            // With the call gone a search would fail, so the second load must use the saved meta.
            EVVEFENSet again = new EVVEFENSet();
            again.LoadXml(xml);
            Assert.Equal(new byte[] { 0x06, 0x94 }, again.Bank0Image.Skip(0x707).Take(2));
            Assert.True(again.SetupEditor());
            // The reloaded editor reports the popup hidden. Turning it on again restores the LCALL
            // 0x0780.
            Assert.False(again.Editor.ShowNoSignalPopup);
            again.Editor.ShowNoSignalPopup = true;
            Assert.Equal(new byte[] { 0x12, 0x07, 0x80 }, again.Editor.Save().Skip(0x314).Take(3));
        }

        [Fact]
        public void PhoenixEdidTextRoundTripsAndBadFilesAreRefused()
        {
            byte[] edid = Target.Image(128, 9);
            PhoenixEdidEditorFormat.Save(PathOf("edid.txt"), edid);
            Assert.Equal(edid, PhoenixEdidEditorFormat.Load(PathOf("edid.txt")));

            string[] lines = File.ReadAllLines(PathOf("edid.txt"));
            // Dropping the first line fails the format check, and appending a copy of the fourth
            // line exceeds the line count Load accepts.
            File.WriteAllLines(PathOf("headless.txt"), lines.Skip(1));
            Assert.Equal("File doesn't appear to be valid Phoenix EDID Designer format",
                Assert.ThrowsAny<Exception>(() => PhoenixEdidEditorFormat.Load(PathOf("headless.txt"))).Message);
            File.WriteAllLines(PathOf("long.txt"), lines.Concat(new[] { lines[3] }));
            Assert.Equal("Too many lines in source file!",
                Assert.ThrowsAny<Exception>(() => PhoenixEdidEditorFormat.Load(PathOf("long.txt"))).Message);
        }
    }
}
