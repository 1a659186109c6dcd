/*
 * Tests the scale drivers, the scale list and the report import against the real file system and
 * against loopback listeners on the ports the drivers use. The helpers start a listener before the
 * driver connects and return the bytes it received, so each test checks fixed offsets in one
 * frame, record or datagram. Parallel runs are off because the tests share those ports, the scales
 * file and Settings.Default.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DordeRen.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DordeRen.Tests
{
    public class ScaleManagerTests
    {
        private static PLUs Goods(params PLU[] items)
        {
            PLUs plus = new PLUs();
            plus.items.AddRange(items);
            return plus;
        }

        // A scale on 127.0.0.1 that takes one connection, keeps all it reads and answers each read when asked to.
        private static Task<byte[]> TcpScale(int port, bool answer)
        {
            // Start runs before the task is queued, so the port is already bound when the driver
            // connects; a connect made before Start would be refused.
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            return Task.Run(() =>
            {
                MemoryStream received = new MemoryStream();
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    byte[] buffer = new byte[4096];
                    int count;
                    // Read returns 0 once the driver closes its end. That ends the loop, and the
                    // task completes with every byte received.
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        received.Write(buffer, 0, count);
                        // The 0x06 reply serves drivers that wait for an answer. The TM-x test
                        // passes false because JHScaleTMx never reads.
                        if (answer)
                            stream.WriteByte(0x06);
                    }
                }
                listener.Stop();
                return received.ToArray();
            });
        }

        private static byte[] CasFrame(PLU plu)
        {
            Task<byte[]> scale = TcpScale(20304, true);
            Assert.True(new Cas("127.0.0.1").Download(Goods(plu)));
            Assert.True(scale.Wait(5000));
            return scale.Result;
        }

        [Fact]
        public void ImportReadsAReportUnderAnyRootNameCopiesItAndDeletesIt()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // Pointing the shared Path setting into a new temporary folder keeps the import away
            // from any other report file.
            Settings.Default.Path = Path.Combine(dir, "otchet.xml");
            File.WriteAllText(Settings.Default.Path, "<?xml version=\"1.0\" standalone=\"yes\"?>\n<Otchet>\n  <Report>\n"
                + "    <CodeSort>12</CodeSort>\n    <Code>2001</Code>\n    <GoodName>Apples</GoodName>\n"
                + "    <PriceOut2>4.5</PriceOut2>\n    <IsPiece>1</IsPiece>\n  </Report>\n</Otchet>\n");
            string moved = Path.Combine(dir, "moved.xml");

            // Load reads the file at Settings.Default.Path and leaves it at the given path, and
            // the checks below confirm that move.
            Report report = Assert.Single(NewDataSet.Load(moved));

            // Object arrays compare boxed values, so the codes must come back as strings,
            // PriceOut2 as a double and IsPiece as an int.
            Assert.Equal(new object[] { "12", "2001", "Apples", 4.5, 1 },
                new object[] { report.CodeSort, report.Code, report.GoodName, report.PriceOut2, report.IsPiece });
            Assert.True(File.Exists(moved));
            Assert.False(File.Exists(Settings.Default.Path));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ScaleListIsSavedAndLoadedBack()
        {
            // The list lives in a file named scales in the working directory, and deleting it
            // first keeps earlier runs out.
            File.Delete("scales");
            Scales scales = new Scales();
            scales.Add(new Scale("cas", "127.0.0.1", 0, true));
            scales.Add(new Scale("tm", "127.0.0.1", 1, false));
            scales.Add(new Scale("shtrih", "127.0.0.1", 2, true));
            scales.Edit(1, new Scale("tmx", "127.0.0.1", 1, true));
            // Worked through: cas, tm, shtrih; editing index 1 gives cas, tmx, shtrih; deleting
            // index 0 leaves tmx, shtrih. Load follows with no explicit save, so these calls have
            // to persist the list themselves.
            scales.Delete(0);

            Scales loaded = Scales.Load();

            Assert.Equal(new[] { "tmx 127.0.0.1 1 True", "shtrih 127.0.0.1 2 True" },
                loaded.items.Select(s => s.Name + " " + s.IP + " " + s.Type + " " + s.Active));
            File.Delete("scales");
        }

        [Fact]
        public void CasGetsAFramePerPLU()
        {
            byte[] frame = CasFrame(new PLU("12", "2001", "Apples", 4.35, 1));

            // The checks below read fixed offsets: the PLU number at 12, the name from 17, the
            // item code at 115 and the price at 123.
            Assert.Equal(160, frame.Length);
            Assert.Equal(12u, BitConverter.ToUInt32(frame, 12));
            Assert.Equal(2, frame[16]);
            Assert.Equal("Apples", Encoding.ASCII.GetString(frame, 17, 6));
            Assert.Equal(2001u, BitConverter.ToUInt32(frame, 115));
            Assert.Equal(435u, BitConverter.ToUInt32(frame, 123));
            // Byte 158 is the sum of bytes 2 to 157, cut to its low eight bits, and the last byte
            // is 0x0D.
            Assert.Equal((byte)frame.Skip(2).Take(156).Sum(b => b), frame[158]);
            Assert.Equal(0x0D, frame[159]);
        }

        [Fact]
        public void CasSwapsPLUNumberAndItemCode()
        {
            // Swap is shared, so the finally block puts it back even when an assert fails.
            Settings.Default.Swap = true;
            try
            {
                byte[] frame = CasFrame(new PLU("12", "2001", "Apples", 4.5, 0));

                Assert.Equal(2001u, BitConverter.ToUInt32(frame, 12));
                Assert.Equal(12u, BitConverter.ToUInt32(frame, 115));
            }
            finally
            {
                Settings.Default.Swap = false;
            }
        }

        [Theory]
        [InlineData("Хлеб", new byte[] { 0xD5, 0xEB, 0xE5, 0xE1 })]
        [InlineData("Մեղր և", new byte[] { 0xD8, 0xBB, 0xD5, 0xF1, 0x20, 0xBB, 0xF5 })]
        public void CasRecodesRussianAndArmenianNames(string name, byte[] expected)
        {
            byte[] frame = CasFrame(new PLU("1", "1", name, 1, 0));

            // The name is followed by a zero byte, so the check also covers where the name ends.
            Assert.Equal(expected, frame.Skip(17).Take(expected.Length));
            Assert.Equal(0, frame[17 + expected.Length]);
        }

        [Fact]
        public void CasDirectMessageKeepsEveryLetterOfTheArmenianLigature()
        {
            byte[] frame = new PLUCas(1, 1, "Tea", null, null, "աև", 100, 1, 1).GetByteDataArray();

            // The two message characters must produce four bytes, which sit just before the
            // frame's last two bytes.
            Assert.Equal(new byte[] { 0xB3, 0xBB, 0xF5, 0x3A }, frame.Skip(frame.Length - 6).Take(4));
        }

        [Fact]
        public void ScalesThatDoNotListenOrAnswerGetNothing()
        {
            PLUs goods = Goods(new PLU("12", "2001", "Apples", 4.5, 0));

            Assert.False(new Cas("127.0.0.1").Download(goods));
            Assert.False(new JHScaleTMx("127.0.0.1").Download(goods));
            Assert.False(new ShtrixM("::1").Download(goods));

            TcpListener silent = new TcpListener(IPAddress.Loopback, 20304);
            silent.Start();
            try
            {
                // The listener accepts the connection but never replies. Download runs on a task
                // so this thread can accept, and it must return false within 15 seconds.
                Task<bool> download = Task.Run(() => new Cas("127.0.0.1").Download(goods));
                using (TcpClient client = silent.AcceptTcpClient())
                    Assert.True(download.Wait(15000) && !download.Result);
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void TMxGetsARecordPerPLU()
        {
            Task<byte[]> scale = TcpScale(4001, false);

            Assert.True(new JHScaleTMx("127.0.0.1").Download(Goods(new PLU("7", "123", "Tea Чай", 4.35, 1))));

            Assert.True(scale.Wait(5000));
            // Trace: "!0V", PLU "0007", "A", code "0000123", price 4.35 as "000435" (DecimalPoint
            // 2), type "1", 59 zeros, "B", the area codes for "Tea Чай", then "CDE\r\n".
            Assert.Equal("!0V0007A0000123000435" + "1" + new string('0', 59) + "B0352036903650101072507490759CDE\r\n",
                Encoding.ASCII.GetString(scale.Result));
        }

        [Fact]
        public void ShtrixMGetsADatagramPerPLU()
        {
            byte[] datagram = null;
            // The port is bound before Download sends, so the single datagram finds a receiver.
            using (UdpClient scale = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1111)))
            {
                Task answer = Task.Run(() =>
                {
                    IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    datagram = scale.Receive(ref sender);
                    scale.Send(new byte[] { 0x06 }, 1, sender);
                });

                Assert.True(new ShtrixM("127.0.0.1").Download(Goods(new PLU("12", "2001", "Hats Մեղր", 450, 0))));

                Assert.True(answer.Wait(5000));
            }
            Assert.Equal(91, datagram.Length);
            // PLU 12 is a 16-bit field at 7, code 2001 is a 32-bit field at 9, ten name bytes
            // start at 13 and the price is at 69.
            Assert.Equal(12, BitConverter.ToUInt16(datagram, 7));
            Assert.Equal(2001u, BitConverter.ToUInt32(datagram, 9));
            Assert.Equal(new byte[] { 0x48, 0x61, 0x74, 0x73, 0x20, 0xCC, 0xE5, 0xFA, 0xD0, 0x00 }, datagram.Skip(13).Take(10));
            Assert.Equal(450u, BitConverter.ToUInt32(datagram, 69));
        }
    }
}
