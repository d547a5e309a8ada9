/*
 * Runs the program against the simulated board, covering Configuration persistence, the CRC-8
 * table, the Settings dialog and programming from the main window. Configuration is static, so the
 * persistence checks write values, save, rerun its initializer and read them back. The main-window
 * tests use ShowMainWindow to set up a parallel-port RTD2660 session and ProgramTarget to press
 * Program and return the log text it adds. Private form methods are reached through Target.Call,
 * and controls through Target.Control by name.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BelteLor;
using BelteLor.ISP;
using IxneTec;
using Xunit;

namespace Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Sets Configuration up again as at the next start.
        /// </summary>
        private static void ReloadConfiguration()
        {
            // Rerunning the static initializer drops every in-memory value, so later assertions
            // see only what Save wrote out.
            typeof(Configuration).TypeInitializer.Invoke(null, null);
        }

        [Fact]
        public void ConfigurationValuesSurviveSave()
        {
            Configuration.Device = Device.RTD2660;
            Configuration.ReloadFilesBeforeProgram = true;
            Configuration.ProgrammerType = ProgrammerType.FTDI;
            Configuration.FtdiLocationId = 0x1234;
            Configuration.FtdiClockSpeed = 400000;
            Configuration.ParallelBaseAddress = 0x278;
            Configuration.ParallelSpeed = 3;
            Configuration.BinOpenDirectory = "/bin-open";
            Configuration.XmlOpenDirectory = "/xml-open";
            Configuration.BinSaveDirectory = "/bin-save";
            // Save must come before the reload, or the reload brings back whatever was stored
            // earlier.
            Configuration.Save();
            ReloadConfiguration();

            Assert.Equal(Device.RTD2660, Configuration.Device);
            Assert.True(Configuration.ReloadFilesBeforeProgram);
            Assert.Equal(ProgrammerType.FTDI, Configuration.ProgrammerType);
            Assert.Equal(0x1234u, Configuration.FtdiLocationId);
            Assert.Equal(400000u, Configuration.FtdiClockSpeed);
            Assert.Equal(0x278, Configuration.ParallelBaseAddress);
            Assert.Equal(3u, Configuration.ParallelSpeed);
            Assert.Equal("/bin-open", Configuration.BinOpenDirectory);
            Assert.Equal("/xml-open", Configuration.XmlOpenDirectory);
            Assert.Equal("/bin-save", Configuration.BinSaveDirectory);
        }

        [Fact]
        public void Crc8MatchesTheChipsEngine()
        {
            // The nine ASCII digits are the usual CRC check input, and 0xF4 is the byte the
            // table-driven Checksum must give for them with this polynomial.
            Assert.Equal(0xF4, new CRC8Calc(CRC8_POLY.CRC8_CCITT).Checksum(Encoding.ASCII.GetBytes("123456789")));
        }

        [Fact]
        public void SettingsOkStoresWhatWasChosen()
        {
            // Starting from another programmer makes choosing FTDI a real change.
            Configuration.ProgrammerType = ProgrammerType.EvvefenUsb;
            using (Settings settings = new Settings())
            {
                // Show raises Load, which fills the adapter list from GetFtdiChannelInfos, so the
                // controls are set only after it.
                settings.Show();
                Target.Control<RadioButton>(settings, "rbFtdi").Checked = true;
                ComboBox adapters = Target.Control<ComboBox>(settings, "cmbFtdiDevice");
                Assert.Equal("Simulated FT232H (FT0BOARD)", adapters.Items[0].ToString());
                adapters.SelectedIndex = 0;
                Target.Control<NumericUpDown>(settings, "numFtdiClock").Value = 200000;
                Target.Control<NumericUpDown>(settings, "numParallelAddress").Value = 0x3BC;
                // Index 4 is the "50%" entry and is stored as ParallelSpeed 4.
                Target.Control<ComboBox>(settings, "cmbParallelSpeed").SelectedIndex = 4;
                Target.Control<Button>(settings, "btnOK").PerformClick();
                Assert.Equal(DialogResult.OK, settings.DialogResult);
            }
            // Reloading proves that btnOK_Click saved the values and did not only set them in
            // memory.
            ReloadConfiguration();

            Assert.Equal(ProgrammerType.FTDI, Configuration.ProgrammerType);
            Assert.Equal(FTDIUSBInterface.GetFtdiChannelInfos()[0].LocId, Configuration.FtdiLocationId);
            Assert.Equal(200000u, Configuration.FtdiClockSpeed);
            Assert.Equal(0x3BC, Configuration.ParallelBaseAddress);
            Assert.Equal(4u, Configuration.ParallelSpeed);
        }

        private static EVVEFENForm ShowMainWindow(bool reload)
        {
            Configuration.ProgrammerType = ProgrammerType.Parallel;
            Configuration.Device = Device.RTD2660;
            Configuration.ReloadFilesBeforeProgram = reload;
            // The form looks for the program's data files in the current directory, as Target.Open
            // does.
            Directory.SetCurrentDirectory(Target.Folder);
            EVVEFENForm form = new EVVEFENForm();
            form.Show();
            // Lets Load and other queued messages run before the test drives the form.
            Application.DoEvents();
            return form;
        }

        private static string ProgramTarget(EVVEFENForm form)
        {
            TextBox log = Target.Control<TextBox>(form, "txtOutput");
            // Only text added after this point is returned, so log lines written while loading
            // cannot satisfy the check.
            int start = log.Text.Length;
            Target.Control<Button>(form, "btnProgram").PerformClick();
            Target.WaitFor(() => log.Text.Contains("Info: Success") || log.Text.Contains("Error: "));
            return log.Text.Substring(start);
        }

        [Fact]
        public void OpeningAnRtd2660SetLoadsItAndProgramReloadsItsFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string set = Path.Combine(folder, "panel.xml");
            // The set names panel.bin without a folder, and it is written beside panel.xml.
            File.WriteAllText(set, "<RTDIspSet><Device>RTD2660</Device><Bank0Image><FileName>panel.bin</FileName></Bank0Image></RTDIspSet>");
            File.WriteAllBytes(Path.Combine(folder, "panel.bin"), Target.Image(1024, 4));
            byte[] changed = Target.Image(1024, 5);
            using (EVVEFENForm form = ShowMainWindow(true))
            {
                Target.Call(form, "LoadXml", set);
                Assert.Equal("Bank 0: panel.bin", Target.Control<Label>(form, "lblBlock0").Text);

                // Rewritten after loading, so with reload on, Program must read the file again and
                // the flash ends up holding the seed 5 bytes, not the seed 4 ones.
                File.WriteAllBytes(Path.Combine(folder, "panel.bin"), changed);
                Assert.Contains("Info: Success", ProgramTarget(form));
            }
            string flash = Path.Combine(folder, "flash.bin");
            // The form is disposed by now, and a fresh parallel interface dumps the flash to
            // flash.bin.
            RTD2660 isp = new RTD2660(Target.Open(ProgrammerType.Parallel));
            Assert.Null(Target.Run(isp, () => isp.Read(flash)));
            // The dump covers the whole flash, so only its first 1024 bytes are compared with the
            // image.
            Assert.Equal(changed, File.ReadAllBytes(flash).Take(1024));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ProgramStopsWhenTheImageIsLargerThanTheFlash()
        {
            string image = Path.GetTempFileName();
            // 524289 bytes, one past 512 KiB, so the image exceeds a flash of that size.
            File.WriteAllBytes(image, new byte[512 * 1024 + 1]);
            using (EVVEFENForm form = ShowMainWindow(false))
            {
                // Loading accepts the oversized file, and the size error appears only when Program
                // runs.
                Assert.True((bool)Target.Call(form, "LoadBlock0", image));
                Assert.Contains("Error: File is too large for memory device", ProgramTarget(form));
            }
            File.Delete(image);
        }
    }
}
