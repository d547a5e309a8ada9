using System;
using System.Text;
using System.Windows.Forms;
using BelteLor.ISP;
using IxneTec;

namespace BelteLor
{
    /// <summary>
    /// Reads a monitor's EDID through the ISP object it is given, shows it as hex and saves its
    /// first 128 bytes in the Phoenix EDID Designer text layout.
    /// </summary>
    public partial class EDIDReader : Form
    {
        private EVVEFENIsp _isp;
        private byte[] _edid;

        public EDIDReader(EVVEFENIsp isp)
        {
            InitializeComponent();
            _isp = isp;
        }

        private void btnRead_Click(object sender, EventArgs e)
        {
            try
            {
                _edid = _isp.ReadEDID(chk256.Checked);
            }
            catch (Exception er)
            {
                MessageBox.Show(er.ToString(), "Error reading EDID", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // One row of 16 bytes a line, led by the offset of its first byte.
            StringBuilder text = new StringBuilder();
            for (int offset = 0; offset < _edid.Length; offset += 16)
            {
                text.AppendFormat("{0:X2}:", offset);
                for (int i = offset; i < offset + 16; i++)
                {
                    text.AppendFormat(" {0:X2}", _edid[i]);
                }
                text.Append("\r\n");
            }
            txtEdid.Text = text.ToString();
            btnSave.Enabled = true;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            saveFileDialog.Title = "Save EDID";
            saveFileDialog.FileName = "";
            saveFileDialog.Filter = "Phoenix EDID Designer files (*.txt)|*.txt";

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                PhoenixEdidEditorFormat.Save(saveFileDialog.FileName, _edid);
            }
        }
    }
}
