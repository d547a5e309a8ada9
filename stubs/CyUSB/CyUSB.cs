// Stand-in for Cypress's CyUSB.dll: a device list holding one simulated EVVEFEN USB-TOOLS dongle
// (an FX2), with the members that the program calls. The dongle starts unprogrammed at
// 0618:1004; once LoadRAM has read a valid Intel HEX file it answers at 04B4:DE01 and carries
// out the programmer's write and read commands on the simulated board (TargetBoard.c) through
// the I2C calls of libi2cinterface.so.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace CyUSB
{
    public static class CyConst
    {
        public const byte DEVICES_CYUSB = 0x01;
    }

    public class USBDeviceList
    {
        private readonly CyFX2Device _dongle = new CyFX2Device();

        /// <summary>
        /// Neither event is ever raised in this stub, unlike CyUSB, which raises them when a device
        /// is plugged in or removed.
        /// </summary>
        public event EventHandler DeviceAttached;
        public event EventHandler DeviceRemoved;

        /// <summary>
        /// The device mask is ignored in this stub, which always holds its one simulated dongle;
        /// CyUSB enumerates only the attached devices whose driver class the mask names.
        /// </summary>
        public USBDeviceList(byte deviceMask)
        {
        }

        public USBDevice this[int vendorId, int productId]
        {
            get { return _dongle.VendorID == vendorId && _dongle.ProductID == productId ? _dongle : null; }
        }
    }

    public class USBDevice
    {
        public int VendorID { get; protected set; }
        public int ProductID { get; protected set; }
    }

    public class CyUSBDevice : USBDevice
    {
    }

    public class CyFX2Device : CyUSBDevice
    {
        private readonly byte[] _ram = new byte[0x4000];
        private byte[] _reply = new byte[0];
        private readonly CyBulkEndPoint _out;
        private readonly CyBulkEndPoint _in;

        [DllImport("i2cinterface.dll")]
        private static extern uint I2CWrite(byte addr, byte[] data, uint len);

        [DllImport("i2cinterface.dll")]
        private static extern uint I2CRead(byte addr, [Out] byte[] data, uint len);

        internal CyFX2Device()
        {
            VendorID = 0x0618;
            ProductID = 0x1004;
            _out = new CyBulkEndPoint(this, 0x02);
            _in = new CyBulkEndPoint(this, 0x86);
        }

        public CyUSBEndPoint EndPointOf(byte address)
        {
            return address == 0x02 ? _out : address == 0x86 ? (CyUSBEndPoint)_in : null;
        }

        /// <summary>
        /// Loads an Intel HEX file into the FX2's RAM; false for a missing or malformed file.
        /// </summary>
        public bool LoadRAM(string fileName)
        {
            if (!File.Exists(fileName))
                return false;
            foreach (string line in File.ReadAllLines(fileName))
            {
                if (line.Length < 11 || line[0] != ':' || line.Length % 2 == 0)
                    return false;
                byte[] record = new byte[(line.Length - 1) / 2];
                byte sum = 0;
                for (int i = 0; i < record.Length; i++)
                {
                    if (!byte.TryParse(line.Substring(1 + 2 * i, 2), NumberStyles.HexNumber, null, out record[i]))
                        return false;
                    sum += record[i];
                }
                if (sum != 0 || record.Length != record[0] + 5)
                    return false;
                int address = record[1] << 8 | record[2];
                if (record[3] == 0x01)
                {
                    VendorID = 0x04B4;
                    ProductID = 0xDE01;
                    return true;
                }
                if (record[3] != 0x00 || address + record[0] > _ram.Length)
                    return false;
                Buffer.BlockCopy(record, 4, _ram, address, record[0]);
            }
            return false;
        }

        internal void Transfer(byte endPoint, byte[] buffer, ref int length)
        {
            if (endPoint == 0x86)
            {
                length = Math.Min(length, _reply.Length);
                Buffer.BlockCopy(_reply, 0, buffer, 0, length);
                _reply = new byte[0];
                return;
            }
            int count = buffer[2] | buffer[3] << 8;
            if (buffer[0] == 0x93)
            {
                byte[] data = new byte[count];
                Buffer.BlockCopy(buffer, 4, data, 0, count);
                _reply = new byte[] { 0x93, (byte)I2CWrite(buffer[1], data, (uint)count) };
            }
            else if (buffer[0] == 0x92)
            {
                byte[] data = new byte[count];
                byte status = (byte)I2CRead(buffer[1], data, (uint)count);
                _reply = new byte[2 + count];
                _reply[0] = 0x92;
                _reply[1] = status;
                Buffer.BlockCopy(data, 0, _reply, 2, count);
            }
        }
    }

    public class CyUSBEndPoint
    {
        private readonly CyFX2Device _device;
        private readonly byte _address;

        internal CyUSBEndPoint(CyFX2Device device, byte address)
        {
            _device = device;
            _address = address;
        }

        /// <summary>
        /// Always returns true in this stub, even when a command is not recognised; CyUSB returns
        /// false when a transfer fails or times out.
        /// </summary>
        public bool XferData(ref byte[] buffer, ref int length)
        {
            _device.Transfer(_address, buffer, ref length);
            return true;
        }
    }

    public class CyBulkEndPoint : CyUSBEndPoint
    {
        internal CyBulkEndPoint(CyFX2Device device, byte address) : base(device, address)
        {
        }
    }
}
