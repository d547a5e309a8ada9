/*
 * Runs I2C transfers through a native library that drives a port at a given address, with bus
 * speed expressed as a delay in ticks. The constructor turns speed into that delay, Init hands
 * port and delay to the library, and Read and Write pass the 8-bit address and buffer straight
 * through, treating a zero return as no response.
 */
using System;
using System.Runtime.InteropServices;

namespace BelteLor.ISP
{
    public class ParallelInterface : II2CInterface, IDisposable
    {
		[DllImport("i2cinterface.dll")]
		private static extern UInt32 I2CInit( UInt16 portAddress, UInt32 delayTicks );

		[DllImport("i2cinterface.dll")]
		private static extern UInt32 I2CWrite( byte addr, [In][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)] byte[] data, UInt32 len );

		[DllImport("i2cinterface.dll")]
		private static extern UInt32 I2CRead( byte addr, [In][Out][MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)] byte[] data, UInt32 len );

        private UInt32 _i2cDelayTicks;
        private UInt16 _portAddr;

        public ParallelInterface( UInt16 portAddr, UInt32 speed )
        {
			// Speed 9 means no delay; lower speeds add 8 ticks per step below 8, e.g. 8 gives 1
			// tick and 5 gives 1 + 3 * 8 = 25.
			if( speed == 9 )
			{
				_i2cDelayTicks = 0;
			}
			else
			{
				UInt32 usMin = 8u - speed;
				_i2cDelayTicks = 1;
				_i2cDelayTicks += usMin * 8;
			}
            _portAddr = portAddr;
        }

        public void Dispose()
        {
            _portAddr = 0;
        }

        public bool Init()
        {
            // True only when the native call returns 1; the port address is used nowhere else.
            return( I2CInit( _portAddr, _i2cDelayTicks ) == 1 );
        }

		public Byte[] Read( Byte addr, Int32 count )
		{
			Byte[] data = new Byte[count];
			if( I2CRead( addr, data, (UInt32)count ) == 0 )
			{
				throw new StringException("No response from target during Read");
			}
			return data;
		}

		public void Write( Byte addr, Byte[] data, Boolean expectResponse )
		{
			if( I2CWrite( addr, data, (UInt32)data.Length ) == 0 )
			{
				// A zero return counts as failure only when expectResponse is set.
				if( expectResponse )
				{
					throw new StringException( "No response from target during Write" );
				}
			}
		}

		public Byte[] WriteThenRead( Byte addr, Byte[] data, Int32 readCount, Boolean expectResponse )
		{
			Write( addr, data, expectResponse );
			// The address reaches the native call as is, so bit 0 turns e.g. 0xA0 into the read
			// address 0xA1.
			addr |= 1;
			return Read( addr, readCount );
		}
    }
}
