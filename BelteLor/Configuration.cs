/*
 * Keeps the program's settings as static properties that the static constructor fills from an XML
 * file once, before Configuration is first used, and that Save writes back. Load and Save meet
 * through reflection: each element is named after a property and holds its value as invariant
 * text, so the two stay in step without a list of keys.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using IxneTec;

namespace BelteLor
{
    /// <summary>
    /// The user's choices kept between starts: each property is an element of Configuration.xml
    /// in the user's application-data folder, read on first use; a value the file lacks keeps
    /// its default.
    /// </summary>
    public static class Configuration
    {
        private static readonly string FileName = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BelteLor", "Configuration.xml");

        static Configuration()
        {
            // Field and property initializers run before this body, so FileName is already set and
            // values from the file replace the defaults.
            Load();
        }

        public static Device Device { get; set; } = Device.RTD2120;
        public static bool ReloadFilesBeforeProgram { get; set; } = false;
        public static ProgrammerType ProgrammerType { get; set; } = ProgrammerType.EvvefenUsb;
        public static uint FtdiLocationId { get; set; } = 0;
        // In Hz; never 0, since FTDIUSBInterface divides by it.
        public static uint FtdiClockSpeed { get; set; } = 100000;
        public static ushort ParallelBaseAddress { get; set; } = 0x378;
        // 0 to 9, shown as (speed + 1) * 10 percent.
        public static uint ParallelSpeed { get; set; } = 9;
        public static string BinOpenDirectory { get; set; } = "";
        public static string XmlOpenDirectory { get; set; } = "";
        public static string BinSaveDirectory { get; set; } = "";

        private static void Load()
        {
            if (!File.Exists(FileName))
            {
                return;
            }
            foreach (XElement element in XElement.Load(FileName).Elements())
            {
                // Elements with no matching property are skipped.
                PropertyInfo property = typeof(Configuration).GetProperty(element.Name.LocalName);
                if (property != null)
                {
                    // The property type's converter reads the text back: "FTDI" becomes
                    // ProgrammerType.FTDI, and "888", which Save writes for the default
                    // ParallelBaseAddress 0x378, becomes ushort 888.
                    property.SetValue(null, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(element.Value));
                }
            }
        }

        public static void Save()
        {
            XElement root = new XElement("Configuration");
            // Any public static property added later is saved here with no further code.
            foreach (PropertyInfo property in typeof(Configuration).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                root.Add(new XElement(property.Name, property.GetValue(null)));
            }
            // The folder may not exist before the first save.
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            root.Save(FileName);
        }
    }
}
