/*
 * Transport for I2C transfers; EVVEFENIsp passes addresses already shifted to 8-bit form.
 */
using System;

namespace BelteLor.ISP
{
    public interface II2CInterface : IDisposable
    {
        byte[] Read(byte addr, int count);
        void Write(byte addr, byte[] data, bool expectResponse);
        byte[] WriteThenRead(byte addr, byte[] data, int readCount, bool expectResponse);
    }
}
