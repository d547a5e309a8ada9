namespace BelteLor.ISP
{
    /// <summary>
    /// CRC-8 as the chip's CRC engine computes it: MSB first, initial value 0, no final xor.
    /// </summary>
    public class CRC8Calc
    {
        private byte[] _table = new byte[256];

        public CRC8Calc(CRC8_POLY polynomial)
        {
            for (int i = 0; i < 256; i++)
            {
                int crc = i;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x80) != 0 ? (crc << 1) ^ (int)polynomial : crc << 1;
                }
                _table[i] = (byte)crc;
            }
        }

        public byte Checksum(byte[] data)
        {
            byte crc = 0;
            foreach (byte b in data)
            {
                crc = _table[crc ^ b];
            }
            return crc;
        }
    }
}
