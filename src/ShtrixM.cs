/*
 * Sends product records to a networked device over UDP, one fixed-size frame per record, and waits
 * for a reply to each. Records come from a PLUs list through Download, or from DataTable rows
 * through a constructor. WritePLU packs each record into a 91-byte frame, and SendMessage sends
 * that frame to port 1111 and returns the reply or null. The UdpClient is created by Download or
 * by the DataTable constructor and is shared by later sends; the finalizer closes it.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Data;
using System.Collections.Generic;

using DordeRen.Properties;

namespace DordeRen
{
    class ShtrixM
    {
        /// <summary>
        /// Byte offsets and widths of the fields inside the frame that WritePLU builds; bytes that
        /// no written field covers stay zero.
        /// </summary>
        private const int pluStart = 7;
        private const int pluLength = 2;
        private const int codeStart = 9;
        private const int codeLength = 4;
        private const int nameStart = 13;
        private const int nameLength = 28;
        private const int priceStart = 69;
        private const int priceLength = 4;
        private const int typeStart = 81;
        private const int typeLength = 1;
        private const int dataLengthPLU = 91;
        private const int portDevice = 1111;
        private const int portLocal = 2000;

        private string exit;
        PLUs plus;
        private string ip = "192.168.0.202";
        UdpClient udpSender = null;

        /// <summary>
        /// Maps code points at or above 0x80 to the single byte sent for each. Entries 0x0531 to
        /// 0x0556 and 0x0561 to 0x0586 map to the same bytes in order, so both ranges produce
        /// identical output.
        /// </summary>
        Dictionary<uint, byte> armUTF = new Dictionary<uint, byte>()
        {
            {0x0531, 0xE0},
            {0x0532, 0xC1},
            {0x0533, 0xC3},
            {0x0534, 0xE4},
            {0x0535, 0xE5},
            {0x0536, 0xC7},
            {0x0537, 0xDD},
            {0x0538, 0xA8},
            {0x0539, 0xD3},
            {0x053A, 0xC6},
            {0x053B, 0xE8},
            {0x053C, 0xCB},
            {0x053D, 0xD9},
            {0x053E, 0xF6},
            {0x053F, 0xCA},
            {0x0540, 0xD5},
            {0x0541, 0xDF},
            {0x0542, 0xFA},
            {0x0543, 0xFC},
            {0x0544, 0xCC},
            {0x0545, 0xC9},
            {0x0546, 0xCD},
            {0x0547, 0xF8},
            {0x0548, 0xEE},
            {0x0549, 0xD7},
            {0x054A, 0xCF},
            {0x054B, 0xFB},
            {0x054C, 0xDE},
            {0x054D, 0xD1},
            {0x054E, 0xC2},
            {0x054F, 0xF2},
            {0x0550, 0xD0},
            {0x0551, 0xB3},
            {0x0552, 0xB4},
            {0x0553, 0xB5},
            {0x0554, 0xB6},
            {0x0555, 0xB7},
            {0x0556, 0xF4},
            {0x0561, 0xE0},
            {0x0562, 0xC1},
            {0x0563, 0xC3},
            {0x0564, 0xE4},
            {0x0565, 0xE5},
            {0x0566, 0xC7},
            {0x0567, 0xDD},
            {0x0568, 0xA8},
            {0x0569, 0xD3},
            {0x056A, 0xC6},
            {0x056B, 0xE8},
            {0x056C, 0xCB},
            {0x056D, 0xD9},
            {0x056E, 0xF6},
            {0x056F, 0xCA},
            {0x0570, 0xD5},
            {0x0571, 0xDF},
            {0x0572, 0xFA},
            {0x0573, 0xFC},
            {0x0574, 0xCC},
            {0x0575, 0xC9},
            {0x0576, 0xCD},
            {0x0577, 0xF8},
            {0x0578, 0xEE},
            {0x0579, 0xD7},
            {0x057A, 0xCF},
            {0x057B, 0xFB},
            {0x057C, 0xDE},
            {0x057D, 0xD1},
            {0x057E, 0xC2},
            {0x057F, 0xF2},
            {0x0580, 0xD0},
            {0x0581, 0xB3},
            {0x0582, 0xB4},
            {0x0583, 0xB5},
            {0x0584, 0xB6},
            {0x0585, 0xB7},
            {0x0586, 0xF4},
            {0x0587, 0xE5}
        };

        public ShtrixM(string _ip)
        {
            ip = _ip;
        }

        /// <summary>
        /// Reads DataTable columns as 0 plu, 1 name, 2 code and 3 price, and sends each row at
        /// once, ignoring the reply. A null ipaddress keeps the preset address.
        /// </summary>
        public ShtrixM(string ipaddress, DataTable data)
        {
            if (ipaddress != null)
                ip = ipaddress;
            udpSender = new UdpClient();
            foreach (DataRow row in data.Rows)
                WritePLU(Convert.ToUInt32(row[0]), Convert.ToUInt32(row[2]), Convert.ToString(row[1]), Convert.ToUInt32(row[3]));
        }

        public ShtrixM(string _ip, PLUs plus)
        {
            ip = _ip;
            Download(plus);
        }

        /// <summary>
        /// Returns true only if every record got a reply. The flag resets before each send, a null
        /// reply stops the loop with false, and any exception also returns false. An empty list
        /// returns false.
        /// </summary>
        public bool Download(PLUs plus)
        {
            bool flag = false;
            bool Swap = Settings.Default.Swap;
            try
            {
                udpSender = new UdpClient();
                udpSender.Client.SendTimeout = 5000;
                foreach (PLU item in plus.items)
                {
                    flag = false;
                    // With Swap off, a non-blank Plu fills the PLU slot and Code fills the code
                    // slot, and a blank one falls back to the other field. With Swap on, Code goes
                    // to the PLU slot and Plu to the code slot. Convert rounds Price to even, so
                    // 12.5 becomes 12 and 13.5 becomes 14.
                    if (WritePLU(
                        (!string.IsNullOrWhiteSpace(item.Plu) && !Swap) ? Convert.ToUInt32(item.Plu) : Convert.ToUInt32(item.Code),
                        (!string.IsNullOrWhiteSpace(item.Code) && !Swap) ? Convert.ToUInt32(item.Code) : Convert.ToUInt32(item.Plu),
                        item.Name,
                        Convert.ToUInt32(item.Price)) == null)
                        break;
                    flag = true;
                };
            }
            catch
            {
                
            }
            return flag;
        }

        ~ShtrixM()
        {
            if (udpSender != null)
                udpSender.Close();
        }

        /// <summary>
        /// Sends one datagram and waits for a reply, and any socket error yields null. Receive
        /// overwrites receiver with the sender's address, so portLocal only sets its starting
        /// value.
        /// </summary>
        public byte[] SendMessage(byte[] content)
        {
            byte[] receive = null;
            IPEndPoint device = new IPEndPoint(IPAddress.Parse(ip), portDevice);
            IPEndPoint receiver = new IPEndPoint(IPAddress.Any, portLocal);
            try
            {
                udpSender.Send(content, content.Length, device);
                receive = udpSender.Receive(ref receiver);
            }
            catch
            { }
            return receive;
        }

        /// <summary>
        /// For example, plu 300, code 5 and price 1250 put 2C 01 at offset 7, 05 00 00 00 at 9 and
        /// E2 04 00 00 at 69 on a little-endian machine.
        /// </summary>
        public byte[] WritePLU( uint plu, uint code, string name, uint price)
        {
            byte[] ret = new byte[dataLengthPLU];
            byte[] prefix = new byte[7] { 0x02, 0x57, 0x57, 0x30, 0x30, 0x33, 0x30 };
            for (int i = 0; i < prefix.Length; i++)
                ret[i] = prefix[i];
            byte[] Plu = GetPLUByte(plu);
            for (int i = 0; i < Plu.Length; i++)
                ret[pluStart + i] = Plu[i];
            byte[] Code = GetByteCode(code);
            for (int i = 0; i < Code.Length; i++)
                ret[codeStart + i] = Code[i];
            byte[] Name = GetByteName(name);
            for (int i = 0; i < Name.Length; i++)
                ret[nameStart + i] = Name[i];
            byte[] Price = GetBytePrice(price);
            for (int i = 0; i < Price.Length; i++)
                ret[priceStart + i] = Price[i];

            return SendMessage(ret);
        }

        /// <summary>
        /// Only the low two bytes are kept, so 70000 (0x11170) is sent as 4464 (0x1170).
        /// </summary>
        private byte[] GetPLUByte(uint plu)
        {
            byte[] ret = new byte[pluLength];
            byte[] _plu = IntToByteArray(plu);
            for (int i = 0; i < pluLength; i++)
                ret[i] = _plu[i];
            return ret;
        }

        private byte[] GetByteCode(uint code)
        {
            byte[] ret = new byte[codeLength];
            byte[] _code = IntToByteArray(code);
            for (int i = 0; i < codeLength; i++)
                ret[i] = _code[i];
            return ret;
        }

        private byte[] GetByteName(string name)
        {
            byte[] ret = new byte[nameLength];
            byte[] _name = ReCodeName(name);
            for (int i = 0; i < _name.Length; i++)
                ret[i] = _name[i];
            return ret;
        }

        /// <summary>
        /// Names are cut to 28 characters and shorter names are padded with zero bytes. Characters
        /// below 0x80 are sent as their own code, others go through armUTF, and unmapped ones
        /// become 0x20.
        /// </summary>
        private byte[] ReCodeName(string name)
        {
            byte[] ret = new byte[nameLength];
            for (int i = 0; i < name.Length && i < nameLength; i++)
                ret[i] = (name[i] >= 0x80) ? ((!armUTF.ContainsKey(name[i]))? (byte)0x20 : armUTF[name[i]]) : (byte)name[i];
            return ret;
        }

        private byte[] GetBytePrice(uint price)
        {
            byte[] ret = new byte[priceLength];
            byte[] _price = IntToByteArray(price);
            for (int i = 0; i < priceLength; i++)
                ret[i] = _price[i];
            return ret;
        }

        /// <summary>
        /// Byte order follows the machine. On little-endian hardware the lowest byte comes first,
        /// which is what the width helpers keep.
        /// </summary>
        private byte[] IntToByteArray(uint value)
        {
            return BitConverter.GetBytes(value);
        }
    }
}
