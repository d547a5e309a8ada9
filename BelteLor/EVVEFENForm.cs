/*
 * Windows Forms main window that finds an I2C programmer, builds a chip-specific ISP object on top
 * of it, and drives read, reset, erase and program on the target. The Load handler and USB
 * attach/remove events run CheckProgrammer, which keeps one interface in _i2cInt for the
 * programmer type in Configuration. InitialiseProgrammer wraps that interface in an RTD2120 or
 * RTD2660 object chosen by the radio buttons, and UpdateControls enables actions from the result.
 * Firmware images go into _set from file dialogs or an XML set. Program and Read start work whose
 * events may come from another thread; the handlers marshal to the UI thread and clear
 * _operationInProgress, which locks the controls meanwhile.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IxneTec;
using System.IO;
using System.Diagnostics;
using CyUSB;
using BelteLor.ISP;

namespace BelteLor
{
    public partial class EVVEFENForm : Form
    {
        /// <summary>
        /// Created in the Load handler. The EvvefenUsb branch of CheckProgrammer looks devices up
        /// by ID in this list, and its attach and remove events re-run CheckProgrammer.
        /// </summary>
        private USBDeviceList _usbDevices;
        /// <summary>
        /// Current programmer interface, or null when none is connected. The form owns it: every
        /// path that replaces or drops it disposes the old one first.
        /// </summary>
        private II2CInterface _i2cInt;
        /// <summary>
        /// ISP object for the selected chip, built over _i2cInt by InitialiseProgrammer.
        /// UpdateControls treats null as "no programmer detected" and greys out all target actions.
        /// </summary>
        private EVVEFENIsp _rIsp;
        /// <summary>
        /// Holds the device type, the loaded bank images and their filenames; its CanProgram
        /// decides whether Program can be enabled.
        /// </summary>
        private EVVEFENSet _set;
        /// <summary>
        /// Lines appended to txtOutput since it was last cleared; Log empties the box once this
        /// reaches 10000.
        /// </summary>
        private int _logLines = 0;
        /// <summary>
        /// Read from the ISP's memory-device callback before that callback switches threads, so
        /// volatile keeps each read current. True from the start of Program or Read until the
        /// complete or error handler runs.
        /// </summary>
        private volatile bool _operationInProgress = false;
        /// <summary>
        /// Last bank 0 path, from the open dialog or an XML set; LoadBlock0(null) reloads from it.
        /// </summary>
        private string _bank0Path;
        /// <summary>
        /// Last bank 1 path, used the same way by LoadBlock1(null).
        /// </summary>
        private string _bank1Path;

        public EVVEFENForm()
        {
            InitializeComponent();
            // Must exist before Load runs, because SetDevice and UpdateControls read it.
            _set = new EVVEFENSet();
        }

        #region Events
        private void EVVEFENForm_Load(object sender, EventArgs e)
        {
            // The list has to exist before CheckProgrammer, which indexes it in the EvvefenUsb
            // branch.
            _usbDevices = new CyUSB.USBDeviceList(CyConst.DEVICES_CYUSB);
            _usbDevices.DeviceAttached += new EventHandler(USBDevices_DeviceAttached);
            _usbDevices.DeviceRemoved += new EventHandler(USBDevices_DeviceRemoved);
            CheckProgrammer();

            // If Configuration.Device is RTD2660, unchecking RTD2120 fires its CheckedChanged,
            // which saves the device and rebuilds _rIsp as RTD2660. If it is RTD2120, that button
            // is already checked, so no event fires and the _rIsp built by CheckProgrammer stays.
            SetDevice(Configuration.Device);
            // Assigning Checked fires chkReload_CheckedChanged only if the value changes; that
            // writes the same value back to the configuration.
            chkReload.Checked = Configuration.ReloadFilesBeforeProgram;
        }

        /// <summary>
        /// While an operation runs, Abort is called so the work stops with the window. _rIsp is set
        /// then, because operations only start through it.
        /// </summary>
        private void EVVEFENForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_operationInProgress)
            {
                _rIsp.Abort();
            }
        }

        /// <summary>
        /// Any device removal re-runs full detection; CheckProgrammer decides whether the
        /// programmer is still there.
        /// </summary>
        private void USBDevices_DeviceRemoved(object sender, EventArgs e)
        {
            CheckProgrammer();
        }

        private void USBDevices_DeviceAttached(object sender, EventArgs e)
        {
            CheckProgrammer();
        }

        /// <summary>
        /// Picks the programmer kind from Configuration and makes _i2cInt and _rIsp match what is
        /// connected. Any exception is logged and not rethrown, because the callers are UI and USB
        /// event handlers.
        /// </summary>
        private void CheckProgrammer()
        {
            // Does nothing while an operation runs, so the interface in use is never disposed
            // under it.
            if (_operationInProgress) return;

            try
            {
                if (Configuration.ProgrammerType == ProgrammerType.EvvefenUsb)
                {
                    // An interface of a different kind is left over from an earlier programmer
                    // type setting.
                    if (_i2cInt != null && !(_i2cInt is ROVAUSBInterface))
                    {
                        // For some reason we have a different type of dongle - dispose and start again
                        _i2cInt.Dispose();
                        _i2cInt = null;
                    }

                    // The indexer looks up this vendor/product pair; the result is null when no
                    // such device is present.
                    CyUSBDevice uninit = _usbDevices[0x0618, 0x1004] as CyUSBDevice;
                    if (uninit != null)
                    {
                        // Got a live one! Download firmware and initialise
                        Log(false, String.Format("Uninitialised EVVEFEN USB-TOOLS programmer found (USB {0:X4}:{1:X4})", 0x0618, 0x1004));
                        Log(false, "Downloading firmware...");
                        // After downloading firmware, this call builds no interface; a connection
                        // is made only through the second ID below.
                        ROVAUSBInterface.DownloadFirmware(uninit, "EVVEFENDongleFirmware.hex");
                        Log(false, "Done");
                    }
                    // When this ID is present, a new interface and ISP object are built on every
                    // call, even if one already existed.
                    CyUSBDevice init = _usbDevices[0x04B4, 0xDE01] as CyUSBDevice;
                    if (init != null)
                    {
                        // Correct device, now connect to the hardware. The interface it replaces is
                        // released.
                        if (_i2cInt != null) _i2cInt.Dispose();
                        _i2cInt = new ROVAUSBInterface(init);
                        InitialiseProgrammer();
                        Log(false, String.Format("Running EVVEFEN USB-TOOLS programmer found (USB {0:X4}:{1:X4})", 0x04B4, 0xDE01));
                    }
                    // _rIsp is cleared only when neither ID is present, so the buttons grey out
                    // once the dongle is unplugged. Its interface is released with it.
                    if (uninit == null && init == null)
                    {
                        if (_i2cInt != null) _i2cInt.Dispose();
                        _i2cInt = null;
                        _rIsp = null;
                        Log(false, "No devices connected");
                        UpdateControls();
                    }
                }
                else if (Configuration.ProgrammerType == ProgrammerType.FTDI)
                {
                    if (_i2cInt != null && !(_i2cInt is FTDIUSBInterface))
                    {
                        // For some reason we have a different type of dongle - dispose and start again
                        _i2cInt.Dispose();
                        _i2cInt = null;
                    }

                    // Read fresh on every call, so changes made in the Settings dialog apply when
                    // its handler calls back here.
                    uint locationId = Configuration.FtdiLocationId;
                    uint speed = Configuration.FtdiClockSpeed;

                    // An existing FTDI interface is kept only if it still answers Ping and its
                    // location and clock match the configuration; otherwise it is dropped and
                    // rebuilt below.
                    if (_i2cInt != null)
                    {
                        FTDIUSBInterface ftdi = (FTDIUSBInterface)_i2cInt;
                        if (!ftdi.Ping())
                        {
                            _i2cInt.Dispose();
                            _i2cInt = null;
                        }
                        else if (ftdi.LocationId != locationId || ftdi.ClockSpeed != speed)
                        {
                            // LocationID or clock speed changed, so reconnect
                            _i2cInt.Dispose();
                            _i2cInt = null;
                        }
                    }

                    if (_i2cInt == null)
                    {
                        // The inner try keeps a failed open local: it is logged and _i2cInt ends
                        // up null.
                        try
                        {
                            FTDIUSBInterface ftdi = new FTDIUSBInterface(locationId, speed);
                            _i2cInt = ftdi;
                            InitialiseProgrammer();
                            // ClockSpeed is in Hz and is shown in KHz; for example, 400000 is
                            // shown as 400KHz.
                            Log(false, String.Format("Using FTDI USB programmer {0} with clockspeed {1}KHz", ftdi.DescriptiveName, ftdi.ClockSpeed / 1000.0));
                        }
                        catch (Exception ex)
                        {
                            if (_i2cInt != null)
                            {
                                _i2cInt.Dispose();
                                _i2cInt = null;
                            }
                            Log(true, ex.ToString());
                        }
                    }
                }
                else
                {
                    // Parallel programmer
                    if (_i2cInt != null && !(_i2cInt is ParallelInterface))
                    {
                        // For some reason we have a different type of dongle - dispose and start again
                        _i2cInt.Dispose();
                        _i2cInt = null;
                    }

                    ushort baseAddr = Configuration.ParallelBaseAddress;
                    uint speed = Configuration.ParallelSpeed;
                    // A new parallel interface is built on every call and replaces the one before.
                    // Init() returning false means the driver did not load.
                    ParallelInterface p = new ParallelInterface(baseAddr, speed);
                    if (p.Init())
                    {
                        if (_i2cInt != null) _i2cInt.Dispose();
                        _i2cInt = p;
                        InitialiseProgrammer();
                        // The speed setting is shown as a percentage: a speed of 4 shows as 50%,
                        // and 9 shows as 100%.
                        Log(false, String.Format("Using parallel port programmer at I/O addr 0x{0:X}. Speed = {1}%", baseAddr, (speed + 1) * 10));
                    }
                    else
                    {
                        // The new object is released; _i2cInt keeps whatever it held, but clearing
                        // _rIsp greys out the target actions.
                        p.Dispose();
                        _rIsp = null;
                        Log(true, "Failed to load driver for parallel programmer");
                        UpdateControls();
                    }
                }
            }
            catch (Exception se)
            {
                Log(true, se.ToString());
            }
        }

        /// <summary>
        /// ISP events can be raised from a worker thread. BeginInvoke queues this same method on
        /// the UI thread without blocking the worker, and there InvokeRequired is false, so the
        /// message is logged.
        /// </summary>
        private void _rIsp_OnLog(object sender, string message)
        {
            if (InvokeRequired)
            {
                // We're not in the UI thread, so we need to call BeginInvoke
                BeginInvoke(new ProgramErrorEventHandler(_rIsp_OnLog), new object[] { sender, message });
                return;
            }

            Log(false, message);
        }
        /// <summary>
        /// An error ends the operation: the flag is cleared and the controls unlock.
        /// </summary>
        private void _rIsp_OnProgramError(object sender, string error)
        {
            if (InvokeRequired)
            {
                // We're not in the UI thread, so we need to call BeginInvoke
                BeginInvoke(new ProgramErrorEventHandler(_rIsp_OnProgramError), new object[] { sender, error });
                return;
            }

            Log(true, error);
            _operationInProgress = false;
            UpdateControls();
        }

        /// <summary>
        /// A successful finish also clears the flag and unlocks the controls; this and the error
        /// handler are the only places that clear it.
        /// </summary>
        private void _rIsp_OnProgramComplete(object sender)
        {
            if (InvokeRequired)
            {
                // We're not in the UI thread, so we need to call BeginInvoke
                BeginInvoke(new ProgramCompleteEventHandler(_rIsp_OnProgramComplete), new object[] { sender });
                return;
            }

            Log(false, "Success");
            _operationInProgress = false;
            UpdateControls();
        }

        private void _rIsp_OnStartBank(object sender, int bank)
        {
            if (InvokeRequired)
            {
                // We're not in the UI thread, so we need to call BeginInvoke
                BeginInvoke(new StartBankEventHandler(_rIsp_OnStartBank), new object[] { sender, bank });
                return;
            }

            Log(false, string.Format("Programming bank {0}...", bank));
        }

        /// <summary>
        /// For example, bank 3, of 16 and write true log "Wrote block 3/16".
        /// </summary>
        private void _rIsp_OnCompletedBlock(object sender, int bank, int of, bool write)
        {
            if (InvokeRequired)
            {
                // We're not in the UI thread, so we need to call BeginInvoke
                BeginInvoke(new CompletedBlockEventHandler(_rIsp_OnCompletedBlock), new object[] { sender, bank, of, write });
                return;
            }

            Log(false, string.Format("{0} block {1}/{2}", write ? "Wrote" : "Read", bank, of));
        }

        /// <summary>
        /// Runs before the thread switch, so Usable is set on the device object while the raising
        /// code is still waiting on this call. For example, a 262144-byte bank 0 image and a device
        /// Size of 131072 mark the device unusable. The check applies only during an operation with
        /// bank 0 loaded.
        /// </summary>
        private void _rIsp_OnDetectMemoryDevice(object sender, EVVEFENMemDevice memDevice)
        {
            if (_operationInProgress && _set.Bank0Filename != null && _set.Bank0Image.Length > memDevice.Size)
            {
                // This device is too small to store the data
                memDevice.Usable = false;
            }

            if (InvokeRequired)
            {
                // We're not in the UI thread, so we need to call BeginInvoke
                BeginInvoke(new MemoryDeviceDetectedHandler(_rIsp_OnDetectMemoryDevice), new object[] { sender, memDevice });
                return;
            }

            Log(false, string.Format("Detected memory device: {0}", memDevice.Type));
        }

        /// <summary>
        /// Appends to txtOutput, so it has to run on the UI thread; that is why the ISP handlers
        /// marshal before calling it.
        /// </summary>
        private void Log(bool error, string message)
        {
            // The box is emptied before the next append, so it holds at most 10000 lines.
            if (_logLines >= 10000)
            {
                txtOutput.Text = "";
                _logLines = 0;
            }
            if (error)
            {
                txtOutput.AppendText(String.Format("Error: {0}\r\n", message));
            }
            else
            {
                txtOutput.AppendText(String.Format("Info: {0}\r\n", message));
            }
            _logLines++;
        }
        #endregion

        /// <summary>
        /// Runs synchronously on the UI thread without setting the operation flag; failures are
        /// only logged. The button is enabled only when _rIsp is set.
        /// </summary>
        private void btnReset_Click(object sender, EventArgs e)
        {
            try
            {
                Log(false, "Attempting reset...");
                _rIsp.Reset();
                Log(false, "Success");
            }
            catch (Exception er)
            {
                Log(true, er.ToString());
            }
        }

        /// <summary>
        /// Same pattern as reset; the window does not respond until Erase returns.
        /// </summary>
        private void btnErase_Click(object sender, EventArgs e)
        {
            try
            {
                Log(false, "Attempting erase...");
                _rIsp.Erase();
                Log(false, "Success");
            }
            catch (Exception er)
            {
                Log(true, er.ToString());
            }
        }

        private void btnProgram_Click(object sender, EventArgs e)
        {
            // Any state other than Unchecked, including Indeterminate, counts as on.
            if (chkReload.CheckState != CheckState.Unchecked)
            {
                // Reload files before attempting programming
                bool ok = LoadBlock0(null);
                if (ok)
                {
                    // Bank 1 is reloaded only for RTD2120; RTD2660 programs from bank 0 alone.
                    if (_set.Device == Device.RTD2120)
                    {
                        ok = LoadBlock1(null);
                    }
                }
                // LoadBlock0/1 have already shown their own error; nothing is sent to the target
                // after a failed reload.
                if (!ok)
                {
                    MessageBox.Show("Failed to reload image", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            Log(false, "Attempting program...");
            // The flag is set before Program starts the work, so that the worker's memory device
            // check sees it. From here on, CheckProgrammer does nothing and the controls stay
            // locked until a complete or error event arrives.
            _operationInProgress = true;
            // Bank 1 can be null for RTD2660
            _rIsp.Program(_set.Bank0Image, _set.Bank1Image);
            UpdateControls();
        }

        /// <summary>
        /// Works out every enabled state and label from the current state, so it is safe to call
        /// after any change. Target actions need _rIsp and no running operation; Program also needs
        /// CanProgram; file, device and settings controls lock during an operation.
        /// </summary>
        private void UpdateControls()
        {
            bool detected = (_rIsp != null);
            bool deviceIsRtd2660 = (_set.Device == Device.RTD2660);
            bool canProgram = _set.CanProgram;
            // One snapshot of the volatile flag, so the whole method decides from the same value.
            bool operationInProgress = _operationInProgress;
            bool haveBlock0 = (_set.Bank0Filename != null);
            bool haveBlock1 = (_set.Bank1Filename != null);

            if (detected && !operationInProgress)
            {
                btnErase.Enabled = true;
                btnReset.Enabled = true;

                // Reading the target is offered only for RTD2660.
                if (deviceIsRtd2660)
                {
                    btnRead.Enabled = true;
                    readTargetToolStripMenuItem.Enabled = true;
                }
                else
                {
                    btnRead.Enabled = false;
                    readTargetToolStripMenuItem.Enabled = false;
                }
                
                resetTargetToolStripMenuItem.Enabled = true;
                eraseTargetToolStripMenuItem.Enabled = true;
                edidReaderToolStripMenuItem.Enabled = true;
            }
            else
            {
                btnErase.Enabled = false;
                btnReset.Enabled = false;
                btnRead.Enabled = false;
                readTargetToolStripMenuItem.Enabled = false;
                resetTargetToolStripMenuItem.Enabled = false;
                eraseTargetToolStripMenuItem.Enabled = false;
                edidReaderToolStripMenuItem.Enabled = false;
            }
            if (detected && canProgram && !operationInProgress)
            {
                btnProgram.Enabled = true;
                programTargetToolStripMenuItem.Enabled = true;
            }
            else
            {
                btnProgram.Enabled = false;
                programTargetToolStripMenuItem.Enabled = false;
            }
            if (operationInProgress)
            {
                grpDevice.Enabled = false;
                btnOpenXml.Enabled = false;
                btnOpenBank0.Enabled = false;
                openXMLToolStripMenuItem.Enabled = false;
                openBank0ToolStripMenuItem.Enabled = false;
                settingsToolStripMenuItem.Enabled = false;
            }
            else
            {
                grpDevice.Enabled = true;
                btnOpenXml.Enabled = true;
                btnOpenBank0.Enabled = true;
                openXMLToolStripMenuItem.Enabled = true;
                openBank0ToolStripMenuItem.Enabled = true;
                settingsToolStripMenuItem.Enabled = true;
            }
            // The bank 1 opener is enabled only for RTD2120 with no operation running.
            if (deviceIsRtd2660 && !operationInProgress)
            {
                btnOpenBank1.Enabled = false;
                openBank1ToolStripMenuItem.Enabled = false;
            }
            else if (operationInProgress)
            {
                btnOpenBank1.Enabled = false;
                openBank1ToolStripMenuItem.Enabled = false;
            }
            else
            {
                btnOpenBank1.Enabled = true;
                openBank1ToolStripMenuItem.Enabled = true;
            }

            if (deviceIsRtd2660)
            {
                lblBlock1.Enabled = false;
            }
            else
            {
                lblBlock1.Enabled = true;
            }

            // The Action menu is enabled when any of its reset, erase or program items is.
            if (resetTargetToolStripMenuItem.Enabled || eraseTargetToolStripMenuItem.Enabled || programTargetToolStripMenuItem.Enabled)
            {
                actionToolStripMenuItem.Enabled = true;
            }
            else actionToolStripMenuItem.Enabled = false;

            if (edidReaderToolStripMenuItem.Enabled || settingsToolStripMenuItem.Enabled)
            {
                toolsToolStripMenuItem.Enabled = true;
            }
            else toolsToolStripMenuItem.Enabled = false;

            if (haveBlock0)
            {
                #region Set Label 0

                lblBlock0.Text = string.Format("Bank 0: {0}", _set.Bank0Filename);

                #endregion
            }
            else
            {
                #region Clear Label 0

                lblBlock0.Text = "No firmware bank 0 loaded";

                #endregion
            }
            if (haveBlock1)
            {
                #region Set Label 1

                // For RTD2660 the label reads "N/A" whether or not a bank 1 filename is set.
                if (deviceIsRtd2660)
                {
                    lblBlock1.Text = "N/A";
                }
                else
                {
                    lblBlock1.Text = string.Format("Bank 1: {0}", _set.Bank1Filename);
                }
                #endregion
            }
            else
            {
                #region Clear Label 1

                if (deviceIsRtd2660)
                {
                    lblBlock1.Text = "N/A";
                }
                else
                {
                    lblBlock1.Text = "No firmware bank 1 loaded";
                }
                #endregion
            }
        }

        #region Bank 0 and 1
        /// <summary>
        /// The folder is remembered and saved before the load, so a file that fails to load still
        /// updates it.
        /// </summary>
        private void btnOpenBank0_Click(object sender, EventArgs e)
        {
            openFileDialog.InitialDirectory = Configuration.BinOpenDirectory;
            openFileDialog.Title = "Open bank 0 firmware file";
            openFileDialog.FileName = "";
            openFileDialog.Filter = "Bank 0 files (*.bn0)|*.bn0|BIN files (*.bin)|*.bin";

            // FilterIndex is 1-based: RTD2120 defaults to the .bn0 filter and RTD2660 to .bin.
            if (_set.Device == Device.RTD2120) openFileDialog.FilterIndex = 1;
            else openFileDialog.FilterIndex = 2;


            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                Configuration.BinOpenDirectory = Path.GetDirectoryName(openFileDialog.FileName);
                Configuration.Save();
                LoadBlock0(openFileDialog.FileName);
            }
        }

        private void btnOpenBank1_Click(object sender, EventArgs e)
        {
            openFileDialog.InitialDirectory = Configuration.BinOpenDirectory;
            openFileDialog.Title = "Open bank 1 firmware file";
            openFileDialog.FileName = "";
            openFileDialog.Filter = "Bank 1 files (*.bn1)|*.bn1|BIN files (*.bin)|*.bin";
            openFileDialog.FilterIndex = 1;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                Configuration.BinOpenDirectory = Path.GetDirectoryName(openFileDialog.FileName);
                Configuration.Save();
                LoadBlock1(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// A non-null name loads that file and becomes the remembered path; null reloads the
        /// remembered path. On failure it shows a message and returns false; the controls are
        /// refreshed either way.
        /// </summary>
        private bool LoadBlock0(string fileName)
        {
            string fName = fileName ?? _bank0Path;
            if (fileName != null) _bank0Path = fileName;

            bool ret = true;
            try
            {
                _set.LoadBank0(fName);
            }
            catch (Exception e)
            {
                ret = false;
                MessageBox.Show(string.Format("Error opening {0} ({1})", fName, e.Message), "Error opening file", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            UpdateControls();

            return ret;
        }
        private bool LoadBlock1(string fileName)
        {
            string fName = fileName ?? _bank1Path;
            if (fileName != null) _bank1Path = fileName;

            bool ret = true;

            try
            {
                _set.LoadBank1(fName);
            }
            catch (Exception e)
            {
                ret = false;
                MessageBox.Show(String.Format("Error opening {0} ({1})", fName, e.Message), "Error opening file", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            UpdateControls();

            return ret;
        }
        #endregion

        /// <summary>
        /// Failures from the dialog or from LoadXml end up in this catch and are reported with the
        /// chosen filename.
        /// </summary>
        private void btnOpenXml_Click(object sender, EventArgs e)
        {
            try
            {
                openFileDialog.InitialDirectory = Configuration.XmlOpenDirectory;
                openFileDialog.Title = "Open XML file";
                openFileDialog.FileName = "";
                openFileDialog.Filter = "XML files (*.xml)|*.xml";

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    Configuration.XmlOpenDirectory = Path.GetDirectoryName(openFileDialog.FileName);
                    Configuration.Save();
                    LoadXml(openFileDialog.FileName);
                }
            }
            catch (Exception er)
            {
                MessageBox.Show(String.Format("Error opening {0} ({1})", openFileDialog.FileName, er.Message), "Error opening file", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Changing chkRtd2120's state fires its CheckedChanged, which saves the device and
        /// rebuilds _rIsp. If the button is already in the requested state, nothing is rebuilt and
        /// only _set and the controls are updated.
        /// </summary>
        private void SetDevice(Device dev)
        {
            if (dev == Device.RTD2120)
            {
                chkRtd2120.Checked = true;
                chkRtd2660.Checked = false;
            }
            else
            {
                chkRtd2120.Checked = false;
                chkRtd2660.Checked = true;
            }

            _set.Device = dev;
            UpdateControls();
        }

        #region XML
        /// <summary>
        /// Exceptions from _set.LoadXml propagate to btnOpenXml_Click, and in that case the device
        /// and paths are left unchanged.
        /// </summary>
        private void LoadXml(string fileName)
        {
            // The set file decides the chip type. SetDevice below brings the radio buttons and
            // controls in line with it; the group is locked after it, as SetDevice enables it.
            _set.LoadXml(fileName);

            SetDevice(_set.Device);
            // The lock lasts until the next UpdateControls call, which re-enables the group when
            // no operation is running.
            grpDevice.Enabled = false;

            // Populate firmware file names
            _bank0Path = Path.Combine(_set.SetDirectory, _set.Bank0Filename);
            // Without a bank 1 entry, the earlier _bank1Path is left as it was.
            if (_set.Bank1Filename != null)
                _bank1Path = Path.Combine(_set.SetDirectory, _set.Bank1Filename);
        }
        #endregion

        /// <summary>
        /// The ISP class differs per chip, so a change of device saves the choice and rebuilds
        /// _rIsp.
        /// </summary>
        private void UpdateDeviceType()
        {
            if (chkRtd2120.Checked)
            {
                _set.Device = Device.RTD2120;
            }
            else
            {
                _set.Device = Device.RTD2660;
            }
            
            Configuration.Device = _set.Device;
            Configuration.Save();

            InitialiseProgrammer();
        }

        /// <summary>
        /// Without an interface it only refreshes the controls and leaves _rIsp unchanged.
        /// Otherwise a new ISP object replaces _rIsp, and _set.Device is set again from the radio
        /// button.
        /// </summary>
        private void InitialiseProgrammer()
        {
            if (_i2cInt == null)
            {
                UpdateControls();
                return;
            }

            if (chkRtd2120.Checked)
            {
                _set.Device = Device.RTD2120;
                _rIsp = new RTD2120(_i2cInt);
            }
            else
            {
                _set.Device = Device.RTD2660;
                _rIsp = new RTD2660(_i2cInt);
            }

            // These handlers are attached to every new ISP object; without them progress,
            // completion and errors would not reach the UI, and the operation flag would stay set.
            _rIsp.OnLog += new LogEventHandler(_rIsp_OnLog);
            _rIsp.OnCompletedBlock += new CompletedBlockEventHandler(_rIsp_OnCompletedBlock);
            _rIsp.OnStartBank += new StartBankEventHandler(_rIsp_OnStartBank);
            _rIsp.OnProgramComplete += new ProgramCompleteEventHandler(_rIsp_OnProgramComplete);
            _rIsp.OnOperationError += new ProgramErrorEventHandler(_rIsp_OnProgramError);
            _rIsp.OnDetectMemoryDevice += new MemoryDeviceDetectedHandler(_rIsp_OnDetectMemoryDevice);

            UpdateControls();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            About about = new About();
            about.ShowDialog();
        }

        private void readmeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The path is relative to the current working directory.
            Process.Start("notepad.exe", ".\\README.txt");
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Left empty: the two radio buttons share one container, so checking RTD2660 unchecks
        /// RTD2120, and that button's handler covers both directions.
        /// </summary>
        private void chkRtd2660_CheckedChanged(object sender, System.EventArgs e)
        {
        }

        private void chkRtd2120_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateDeviceType();
        }

        private void chkReload_CheckedChanged(object sender, EventArgs e)
        {
            // Indeterminate counts as on, which matches the test in btnProgram_Click.
            Configuration.ReloadFilesBeforeProgram = (chkReload.CheckState != CheckState.Unchecked);
            Configuration.Save();
        }

        private void edidReaderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Uses the current _rIsp; the menu item is enabled only when it exists and no
            // operation is running.
            EDIDReader er = new EDIDReader(_rIsp);
            er.ShowDialog();
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Settings s = new Settings();
            s.ShowDialog();
            // Re-detects after the modal dialog closes, so a new programmer type, FTDI location or
            // clock, or parallel address takes effect at once.
            CheckProgrammer();
        }

        private void btnRead_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("WARNING: Due to poor performance of the FTDI libMPSSE driver and the Realtek ISP interface not having been optimised for reads, this operation may take several hours to complete.\r\n\r\nRead performance is significantly better (typically minutes) on Parallel and EVVEFEN-USB interfaces.\r\n\r\nAre you sure you wish to continue?","Proceed with read operation",MessageBoxButtons.YesNo,MessageBoxIcon.Warning) == DialogResult.No) return;

            // First of all, ask for a destination for the file
            saveFileDialog.InitialDirectory = Configuration.BinSaveDirectory;
            saveFileDialog.Title = "Save BIN file";
            saveFileDialog.FileName = "";
            saveFileDialog.Filter = "BIN files (*.bin)|*.bin";

            // Cancelling the save dialog returns before the target is touched; accepting it
            // remembers the folder.
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                Configuration.BinSaveDirectory = Path.GetDirectoryName(saveFileDialog.FileName);
                Configuration.Save();
            }
            else return;

            Log(false, "Attempting read...");
            // The read goes to the chosen file; afterwards the flag and controls stay locked until
            // the complete or error event arrives.
            _rIsp.Read(saveFileDialog.FileName);
            _operationInProgress = true;
            UpdateControls();
        }

    }
}
