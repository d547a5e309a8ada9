/*
 * Performs I2C transfers through an EZ-FX2 device over two bulk endpoints using the CyUSB library.
 * Each transfer sends a frame of command byte, 8-bit address and 16-bit length, low byte first,
 * followed by any write data, then reads a reply whose first byte echoes the command and whose
 * second byte is 1 on success, followed by read data. DownloadFirmware passes a hex file to the
 * device's LoadRAM and is independent of the transfer methods.
 */
using System;
using System.IO;
using System.Linq;
using CyUSB;

namespace BelteLor.ISP
{
    public class ROVAUSBInterface : II2CInterface, IDisposable
    {
		private const Byte EVVEFEN_CMD_WRITE = 0x93;
		private const Byte EVVEFEN_CMD_READ = 0x92;
		private const Byte ENDPOINT_ADDR_iH2F = 0x02;
		private const Byte ENDPOINT_ADDR_iF2H = 0x86;
        private CyFX2Device _fxd;
        private CyBulkEndPoint _inEndpoint;
        private CyBulkEndPoint _outEndpoint;

        public ROVAUSBInterface( CyUSBDevice ud )
        {
            _fxd = ud as CyFX2Device;
			if( _fxd == null )
			{
				throw new StringException( "Connected device is not EZ-FX2" );
			}
            // Either endpoint missing, or not a bulk endpoint, makes the constructor throw.
            _outEndpoint = _fxd.EndPointOf(ENDPOINT_ADDR_iH2F) as CyBulkEndPoint;
            _inEndpoint = _fxd.EndPointOf(ENDPOINT_ADDR_iF2H) as CyBulkEndPoint;
			if( _outEndpoint == null || _inEndpoint == null )
			{
				throw new StringException( "Missing endpoint on target" );
			}
        }

        public void Dispose()
        {
            _fxd = null;
            _outEndpoint = null;
            _inEndpoint = null;
        }

        /// <summary>
        /// Static, so it needs no instance; a non-FX2 device or a missing file throws a
        /// StringException before LoadRAM is reached.
        /// </summary>
        public static void DownloadFirmware( CyUSBDevice ud, String fw )
        {
            CyFX2Device fxd = ud as CyFX2Device;
            if( !( ud is CyFX2Device ) )
            {
                throw new StringException("Connected device is not EZ-FX2");
            }
            if( !File.Exists( fw ) )
            {
                throw new StringException( String.Format( "HEX File '{0}' not found", fw ) );
            }
            fxd.LoadRAM( fw );
        }

        public Byte[] Read( Byte addr, Int32 count )
        {
            // Request frame: read command, address, count low then high byte, e.g. 300 gives 0x2C
            // then 0x01.
            Int32 outXferLen = 4;
            Byte[] outData = new Byte[4];
            outData[0] = EVVEFEN_CMD_READ;
            outData[1] = addr;
            outData[2] = (Byte)(count & 0xff);
            outData[3] = (Byte)(count >> 8);
            _outEndpoint.XferData( ref outData, ref outXferLen );
            // The reply must be exactly 2 + count bytes: echoed command, status 1, then the data
            // returned with those two header bytes skipped.
            Int32 inXferLen = 2 + count;
            Byte[] inData = new Byte[inXferLen];
            _inEndpoint.XferData( ref inData, ref inXferLen );
            if (inXferLen != (2 + count))
            {
                throw new StringException("Invalid sized response received from programmer during Read");
            }
            if (inData[0] != EVVEFEN_CMD_READ)
            {
                throw new StringException("Invalid response received from programmer during Read");
            }
            if (inData[1] != 1)
            {
                throw new StringException("Transaction failed during Read");
            }
            return inData.Skip(2).ToArray();
        }

        public void Write( Byte addr, Byte[] data, Boolean expectResponse )
        {
            // The length travels as 16 bits, so the frame is 4 header bytes plus the data.
            UInt16 numBytes = (UInt16)data.Length;
            Int32 outXferLen = numBytes + 4;
            Byte[] outData = new Byte[outXferLen];
            outData[0] = EVVEFEN_CMD_WRITE;
            outData[1] = addr;
            outData[2] = (Byte)(numBytes & 0xff);
            outData[3] = (Byte)(numBytes >> 8);
            for ( var i = 0; i < numBytes; ++i )
            {
                outData[4 + i] = data[i];
            }
            _outEndpoint.XferData( ref outData, ref outXferLen );
            Byte[] inData = new Byte[2];
            Int32 inXferLen = 2;
            _inEndpoint.XferData( ref inData, ref inXferLen );
            if (inXferLen != 2)
            {
                throw new StringException("Invalid sized response received from programmer during Write");
            }
            if (inData[0] != EVVEFEN_CMD_WRITE)
            {
                throw new StringException("Invalid response received from programmer during Write");
            }
            // A wrong reply length or echo always throws, but a failed status is ignored unless
            // expectResponse is set.
            if ( (inData[1] != 1) && expectResponse )
            {
                throw new StringException("Transaction failed during Write");
            }
        }

        public Byte[] WriteThenRead( Byte addr, Byte[] data, Int32 readCount, Boolean expectResponse )
        {
            Write(addr, data, expectResponse);
            // Bit 0 marks the read, and the address goes into the read frame unchanged.
            addr |= 1;
            return Read(addr, readCount);
        }
    }
}
