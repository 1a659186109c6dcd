/*
 * Converts a PLUs collection into PLUCas records and sends them one by one over TCP to the host
 * given at construction, on port 20304. GetLikePlus chooses the two numeric codes from the Swap
 * setting and scales the price by DecimalPoint. The list overload of Download writes each record's
 * bytes and reads a reply into the same buffer. GetHex and Hexer render a record's bytes as
 * space-separated hex pairs.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using DordeRen.Properties;

namespace DordeRen
{
    class Cas
    {
        string IP;
        Int32 Port = 20304;
        private readonly char[] _hexDigits = "0123456789ABCDEF".ToCharArray();

        public Cas(string ip)
        {
            IP = ip;
        }

        /// <summary>
        /// Sends the items during construction with no surrounding catch, so any connection or
        /// conversion error is thrown from the constructor.
        /// </summary>
        public Cas(string ip, PLUs _plus)
        {
            IP = ip;            
            Download(GetLikePlus(_plus));
        }

        /// <summary>
        /// Any exception from conversion or sending is swallowed, and the method then returns
        /// false.
        /// </summary>
        public bool Download(PLUs plus)
        {
            Boolean res = false;
            try
            {
                res = Download(GetLikePlus(plus));
            }
            catch
            {

            }

            return res;

        }

        private List<PLUCas> GetLikePlus(PLUs _plus)
        {
            List<PLUCas> LikePlu = new List<PLUCas>();
            Boolean swap = Settings.Default.Swap;

            foreach (PLU plu in _plus.items)
            {
                // When Swap is false, the first value is Plu and the second is Code, and either
                // falls back to the other field when it is blank; when Swap is true, both take the
                // other field, giving Code then Plu. The price is scaled and rounded, so 12.34
                // with DecimalPoint 2 becomes 1234.
                LikePlu.Add(new PLUCas((!String.IsNullOrWhiteSpace(plu.Plu) && !swap) ? Convert.ToInt32(plu.Plu) : Convert.ToInt32(plu.Code),
                    (!String.IsNullOrWhiteSpace(plu.Code) && !swap) ? Convert.ToInt32(plu.Code) : Convert.ToInt32(plu.Plu),
                    plu.Name,
                    null,
                    null,
                    null,
                    (Int32)Math.Round(plu.Price * Math.Pow(10,Settings.Default.DecimalPoint)),
                    plu.Type + 1,
                    1));

            }
            return LikePlu;
        }

        /// <summary>
        /// The return value reflects only the reply to the last item; an empty list returns false
        /// after opening and closing the connection.
        /// </summary>
        public Boolean Download(List<PLUCas> plus)
        {
            Boolean res = false;
            TcpClient client = new TcpClient(IP, Port);
            client.SendTimeout = 5000;
            client.ReceiveTimeout = 5000;
            NetworkStream stream = client.GetStream();
            stream.WriteTimeout = 5000;

            byte[] data;
            foreach (var p in plus)
            {
                data = p.GetByteDataArray();
                stream.Write(data, 0, data.Length);
                Int32 count = stream.Read(data, 0, data.Length);
                
                res = IsOK(data, count);

            }

            stream.Close();
            client.Close();

            return res;
        }

        Boolean IsOK(Byte[] data, Int32 count)
        {
            return true;
        }

        internal string GetHex(PLUCas plu)
        {
            return  Hexer(plu.GetByteDataArray());
        }

        private string Hexer(byte[] arr)
        {
            string sx = ToHexString(arr);

            // Walks backwards so that inserted spaces do not shift positions still to be visited:
            // "0A1B2C" gets a space at index 4, then at index 2, giving "0A 1B 2C".
            for (var i = sx.Length - 1; i > 0; i--)
            {
                if (i % 2 == 0) sx = sx.Insert(i, " ");
            }
            return sx;
        }

        public string ToHexString(byte[] bytes)
        {
            var chars = new char[bytes.Length * 2];
            for (var i = 0; i < bytes.Length; i++)
            {
                int b;
                // The quotient is the high nibble and b is the low one, so 0xAB (171) gives 10 and
                // 11, written as "AB".
                var rem = Math.DivRem(bytes[i], 16, out b);

                chars[2 * i] = _hexDigits[rem];
                chars[2 * i + 1] = _hexDigits[b];
            }
            return new string(chars);
        }


    }
}
