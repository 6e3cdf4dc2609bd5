/*
 * Frame check of the HPR binary file transfer (HPR.cs): CRC-16/CCITT-FALSE, that is polynomial
 * 0x1021, initial value 0xFFFF, no reflection, no final XOR ("123456789" gives 0x29B1). The HPR
 * frames carry Value low byte first.
 */
namespace GarlaFen
{
    public class CRC16
    {
        private ushort crc = 0xFFFF;

        public ushort Value { get { return crc; } }

        public void Update(byte[] data)
        {
            Update(data, 0, data.Length);
        }

        public void Update(byte[] data, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 0x8000) != 0) crc = (ushort)((crc << 1) ^ 0x1021);
                    else crc = (ushort)(crc << 1);
                }
            }
        }
    }
}
