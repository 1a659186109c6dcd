/*
 * Sends a list of PLU items to a TM-x scale over TCP port 4001, as one ASCII record per item
 * ending in CRLF. Download builds each record with GetRecord, which encodes the name through
 * GetAreaCodes, and writes the records in list order without reading any reply.
 */
using System;
using System.Net.Sockets;
using System.Text;

using DordeRen.Properties;

namespace DordeRen
{
    class JHScaleTMx
    {
        private const int portDevice = 4001;
        private const int zeroFieldsLength = 59;

        private string ip;

        public JHScaleTMx(string _ip)
        {
            ip = _ip;
        }

        public bool Download(PLUs plus)
        {
            bool flag = false;
            bool Swap = Settings.Default.Swap;
            try
            {
                TcpClient client = new TcpClient(ip, portDevice);
                client.SendTimeout = 5000;
                NetworkStream stream = client.GetStream();
                foreach (PLU item in plus.items)
                {
                    // With Swap off, Plu fills the first field and Code the second, and each is
                    // replaced by the other when blank. With Swap on, the two trade places. With
                    // DecimalPoint 2, a price of 4.35 becomes 435. A non-numeric value throws,
                    // which ends Download with false.
                    byte[] data = Encoding.ASCII.GetBytes(GetRecord(
                        (!string.IsNullOrWhiteSpace(item.Plu) && !Swap) ? Convert.ToInt32(item.Plu) : Convert.ToInt32(item.Code),
                        (!string.IsNullOrWhiteSpace(item.Code) && !Swap) ? Convert.ToInt32(item.Code) : Convert.ToInt32(item.Plu),
                        item.Name,
                        (Int32)Math.Round(item.Price * Math.Pow(10, Settings.Default.DecimalPoint)),
                        item.Type));
                    stream.Write(data, 0, data.Length);
                }
                stream.Close();
                client.Close();
                flag = true;
            }
            catch
            {

            }
            // Any failure returns false, but records already written stay sent.
            return flag;
        }

        private string GetRecord(int plu, int code, string name, int price, int type)
        {
            // For example, PLU 7, code 123, price 435 and type 1 give "!0V0007A0000123000435"
            // followed by "1". The type is not padded.
            return "!0V" + plu.ToString("D4") + "A" + code.ToString("D7") + price.ToString("D6") + type
                + new string('0', zeroFieldsLength) + "B" + GetAreaCodes(name) + "CDE\r\n";
        }

        private string GetAreaCodes(string name)
        {
            StringBuilder codes = new StringBuilder();
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            foreach (char c in name)
            {
                byte[] b = gb2312.GetBytes(c.ToString());
                // A two-byte character gives each byte minus 0xA0 as two digits. A single byte
                // above 0x20 gives "03" plus the byte minus 0x20, so 'T' (0x54) becomes "0352". A
                // space gives "0101".
                if (b.Length == 2)
                    codes.Append((b[0] - 0xA0).ToString("D2") + (b[1] - 0xA0).ToString("D2"));
                else if (b[0] > 0x20)
                    codes.Append("03" + (b[0] - 0x20).ToString("D2"));
                else
                    codes.Append("0101");
            }
            return codes.ToString();
        }
    }
}
