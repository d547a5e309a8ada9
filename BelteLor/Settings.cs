using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BelteLor.ISP;

namespace BelteLor
{
    /// <summary>
    /// Edits the programmer values in Configuration that EVVEFENForm.CheckProgrammer reads. OK
    /// stores and saves them; Cancel leaves Configuration as it was.
    /// </summary>
    public partial class Settings : Form
    {
        public Settings()
        {
            InitializeComponent();
        }

        private void Settings_Load(object sender, EventArgs e)
        {
            rbEvvefenUsb.Checked = Configuration.ProgrammerType == ProgrammerType.EvvefenUsb;
            rbFtdi.Checked = Configuration.ProgrammerType == ProgrammerType.FTDI;
            rbParallel.Checked = Configuration.ProgrammerType == ProgrammerType.Parallel;

            // Null when the library fails and empty when nothing is plugged in: both leave the
            // list empty.
            List<FTDIUSBInterface.DeviceInfoNode> ftdiDevices = FTDIUSBInterface.GetFtdiChannelInfos();
            if (ftdiDevices != null)
            {
                foreach (FTDIUSBInterface.DeviceInfoNode device in ftdiDevices)
                {
                    int index = cmbFtdiDevice.Items.Add(device);
                    if (device.LocId == Configuration.FtdiLocationId)
                    {
                        cmbFtdiDevice.SelectedIndex = index;
                    }
                }
            }
            numFtdiClock.Value = Configuration.FtdiClockSpeed;

            numParallelAddress.Value = Configuration.ParallelBaseAddress;
            // Item n reads (n + 1) * 10 percent, as the main window logs the speed.
            cmbParallelSpeed.SelectedIndex = (int)Configuration.ParallelSpeed;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (rbFtdi.Checked)
            {
                Configuration.ProgrammerType = ProgrammerType.FTDI;
            }
            else if (rbParallel.Checked)
            {
                Configuration.ProgrammerType = ProgrammerType.Parallel;
            }
            else
            {
                Configuration.ProgrammerType = ProgrammerType.EvvefenUsb;
            }

            if (cmbFtdiDevice.SelectedItem != null)
            {
                Configuration.FtdiLocationId = ((FTDIUSBInterface.DeviceInfoNode)cmbFtdiDevice.SelectedItem).LocId;
            }
            Configuration.FtdiClockSpeed = (uint)numFtdiClock.Value;

            Configuration.ParallelBaseAddress = (ushort)numParallelAddress.Value;
            Configuration.ParallelSpeed = (uint)cmbParallelSpeed.SelectedIndex;

            Configuration.Save();
            DialogResult = DialogResult.OK;
        }
    }
}
