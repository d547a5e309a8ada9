/*
 * Drives an I2C bus through an FTDI channel via the native MPSSE library, as an II2CInterface
 * chosen by USB location id. The constructor runs SetupDevice, which enumerates channels, finds
 * the one at that location, opens it or reuses an already open handle, initialises it and stores
 * the effective clock. Read and Write reopen the channel whenever the handle is zero, shift the
 * 8-bit address to 7 bits, and pass each native status to ResultCheckWrapper, which tries a fresh
 * setup on link errors before throwing. Nested IOException types report bad status, short
 * transfers and missing acks; GetFtdiChannelInfos lists channels without opening any.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace BelteLor.ISP
{
	public class FTDIUSBInterface : II2CInterface, IDisposable
	{
		/// <summary>
		/// Carries the native status code in Result so callers can tell failure kinds apart;
		/// ToString prints the failing call from Message followed by the status name.
		/// </summary>
		public class FTDIException : IOException
		{
			private FtResult _ftStatus;
			public FTDIException( FtResult ftStatus_, String message_ = "FTDIException", Exception innerException_ = null )
				: base( message_, innerException_ )
			{
				_ftStatus = ftStatus_;
			}

			public FtResult Result
			{ get { return _ftStatus; } }

			public override String ToString()
			{
				return String.Format( "Got bad status code doing {0}: {1}", Message, Result );
			}
		}
		/// <summary>
		/// duringWrite picks "TO" or "FROM" in the text, and the expected and gotten counts are
		/// appended only when either is nonzero, so the 0,0 form raised for
		/// FT_FAILED_TO_WRITE_DEVICE prints without them.
		/// </summary>
		public class TransferSizeMismatchException : IOException
		{
			private UInt32 _expectedBytes;
			private UInt32 _gottenBytes;
			private Boolean _duringWrite;
			public TransferSizeMismatchException( UInt32 expectedBytes_, UInt32 gottenBytes_, Boolean duringWrite_,
				String message_ = "TransferSizeMismatchException" )
				: base( message_ )
			{
				_expectedBytes = expectedBytes_;
				_gottenBytes = gottenBytes_;
				_duringWrite = duringWrite_;
			}

			public UInt32 ExpectedBytes
			{ get { return _expectedBytes; } }
			public UInt32 GottenBytes
			{ get { return _gottenBytes; } }

			public override String ToString()
			{
				String dir = "FROM";
				if( _duringWrite )
				{
					dir = "TO";
				}
				String res = String.Format("Failed to transfer all bytes {0} USB doing {1}", dir, Message );
				if( _expectedBytes != 0 || _gottenBytes != 0 )
				{
					res += String.Format( ", expected: {0}, gotten: {1}", ExpectedBytes, GottenBytes );
				}
				return res;
			}
		}
		public class AckFailureException : IOException
		{
			private UInt32 _indexOfFirstNack;
			private UInt32 _numberOfNacks;
			private UInt32 _totalPossibleAcks;
			public AckFailureException( UInt32 indexOfFirstNack_, UInt32 numberOfNacks_, UInt32 totalPossibleAcks_,
				String message_ = "AckFailureException" )
				: base( message_ )
			{
				_indexOfFirstNack = indexOfFirstNack_;
				_numberOfNacks = numberOfNacks_;
				_totalPossibleAcks = totalPossibleAcks_;
			}

			public override String ToString()
			{
				// First index 0 with one possible ack and one nack, the 0,1,1 form Read and Write
				// raise, reports a single missing ack; first index 0 with every ack missing
				// reports an unresponsive device; anything else spells out index, total and nack
				// count.
				if( _indexOfFirstNack == 0 && _totalPossibleAcks == 1 && _numberOfNacks == 1 )
				{
					return String.Format( "Device didn't send ack byte during {0}", Message );
				}
				else if( _indexOfFirstNack == 0 && _numberOfNacks == _totalPossibleAcks )
				{
					return String.Format( "Device not responding", Message );
				}
				else
				{
					return String.Format( "Device didn't send ack on byte {0} of a {1} byte transfer ({2} were nAcks) during {3}",
						_indexOfFirstNack, _totalPossibleAcks, _numberOfNacks, Message );
				}
			}
		}

		// DLL functions and structs
		private const String DllName = "libMPSSE.dll";

		[Flags]
		internal enum FtDeviceFlags : UInt32
		{
			Opened = 1,
			HiSpeed = 2,
		}

		/// <summary>
		/// Mirrors the native channel-info struct for marshalling, so field order, types and the 16
		/// and 64 character string sizes have to stay as they are.
		/// </summary>
		internal struct FtDeviceListInfoNode
		{
			// information flags (see FT_DEVICE_FLAGS_xxx)
			public FtDeviceFlags Flags;
			// type of the device (see FT_DEVICE_xxx)
			public UInt32 Type;
			// vid/pid of device
			public UInt32 ID;
			// location id of device
			public UInt32 LocId;
			// ASCII representation of device serial number
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 16 )]
			public String SerialNumber;
			// ASCII representation of device description
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 64 )]
			public String Description;
			// handle of the device when opened
			public IntPtr ftHandle;
		}
		public struct DeviceInfoNode
		{
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 64 )]
			public String Description;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 16 )]
			public String SerialNumber;
			public FtDeviceType Type;
			public UInt32 LocId;
			public UInt16 VID;
			public UInt16 PID;
			public Boolean HighSpeed;
			public Boolean Opened;
			public IntPtr ftHandle;

			public override String ToString()
			{
				// Description and serial are used only when both are non-empty and start with a
				// character from space up to 127; otherwise the text falls back to device type and
				// location id.
				if( ( Description != null && SerialNumber != null ) &&
					( Description.Length > 0 && SerialNumber.Length > 0 ) &&
					( Description.First() >= ' ' && SerialNumber.First() >= ' ' ) &&
					( Description.First() <= 127 && SerialNumber.First() <= 127 ) )
				{
					return String.Format( "{0} ({1})", Description, SerialNumber );
				}
				return String.Format( "{0} (at location {1})", Type, LocId );
			}
			internal DeviceInfoNode( FtDeviceListInfoNode deviceInfo )
			{
				LocId = deviceInfo.LocId;
				Description = deviceInfo.Description;
				SerialNumber = deviceInfo.SerialNumber;
				Type = (FtDeviceType)deviceInfo.Type;
				// The upper 16 bits of ID become VID and the lower 16 bits PID, e.g. 0x12345678
				// gives VID 0x1234 and PID 0x5678.
				VID = (UInt16)( ( deviceInfo.ID >> 16 ) & 0xffff );
				PID = (UInt16)( ( deviceInfo.ID >> 0 ) & 0xffff );
				HighSpeed = ( deviceInfo.Flags & FtDeviceFlags.HiSpeed ) != 0;
				Opened = ( deviceInfo.Flags & FtDeviceFlags.Opened ) != 0;
				ftHandle = deviceInfo.ftHandle;
			}
		}

		[DllImport( DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "I2C_GetNumChannels" )]
		private static extern FtResult I2C_GetNumChannels( out uint numChannels );

		[DllImport( DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "I2C_GetChannelInfo" )]
		private static extern FtResult I2C_GetChannelInfo( uint index, out FtDeviceListInfoNode chanInfo );

		[DllImport( DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "I2C_OpenChannel" )]
		private static extern FtResult I2C_OpenChannel( uint index, out IntPtr handle );

		[DllImport( DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "I2C_CloseChannel" )]
		private static extern FtResult I2C_CloseChannel( IntPtr handle );

		/// <summary>
		/// Members after FT_OK take implicit consecutive values 1, 2, 3 and so on, so inserting or
		/// reordering a member shifts the codes that native results are compared against.
		/// </summary>
		public enum FtResult : int
		{
			FT_OK = 0,
			FT_INVALID_HANDLE,
			FT_DEVICE_NOT_FOUND,
			FT_DEVICE_NOT_OPENED,
			FT_IO_ERROR,
			FT_INSUFFICIENT_RESOURCES,
			FT_INVALID_PARAMETER,
			FT_INVALID_BAUD_RATE,
			FT_DEVICE_NOT_OPENED_FOR_ERASE,
			FT_DEVICE_NOT_OPENED_FOR_WRITE,
			FT_FAILED_TO_WRITE_DEVICE,
			FT_EEPROM_READ_FAILED,
			FT_EEPROM_WRITE_FAILED,
			FT_EEPROM_ERASE_FAILED,
			FT_EEPROM_NOT_PRESENT,
			FT_EEPROM_NOT_PROGRAMMED,
			FT_INVALID_ARGS,
			FT_NOT_SUPPORTED,
			FT_OTHER_ERROR,
			FT_DEVICE_LIST_NOT_READY,
		}
		/// <summary>
		/// Values are implicit from 0 and cast straight from the native Type field, so member order
		/// decides which name a device gets.
		/// </summary>
		public enum FtDeviceType : uint
		{
			FTBM, // obsolete
			FTAM, // obsolete
			FT100AX, // obsolete
			UNKNOWN,
			FT2232C,
			FT232R,
			FT2232H,
			FT4232H,
			FT232H,
			FTX_SERIES,
			FT4222H_0,
			FT4222H_1_2,
			FT4222H_3,
			FT4222_PROG,
		}

		private struct FtI2CChannelConfig
		{
			public UInt32 ClockRate;
			public Byte LatencyTimer;
			public FtI2COptions Options;
		}
		[Flags]
		private enum FtI2COptions : UInt32
		{
			Disable3PhaseClocking = 0x00000001,
			EnableDriveOnlyZero = 0x00000002,
		}
		[Flags]
		private enum FtI2CTransferOptions : UInt32
		{
			StartBit = 0x00000001,
			StopBit = 0x00000002,
			BreakOnNack = 0x00000004,
			NackLastByte = 0x00000008,
			FastTransferBytes = 0x00000010,
			FastTransferBits = 0x00000020,
			/// <summary>
			/// FastTransfer is the union of FastTransferBytes and FastTransferBits.
			/// </summary>
			FastTransfer = 0x00000030,
			NoAddress = 0x00000040,
		}
		
		[DllImport( DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "I2C_InitChannel" )]
		private static extern FtResult I2C_InitChannel( IntPtr handle, ref FtI2CChannelConfig config );

		[DllImport( DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "I2C_DeviceRead" )]
		private static extern FtResult I2C_DeviceRead( IntPtr handle, uint deviceAddress, uint sizeToTransfer,
			[Out][MarshalAs( UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2 )] byte[] buffer,
			out uint sizeTransfered, FtI2CTransferOptions options );

		[DllImport( DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "I2C_DeviceWrite" )]
		private static extern FtResult I2C_DeviceWrite( IntPtr handle, uint deviceAddress, uint sizeToTransfer,
			[In][MarshalAs( UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2 )] byte[] buffer,
			out uint sizeTransfered, FtI2CTransferOptions options );

		[DllImport( DllName, SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FT_ReadGPIO" )]
		private static extern FtResult FT_ReadGPIO( IntPtr handle, out byte highValue );

		/// <summary>
		/// Returns one DeviceInfoNode per reported channel, in index order, without opening any; an
		/// empty list means no channels, while null means a native call failed or threw.
		/// </summary>
		public static List<DeviceInfoNode> GetFtdiChannelInfos()
		{
			try
			{
				UInt32 numChannels = 0;
				FtResult ftStatus = I2C_GetNumChannels( out numChannels );
				if( ftStatus != FtResult.FT_OK )
				{
					throw new FTDIException( ftStatus, "FTDIUSBInterface::GetFtdiChannelInfos I2C_GetNumChannels" );
				}
				List<DeviceInfoNode> devInfos = new List<DeviceInfoNode>((Int32)numChannels);
				for( UInt32 chanIndex = 0; chanIndex < numChannels; ++chanIndex )
				{
					FtDeviceListInfoNode chanInfo;
					ftStatus = I2C_GetChannelInfo( chanIndex, out chanInfo );
					if( ftStatus != FtResult.FT_OK )
					{
						throw new FTDIException( ftStatus, "FTDIUSBInterface::GetFtdiChannelInfos I2C_GetChannelInfo" );
					}
					devInfos.Add( new DeviceInfoNode( chanInfo ) );
				}
				return devInfos;
			}
			catch( Exception )
			{
				// Any exception, including the FTDIExceptions thrown above, ends in null rather
				// than propagating.
				return null;
			}
		}

		/// <summary>
		/// True when SetupDevice took a handle that was already open; such a handle is never closed
		/// by Dispose or by a re-setup.
		/// </summary>
		private Boolean _inheritedHandle;

		private UInt32 _locationId;
		/// <summary>
		/// Holds the rate from GetActualClockSpeed, not the requested one, and that derived rate is
		/// what later calls pass back into SetupDevice.
		/// </summary>
		private UInt32 _clockSpeed;

		private DeviceInfoNode _infoNode;

		private Boolean _isHighSpeed;

		/// <summary>
		/// IntPtr.Zero means no open channel; Read and Write then run SetupDevice again.
		/// </summary>
		private IntPtr _ftHandle = IntPtr.Zero;

		public String DescriptiveName
		{ get { return _infoNode.ToString(); } }

		public UInt32 LocationId
		{ get { return _locationId; } }

		public UInt32 ClockSpeed
		{ get { return _clockSpeed; } }

		public FTDIUSBInterface( UInt32 locationId, UInt32 clockSpeed )
		{
			SetupDevice( locationId, clockSpeed, false );
		}

		/// <summary>
		/// Predicts the rate reachable by integer division of a 6000000 or 30000000 base. With
		/// three-phase clocking the request is scaled by 3/2, the divisor found, and the result
		/// scaled back by 2/3. Example: 700000 becomes 1050000, rawClock = 6000000 / 1050000 - 1 =
		/// 4, rate = 6000000 / 5 = 1200000, and 1200000 * 2 / 3 = 800000 is returned.
		/// </summary>
		private UInt32 GetActualClockSpeed( UInt32 clockRate, Boolean threePhaseClock, FtDeviceType deviceType )
		{
			UInt32 divisor = clockRate;
			UInt32 rawClock = UInt32.MaxValue;
			switch( deviceType )
			{
				case FtDeviceType.FT2232C:
					// FT2232C uses only the 6000000 base and gets no three-phase scaling.
					rawClock = 6000000 / clockRate - 1;
					divisor = 6000000 / (1 + rawClock);
					break;
				case FtDeviceType.FT2232H:
				case FtDeviceType.FT4232H:
				case FtDeviceType.FT232H:
				default:
					if( threePhaseClock )
					{
						clockRate = clockRate * 3 / 2;
					}
					// Scaled rates up to 6000000 use the 6000000 base, faster ones the 30000000
					// base; e.g. 8000000 gives rawClock = 30000000 / 8000000 - 1 = 2 and 30000000
					// / 3 = 10000000.
					if( clockRate <= 6000000 )
					{
						rawClock = 6000000 / clockRate - 1;
						divisor = 6000000 / (1 + rawClock);
					}
					else
					{
						rawClock = 30000000 / clockRate - 1;
						divisor = 30000000 / (1 + rawClock);
					}
					if( threePhaseClock )
					{
						divisor = divisor * 2 / 3;
					}
					break;
			}
			return divisor;
		}

		/// <summary>
		/// closeFirst releases a handle this object opened itself before searching; an inherited
		/// handle is left alone. On success it sets _locationId, _clockSpeed, _infoNode and
		/// _isHighSpeed; every failure ends in a throw.
		/// </summary>
		private void SetupDevice( UInt32 locationId, UInt32 clockSpeed, Boolean closeFirst )
		{
			if( closeFirst && _ftHandle != IntPtr.Zero && !_inheritedHandle )
			{
				I2C_CloseChannel( _ftHandle );
			}
			// Cleared before the lookup so that if the search or open throws, the next Read or
			// Write sees zero and retries setup.
			_ftHandle = IntPtr.Zero;
			UInt32 numChannels = 0;
			FtResult ftStatus = I2C_GetNumChannels( out numChannels );
			if( ftStatus != FtResult.FT_OK )
			{
				throw new FTDIException( ftStatus, "FTDIUSBInterface::FTDIUSBInterface I2C_GetNumChannels" );
			}
			FtDeviceListInfoNode chanInfo = new FtDeviceListInfoNode();
			chanInfo.Flags = 0;
			chanInfo.ftHandle = IntPtr.Zero;
			chanInfo.Description = null;
			chanInfo.SerialNumber = null;
			chanInfo.Type = (uint)FtDeviceType.UNKNOWN;
			UInt32 foundChannel = UInt32.MaxValue;
			for( UInt32 chanIndex = 0; chanIndex < numChannels; ++chanIndex )
			{
				ftStatus = I2C_GetChannelInfo( chanIndex, out chanInfo );
				if( ftStatus != FtResult.FT_OK )
				{
					throw new FTDIException( ftStatus, "FTDIUSBInterface::FTDIUSBInterface I2C_GetChannelInfo" );
				}
				// Breaking here leaves chanInfo holding the matched entry, which the rest of the
				// method reads.
				if( chanInfo.LocId == locationId )
				{
					foundChannel = chanIndex;
					break;
				}
			}
			// UInt32.MaxValue marks no match; an unknown location id ends in this StringException,
			// not an FTDIException.
			if( foundChannel == UInt32.MaxValue )
			{
				throw new StringException( "The specified FTDI device was not found. Please connect it, go to Settings and verify you have selected the correct one.");
			}
			// A channel already flagged Opened is reused with its existing handle instead of being
			// opened again.
			if( ( chanInfo.Flags & FtDeviceFlags.Opened ) != 0 )
			{
				_ftHandle = chanInfo.ftHandle;
				_inheritedHandle = true;
			}
			else
			{
				ftStatus = I2C_OpenChannel( foundChannel, out _ftHandle );
				if( ftStatus != FtResult.FT_OK )
				{
					throw new FTDIException( ftStatus, "FTDIUSBInterface::FTDIUSBInterface I2C_OpenChannel" );
				}
				_inheritedHandle = false;
			}
			FtI2CChannelConfig config;
			config.ClockRate = clockSpeed;
			config.LatencyTimer = 16;
			config.Options = FtI2COptions.EnableDriveOnlyZero;
			ftStatus = I2C_InitChannel( _ftHandle, ref config );
			switch( ftStatus )
			{
				// Not-opened releases the handle too, then falls through to the throw below.
				case FtResult.FT_DEVICE_NOT_OPENED:
					{
						Dispose();
						break;
					}
				case FtResult.FT_OK:
					{
						_locationId = locationId;
						// Disable3PhaseClocking is never set in config, so this always passes
						// true.
						_clockSpeed = GetActualClockSpeed( clockSpeed, ((config.Options & FtI2COptions.
                            Disable3PhaseClocking) == 0), (FtDeviceType)chanInfo.Type );
                        _infoNode = new DeviceInfoNode( chanInfo );
                        _isHighSpeed = ( chanInfo.Flags & FtDeviceFlags.HiSpeed ) != 0;
                        return;
				    }
				default:
					{
						// On FT_INVALID_HANDLE the handle is neither closed nor cleared before the
						// throw; other unexpected statuses release it through Dispose first.
						if( ftStatus != FtResult.FT_INVALID_HANDLE )
						{
							Dispose();
						}
                        break;
				    }
			}
			throw new FTDIException( ftStatus, "FTDIUSBInterface::FTDIUSBInterface I2C_InitChannel" );
		}

		public void Dispose()
		{
			if( _ftHandle == IntPtr.Zero )
			{
				return;
			}
			if( !_inheritedHandle )
			{
				I2C_CloseChannel( _ftHandle );
			}
			// The location and clock stay, so that Read and Write can reopen the channel.
			_ftHandle = IntPtr.Zero;
		}

		/// <summary>
		/// Reads the GPIO byte as a liveness check; the value is discarded, only FT_OK counts, and
		/// a closed channel is not reopened.
		/// </summary>
		public Boolean Ping()
		{
			byte b = 0;
			if( FT_ReadGPIO( _ftHandle, out b ) != FtResult.FT_OK )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns only for FT_OK; every other status throws. For FT_IO_ERROR,
		/// FT_DEVICE_NOT_OPENED, FT_INVALID_HANDLE and FT_INVALID_PARAMETER it first reruns
		/// SetupDevice with the stored location and clock so the next call gets a fresh channel,
		/// but the failed transfer is reported, not retried.
		/// </summary>
		private void ResultCheckWrapper( FtResult ftStatus, String excMessage )
		{
			Exception setupExc = null;
			Boolean neededToClear = false;
			if( ftStatus == FtResult.FT_OK )
			{
				return;
			}
			else if( ftStatus == FtResult.FT_IO_ERROR || ftStatus == FtResult.FT_DEVICE_NOT_OPENED || ftStatus ==
                FtResult.FT_INVALID_HANDLE || ftStatus == FtResult.FT_INVALID_PARAMETER )
			{
                // Invalid parameter with no handle held is the only case where a failing re-setup
                // replaces the original error.
                neededToClear = ftStatus == FtResult.FT_INVALID_PARAMETER && _ftHandle == IntPtr.Zero;
                // The old handle is closed before re-setup only for FT_IO_ERROR,
                // FT_DEVICE_NOT_OPENED, or FT_INVALID_PARAMETER while a handle is held.
                Boolean keepHandle = ftStatus == FtResult.FT_INVALID_HANDLE | neededToClear;
				try
				{
					SetupDevice( _locationId, _clockSpeed, !keepHandle );
				}
				catch( Exception exc )
				{
					setupExc = exc;
				}
			}
			// In every other case a setup failure rides along as the inner exception below.
			if( neededToClear && setupExc != null )
			{
				throw setupExc;
			}
			// A failed write becomes a size mismatch with zero counts, so its text omits them.
			if( ftStatus == FtResult.FT_FAILED_TO_WRITE_DEVICE )
			{
				throw new TransferSizeMismatchException( 0, 0, true, excMessage );
			}
			throw new FTDIException( ftStatus, excMessage, setupExc );
		}

		// Implementation of II2CInterface
		public Byte[] Read( Byte addr, int count )
		{
			if( _ftHandle == IntPtr.Zero )
			{
				SetupDevice( _locationId, _clockSpeed, false );
			}
			// Drops the read/write bit and keeps 7 bits, e.g. 0xA0 and 0xA1 both become 0x50.
			UInt32 address = (UInt32)( ( addr >> 1 ) & 0x7f );
			byte[] data = new byte[count];
			UInt32 transferCount = 0;
			// Start and stop frame the read as one transaction, and the last byte is nacked to end
			// it.
			FtI2CTransferOptions options = FtI2CTransferOptions.StartBit | FtI2CTransferOptions.StopBit | FtI2CTransferOptions.NackLastByte;
			FtResult ftStatus = I2C_DeviceRead( _ftHandle, address, (UInt32)count, data, out transferCount, options );
			// FT_DEVICE_NOT_FOUND from a transfer is reported with the single-missing-ack wording.
			if( ftStatus == FtResult.FT_DEVICE_NOT_FOUND )
			{
				throw new AckFailureException( 0, 1, 1, "FTDIUSBInterface::Read" );
			}
			ResultCheckWrapper( ftStatus, "FTDIUSBInterface::Read I2C_DeviceRead" );
			// Even with FT_OK, a short read throws rather than returning partial data.
			if( transferCount != data.Length )
			{
				throw new TransferSizeMismatchException( (UInt32)data.Length, transferCount, false, "FTDIUSBInterface::Read I2C_DeviceRead" );
			}
			return data;
		}
		public void Write( Byte addr, Byte[] data, Boolean expectResponse )
		{
			if( _ftHandle == IntPtr.Zero )
			{
				SetupDevice( _locationId, _clockSpeed, false );
			}
			UInt32 address = (UInt32)( ( addr >> 1 ) & 0x7f );
			FtI2CTransferOptions options = FtI2CTransferOptions.StartBit | FtI2CTransferOptions.StopBit;
			// Without expectResponse, BreakOnNack stays off, so the write runs on even if bytes
			// are nacked.
			if( expectResponse )
			{
				options |= FtI2CTransferOptions.BreakOnNack;
			}
			options |= FtI2CTransferOptions.FastTransferBytes;
			UInt32 writeCount = 0;
			FtResult ftStatus = I2C_DeviceWrite( _ftHandle, address, (UInt32)data.Length, data, out writeCount, options );
			if( ftStatus == FtResult.FT_DEVICE_NOT_FOUND )
			{
				// When no response is expected this status is ignored, though the count check
				// below still applies.
				if( expectResponse )
				{
					throw new AckFailureException( 0, 1, 1, "FTDIUSBInterface::Write" );
				}
			}
			else
			{
				ResultCheckWrapper( ftStatus, "FTDIUSBInterface::Write I2C_DeviceWrite" );
			}
			if( writeCount != data.Length )
			{
				throw new TransferSizeMismatchException( (UInt32)data.Length, writeCount, true, "FTDIUSBInterface::Write I2C_DeviceWrite" );
			}
		}

        public Byte[] WriteThenRead( Byte addr, Byte[] data, Int32 readCount, Boolean expectResponse )
		{
			Write( addr, data, expectResponse );
			// Bit 0 marks the read half, but Read shifts it away, so both halves use the same
			// 7-bit address.
			addr |= 1;
			return Read( addr, readCount );
		}
	}
}
