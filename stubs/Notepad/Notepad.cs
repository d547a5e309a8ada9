// Stand-in for Windows Notepad, which Help > Readme starts as "notepad.exe" with a file name: shows
// that file's text, read-only, in a window of its own. Backslashes in the name are taken as
// folder separators, as on Windows; Mono's splitting of the command line drops the backslash of
// ".\README.txt", so a name that is not there is tried again without its leading dot.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Notepad
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string fileName = args[0].Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(fileName) && fileName.StartsWith("."))
            {
                fileName = fileName.Substring(1);
            }
            Form form = new Form();
            form.Text = Path.GetFileName(fileName) + " - Notepad";
            form.ClientSize = new Size(640, 480);
            TextBox text = new TextBox();
            text.Dock = DockStyle.Fill;
            text.Multiline = true;
            text.ReadOnly = true;
            text.ScrollBars = ScrollBars.Both;
            text.WordWrap = false;
            text.Font = new Font(FontFamily.GenericMonospace, 9F);
            text.Text = File.ReadAllText(fileName).Replace("\n", "\r\n");
            form.Controls.Add(text);
            Application.Run(form);
        }
    }
}
