/*
 * Runs chip programming and read-back on a worker thread and gives derived chip drivers shared
 * register access over I2C. Program and Read store their inputs in fields, start a new thread, and
 * that thread calls the overridable _Program or _Read, reporting any escaping exception through
 * OnOperationError. Drivers raise progress events through protected helpers and poll _abort
 * between blocks. Register access passes from the Rtd* helpers, which choose the device address,
 * through ReadRegisters and WriteRegisters, which shift it and prepend the offset, to
 * II2CInterface.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace BelteLor.ISP
{
    /// <summary>
    /// Carries a user-facing message; ToString returns only Message, so the text ProgramThread and
    /// ReadThread forward to OnOperationError has no type name or stack trace.
    /// </summary>
    class StringException : Exception
    {
        public StringException(string message_, Exception innerException_ = null) : base(message_, innerException_)
        {
        }

        public override string ToString()
        {
            return Message;
        }
    }

    public class EVVEFENMemDevice
    {
        public string Type { get; set; }
        /// <summary>
        /// Capacity in bytes, taken from the matching FlashDevices.xml entry; RTD2660 reads back
        /// this size rounded up to whole 256-byte blocks.
        /// </summary>
        public int Size { get; set; }
        public bool Usable { get; set; }
    }

    /// <summary>
    /// Generator polynomials for CRC8Calc in normal form, with the implicit x^8 term left out; 0x07
    /// is x^8 + x^2 + x + 1.
    /// </summary>
    public enum CRC8_POLY
    {
        CRC8 = 0xD5,
        CRC8_CCITT = 0x07,
        CRC8_DALLAS_MAXIM = 0x31,
        CRC8_SAE_J1850 = 0x1D,
        CRC_8_WCDMA = 0x9B
    }

    public delegate void StartBankEventHandler(Object sender, int bank);
    /// <summary>
    /// block counts from 1 up to of, the total block count; write is true while programming and
    /// false while reading back.
    /// </summary>
    public delegate void CompletedBlockEventHandler(Object sender, int block, int of, bool write);
    public delegate void ProgramCompleteEventHandler(Object sender);
    public delegate void LogEventHandler(Object sender, string message);
    public delegate void ProgramErrorEventHandler(Object sender, string error);
    public delegate void MemoryDeviceDetectedHandler(Object sender, EVVEFENMemDevice memDevice);
    public delegate void WriteDoneBankEventHandler(Object sender, int bank, int bankSize);

    public abstract class EVVEFENIsp
    {
        /// <summary>
        /// Built with the CCITT polynomial; drivers compare its checksum of an image with the CRC
        /// the chip computes over flash.
        /// </summary>
        protected CRC8Calc Crc8Calc;
        II2CInterface _i2cInt;
        /// <summary>
        /// Set by the derived constructor before any transfer; bursts to or from this offset keep
        /// the auto-increment bit clear.
        /// </summary>
        protected byte IspDataReg;
        protected string SaveFileName;
        byte[] _bank0Image;
        byte[] _bank1Image;
        /// <summary>
        /// Set by Abort and checked by the drivers between blocks, so an abort takes effect at a
        /// block boundary.
        /// </summary>
        protected bool _abort = false;

        private Thread _operationThread;

        const byte RTD_EDID_ADDR = 0x50;
        const byte RTD_I2C_ADDR = 0x25;

        const byte RTD_I2C_READ = 0x01;
        const byte RTD_I2C_AUTOINCREMENT = 0x01;
        public event LogEventHandler OnLog;
        public event StartBankEventHandler OnStartBank;
        public event CompletedBlockEventHandler OnCompletedBlock;
        public event ProgramCompleteEventHandler OnProgramComplete;
        public event ProgramErrorEventHandler OnOperationError;
        public event MemoryDeviceDetectedHandler OnDetectMemoryDevice;

        public EVVEFENIsp(II2CInterface ispInt)
        {
            _i2cInt = ispInt;
            Crc8Calc = new CRC8Calc(CRC8_POLY.CRC8_CCITT); 
        }

        /// <summary>
        /// Returns as soon as the thread starts; success or failure arrives later through
        /// OnProgramComplete or OnOperationError, raised on the worker thread.
        /// </summary>
        public void Program(byte[] bank0Image, byte[] bank1Image)
        {
            _operationThread = new Thread(ProgramThread);
            _bank1Image = bank1Image;
            _bank0Image = bank0Image;
            _operationThread.Start();
        }

        public void Read(string saveFileName)
        {
            _operationThread = new Thread(ReadThread);
            SaveFileName = saveFileName;
            _operationThread.Start();
        }

        /// <summary>
        /// Reset and Erase run on the caller's thread, unlike Program and Read; the base versions
        /// do nothing.
        /// </summary>
        public virtual void Reset()
        {
        }

        public virtual void Erase()
        {
        }

        public void Abort()
        {
            // The flag is raised before Join so the worker sees it at its next block check and
            // returns; Join then blocks until that thread ends.
            _abort = true;
            // With no operation ever started there is no thread to wait for.
            if (_operationThread != null) _operationThread.Join();
        }

        /// <summary>
        /// Catching here keeps an exception on this worker thread from ending the process.
        /// </summary>
        private void ProgramThread()
        {
            try {
                _Program(_bank0Image, _bank1Image);
            } catch (Exception e) {
                if (OnOperationError != null)
                    OnOperationError.Invoke(this, e.ToString());
            }
        }

        private void ReadThread()
        {
            try {
                _Read();
            } catch (Exception e) {
                if (OnOperationError != null)
                    OnOperationError.Invoke(this, e.ToString());
            }
        }

        /// <summary>
        /// Each driver overrides this to do the whole operation and must raise OperationComplete
        /// itself; ProgramThread does not.
        /// </summary>
        protected virtual void _Program(byte[] bank0Image, byte[] bank1Image)
        {

        }

        protected virtual void _Read()
        {

        }

        /// <summary>
        /// Each helper checks for null because an event with no subscribers has no delegate;
        /// handlers run on the calling thread, which during Program and Read is the worker.
        /// </summary>
        protected void StartSection(int bank)
        {
            if (OnStartBank != null)
                OnStartBank.Invoke(this, bank);
        }

        protected void OperationComplete()
        {
            if (OnProgramComplete != null)
                OnProgramComplete.Invoke(this);
        }

        protected void CompletedBlock(int block, int of, bool write)
        {
            if (OnCompletedBlock != null)
                OnCompletedBlock.Invoke(this, block, of, write);
        }

        protected void Log(string message)
        {
            if (OnLog != null)
                OnLog.Invoke(this, message);
        }

        protected void DetectMemoryDevice(EVVEFENMemDevice memDevice)
        {
            if (OnDetectMemoryDevice != null)
                OnDetectMemoryDevice.Invoke(this, memDevice);
        }

        /// <summary>
        /// Reads the EDID at the standard DDC address 0x50 from offset 0: 128 bytes, or 256 when
        /// b256 is set.
        /// </summary>
        public byte[] ReadEDID(bool b256)
        {
            return ReadRegisters(RTD_EDID_ADDR, 0, b256 ? 256 : 128);
        }

        protected byte RtdReadRegister(byte offset)
        {
            return RtdReadRegisters(offset, 1)[0];
        }

        protected byte RtdRead()
        {
            return ReadRegisters((RTD_I2C_ADDR << 1) | RTD_I2C_READ, 1)[0];
        }

        /// <summary>
        /// Sets RTD_I2C_AUTOINCREMENT only for multi-byte reads away from IspDataReg; a single
        /// byte, or a burst from the data register, uses the plain read address.
        /// </summary>
        protected byte[] RtdReadRegisters(byte offset, int count)
        {
            byte deviceAddr = (RTD_I2C_ADDR << 1) | RTD_I2C_READ;
            if (count > 1 && offset != IspDataReg)
                deviceAddr |= RTD_I2C_AUTOINCREMENT;

            return ReadRegisters(deviceAddr, offset, count);
        }

        /// <summary>
        /// Same rule as RtdReadRegisters: a burst to IspDataReg keeps the plain address, while a
        /// burst to any other register sets RTD_I2C_AUTOINCREMENT.
        /// </summary>
        protected void RtdWriteRegisters(byte offset, byte[] data, bool expectResponse = true)
        {
            byte deviceAddr = RTD_I2C_ADDR << 1;
            if (data.Length > 1 && offset != IspDataReg)
                deviceAddr |= RTD_I2C_AUTOINCREMENT;

            WriteRegisters(deviceAddr, offset, data, expectResponse);
        }

        protected void RtdWriteRegister(byte offset, byte data, bool expectResponse = true)
        {
            byte deviceAddr = RTD_I2C_ADDR << 1;
            WriteRegisters(deviceAddr, offset, new byte[] { data }, expectResponse);
        }

        /// <summary>
        /// Polls up to 10000 reads with no delay and returns the first status byte whose masked
        /// bits match; for example, mask 0x08 and value 0 return once bit 3 reads clear. If no read
        /// matches, it throws StringException.
        /// </summary>
        protected byte RtdStatusWait(byte register, byte expectedMask, byte expectedValue)
        {
            byte status = 0x00;
            bool found = false;
            for (int i = 0; i < 10000; i++)
            {
                status = RtdReadRegister(register);

                if ((status & expectedMask) == expectedValue)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
                throw new StringException("Timed out waiting for flag");

            return status;
        }

        /// <summary>
        /// Converts a 7-bit address to its 8-bit read form, so 0x50 becomes 0xA1.
        /// </summary>
        protected byte[] ReadRegisters(byte dev, int count)
        {
            byte devaddr = (byte)((dev << 1) | RTD_I2C_READ);
            return _i2cInt.Read(devaddr, count);
        }

        /// <summary>
        /// Writes the one-byte offset, then reads count bytes in a single WriteThenRead transfer;
        /// ReadEDID sends address 0xA0.
        /// </summary>
        protected byte[] ReadRegisters(byte dev, byte offset, int count)
        {
            byte devaddr = (byte)(dev << 1);
            return _i2cInt.WriteThenRead(devaddr, new byte[] { offset }, count, true);
        }

        protected void WriteRegisters(byte dev, byte[] data, bool expectResponse)
        {
            byte devaddr = (byte)(dev << 1);
            _i2cInt.Write(devaddr, data, expectResponse);
        }

        /// <summary>
        /// Prepends the offset to the payload, so offset 0x94 with data {0xAA, 0xBB} sends {0x94,
        /// 0xAA, 0xBB}.
        /// </summary>
        protected void WriteRegisters(byte dev, byte offset, byte[] data, bool expectResponse)
        {
            byte devaddr = (byte)(dev << 1);

            byte[] d = new byte[data.Length + 1];
            d[0] = offset;
            Buffer.BlockCopy(data, 0, d, 1, data.Length);
            _i2cInt.Write(devaddr, d, expectResponse);
        }
    }
}
