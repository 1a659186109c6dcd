/*
 * Serializes one PLU record into a byte frame. The constructor fills identity, names, price and
 * department, and every other field defaults to zero. GetByteDataArray then writes a fixed header,
 * every field in a fixed order, an optional message, a terminator, a checksum and a carriage
 * return. Multi-byte numbers come from BitConverter in machine byte order, which is little-endian
 * on x86 and x64. Text goes through ReCodeName, which turns each character into exactly one byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DordeRen
{
    class PLUCas
    {
        /// <summary>
        /// Fixed byte widths of the three name fields. Shorter names are zero-padded and longer
        /// ones are cut, so the names always take 85 bytes per record.
        /// </summary>
        private const int name1len = 40;
        private const int name2len = 40;
        private const int name3len = 5;

        public ushort Departament { get; set; } = 0; // ( 2bytes )
        public uint PLU { get; set; } = 0; // ( 4bytes )
        public byte PLUType { get; set; } = 0; // ( 1bytes ) < PLUTypeNormal, PLUTypeDecorative, PLU CONSTANT Type, TareTypeNormal
        public string Name1 { get; set; } 
        public string Name2 { get; set; }
        public string Name3 { get; set; }

        // AUX Infomation
        public ushort Group { get; set; } = 0; // ( 2bytes )
        public ushort Label { get; set; } = 0; // ( 2bytes )
        public ushort AuxLabel { get; set; } = 0; // ( 2bytes )
        public ushort Origin { get; set; } = 0; // ( 2bytes )
        public byte UnitWeight { get; set; } = 0; // ( 1bytes ), UNIT_Weight, UNIT_100g, UNIT_Pound

        // PCS Informationl....
        public uint FixedWeight { get; set; } = 0; // Fixed Weight... for PCS (4bytes)
        public uint ItemCode { get; set; } = 0; // Item Code ...(4bytes)
        public ushort PCS { get; set; } = 0; // PCS digit..2bytes
        public byte PCSSymbol { get; set; } = 0; // PCS DIgit Symbol 0 ~ 9...( 1 byte)
        public byte UseFixedPriceType { get; set; } = 0; // 0 : 가변가격(0, 1의 자리가 가변), 1 : 고정가격 ( 1 Byte )
        public uint UnitPrice { get; set; } = 0; // Unit Price ( 4 Bytes)
        public uint SpecialPrice { get; set; } = 0; // Special Price ( 4Bytes ), <- Qty 에 따른 각각 단가, API에서는 X

        // Tare Information......
        public uint TareWeight { get; set; } = 0; // ( 4bytes )
        public byte TareNumber { get; set; } = 0; // ( 1byte )

        // Barcode Infomation....
        public ushort Barcode { get; set; } = 0; // ( 2bytes )
        public ushort AuxBarcode { get; set; } = 0; // ( 2bytes )

        // Date Information....
        public ushort ProducedDate { get; set; } = 0; // ProducdedDate Info
        public ushort PackedDate { get; set; } = 0; // Packed Date Info
        public byte PackedTime { get; set; } = 0; // ( 1 byte) 
        public uint SellByDate { get; set; } = 0; // Year, Month, Date In order of ( 4Bytes )
        public byte SellByTime { get; set; } = 0; // ( 1byte )

        // Misc Information....
        public ushort MessageNumber { get; set; } = 0; // ( 2 bytes )
        public ushort TraceNumber { get; set; } = 0; // ( 2 bytes )
        public ushort NutritionNumber { get; set; } = 0; // ( 2 bytes )
        public byte SaleMessageNumber { get; set; } = 0; // ( 1byte)
        public string DirectMessage { get; set; } = null; // Message....~ 
        public byte CheckSum { get; set; }  = 0;

        /// <summary>
        /// Maps specific character code values to single output bytes for ReCodeName. Values above
        /// 0x7F that are missing here fall through to the range check or a plain byte cast.
        /// </summary>
        private Dictionary<uint, byte> armUTF = new Dictionary<uint, byte> {
            {1329, 0xB2}, {1330, 0xB4}, {1331, 0xB6}, {1332, 0xB8}, {1333, 0xBA}, {1334, 0xBC}, {1335, 0xBE}, {1336, 0xC0}, {1337, 0xC2}, {1338, 0xC4},
            {1339, 0xC6}, {1340, 0xC8}, {1341, 0xCA}, {1342, 0xCC}, {1343, 0xCE}, {1344, 0xD0}, {1345, 0xD2}, {1346, 0xD4}, {1347, 0xD6}, {1348, 0xD8},
            {1349, 0xDA}, {1350, 0xDC}, {1351, 0xDE}, {1352, 0xE0}, {1353, 0xE2}, {1354, 0xE4}, {1355, 0xE6}, {1356, 0xE8}, {1357, 0xEA}, {1358, 0xEC},
            {1359, 0xEE}, {1360, 0xF0}, {1361, 0xF2}, {1362, 0xF4}, {1363, 0xF6}, {1364, 0xF8}, {1365, 0xFA}, {1366, 0xFC}, {1377, 0xB3}, {1378, 0xB5},
            {1379, 0xB7}, {1380, 0xB9}, {1381, 0xBB}, {1382, 0xBD}, {1383, 0xBF}, {1384, 0xC1}, {1385, 0xC3}, {1386, 0xC5}, {1387, 0xC7}, {1388, 0xC9},
            {1389, 0xCB}, {1390, 0xCD}, {1391, 0xCF}, {1392, 0xD1}, {1393, 0xD3}, {1394, 0xD5}, {1395, 0xD7}, {1396, 0xD9}, {1397, 0xDB}, {1398, 0xDD},
            {1399, 0xDF}, {1400, 0xE1}, {1401, 0xE3}, {1402, 0xE5}, {1403, 0xE7}, {1404, 0xE9}, {1405, 0xEB}, {1406, 0xED}, {1407, 0xEF}, {1408, 0xF1},
            {1409, 0xF3}, {1410, 0xF5}, {1411, 0xF7}, {1412, 0xF9}, {1413, 0xFB}, {1414, 0xFD}, {1415, 0xBB},
        };

        /// <summary>
        /// Every frame starts with these 10 bytes; the checksum skips the first two of them.
        /// </summary>
        public byte[] Head = new byte[] { 0x57, 0x4C, 0x00, 0x00, 0x00, 0x00, 0x2C, 0x93, 0x00, 0x3A };
        public byte Last = 0x3A;
        public byte CR = 0x0D;

        /// <summary>
        /// Narrowing casts apply here. Type and dep are cut to their low byte, so dep 300 becomes
        /// 44 before being widened into the ushort Departament. Negative plu, code or price values
        /// wrap around as uint. A null or empty message leaves DirectMessage null, which omits it
        /// from the frame.
        /// </summary>
        public PLUCas(int plu, int code, string name1, string name2, string name3, string message, int price, int type, int dep)
        {
            PLU = (uint)plu;
            ItemCode = (uint)code;
            Name1 = name1;
            Name2 = name2;
            Name3 = name3;
            if (!String.IsNullOrEmpty(message))
                DirectMessage = message;
            UnitPrice = (uint)price;
            PLUType = (byte)type;
            Departament = (byte)dep;
        }

        private char[] SetStringToCharArray(string text, int len)
        {
            char[] chars = new char[len];
            if (!String.IsNullOrEmpty(text))
            {
                for (int i = 0; i < len && i < text.Length; i++)
                    chars[i] = text[i];
            }
            return chars;
        }

        /// <summary>
        /// Without a message the frame is 160 bytes: 10 header bytes, 147 field bytes, then
        /// terminator, checksum and CR. The order and widths here define the layout, so reordering
        /// lines or changing a property's type changes the bytes every receiver gets.
        /// </summary>
        public byte[] GetByteDataArray()
        {
            List<byte> data = new List<byte>();
            data.AddRange(Head);
            data.AddRange(BitConverter.GetBytes(Departament));
            data.AddRange(BitConverter.GetBytes(PLU));
            data.Add(PLUType);
            data.AddRange(ReCodeName(Name1, name1len));
            data.AddRange(ReCodeName(Name2, name2len));
            data.AddRange(ReCodeName(Name3, name3len));
            data.AddRange(BitConverter.GetBytes(Group));
            data.AddRange(BitConverter.GetBytes(Label));
            data.AddRange(BitConverter.GetBytes(AuxLabel));
            data.AddRange(BitConverter.GetBytes(Origin));
            data.Add(UnitWeight);

            data.AddRange(BitConverter.GetBytes(FixedWeight));
            data.AddRange(BitConverter.GetBytes(ItemCode));
            data.AddRange(BitConverter.GetBytes(PCS));
            data.Add(PCSSymbol);
            data.Add(UseFixedPriceType);
            data.AddRange(BitConverter.GetBytes(UnitPrice));
            data.AddRange(BitConverter.GetBytes(SpecialPrice));
            data.AddRange(BitConverter.GetBytes(TareWeight));
            data.Add(TareNumber);

            data.AddRange(BitConverter.GetBytes(Barcode));
            data.AddRange(BitConverter.GetBytes(AuxBarcode));
            data.AddRange(BitConverter.GetBytes(ProducedDate));
            data.AddRange(BitConverter.GetBytes(PackedDate));
            data.Add(PackedTime);
            data.AddRange(BitConverter.GetBytes(SellByDate));
            data.Add(SellByTime);

            data.AddRange(BitConverter.GetBytes(MessageNumber));
            data.AddRange(BitConverter.GetBytes(TraceNumber));
            data.AddRange(BitConverter.GetBytes(NutritionNumber));
            data.Add(SaleMessageNumber);
            // Unlike the names, the message is not fixed-width. Its buffer is its own length plus
            // one byte for each occurrence of the counted character.
            if (DirectMessage != null)
                data.AddRange(ReCodeName(DirectMessage, DirectMessage.Length + DirectMessage.Count(c => c == 'և')));
            data.Add(Last);
            // The checksum covers everything added so far except the first two header bytes. It
            // includes the terminator but not the CR appended after it.
            data.Add(GetSumCheck(data));
            data.Add(CR);
            return data.ToArray();
        }

        /// <summary>
        /// Produces exactly nameLength bytes, one per character, zero-padded. Characters below 0x80
        /// are copied and table hits use the table byte. U+0410 to U+044F are shifted down by
        /// 0x350, so 0x410 becomes 0xC0 and 0x44F becomes 0xFF. Any other character keeps only its
        /// low byte, so U+20AC becomes 0xAC.
        /// </summary>
        private byte[] ReCodeName(string name, int nameLength)
        {
            byte[] newName = new byte[nameLength];
            if (!String.IsNullOrEmpty(name))
            {
                int i = 0;
                for (; i < name.Length && i < nameLength; i++)
                {
                    uint val = name[i];
                    if (val < 0x80)
                        newName[i] = (byte)(name[i]);
                    else if (armUTF.ContainsKey(val))
                    {
                        newName[i] = armUTF[val];
                        // For code 1415 a further character is inserted right after it, and the
                        // loop reads it on the next pass. This one input character therefore fills
                        // two output bytes and can push later characters past nameLength.
                        if (val.Equals(1415))
                        {
                            name = name.Insert(i + 1, Convert.ToString('ւ'));
                        }
                    }
                    else
                    {
                        bool isRUS = !(val < 0x410 || val > 0x44f);
                        newName[i] = isRUS ? (byte)(val - 0x350) : (byte)(name[i]);
                    }
                }
            }
            return newName;
        }

        /// <summary>
        /// Adds the bytes from index 2 onward as an int and keeps the low byte; for example, a sum
        /// of 0x1234 gives 0x34.
        /// </summary>
        private byte GetSumCheck(List<byte> list)
        {
            int sum = 0;
            for (int i = 2; i < list.Count; i++)
                sum += list[i];
            return (byte)(sum % 0x100);
        }
    }
}
