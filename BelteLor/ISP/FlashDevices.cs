using System.Collections.Generic;
using System.Xml.Serialization;

namespace BelteLor.ISP
{
    /// <summary>
    /// The SPI flash parts listed in FlashDevices.xml.
    /// </summary>
    [XmlRoot("FlashDevices")]
    public class FlashDevices : List<FlashDevice>
    {
    }

    public class FlashDevice
    {
        /// <summary>
        /// JEDEC id byte 0, electronic id, JEDEC id bytes 1 and 2, e.g. 0xC2122013.
        /// </summary>
        public uint Signature { get; set; }
        public string Description { get; set; }
        public uint Size { get; set; }
    }
}
