using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Noise.DataAcquisition;
using Xunit;

namespace Edaq530Tools.Tests
{
    public class SerialTests
    {
        [Fact]
        public void BytesWrittenAtOneEndOfAPtyAreReadWholeAtTheOther()
        {
            // CR, LF, 0x00 and 0xFF must pass untouched; socat opens both ends raw with echo off.
            byte[] message = { 0x55, 0x0D, 0x0A, 0x00, 0xFF, 0x03 };
            WithPtyPair((near, far) =>
            {
                // the second half arrives 200 ms after the first: one read of the port sees only the first
                far.Write(new byte[] { 0x55, 0x0D, 0x0A });
                Task.Delay(200).ContinueWith(_ => far.Write(new byte[] { 0x00, 0xFF, 0x03 }));
                // Read(6) must wait past the 200 ms gap, within the 1000 ms ReadTimeout.
                Assert.Equal(message, near.Read(6));
            });
        }

        [Fact]
        public void ReadOfMoreBytesThanArriveTimesOut()
        {
            WithPtyPair((near, far) =>
            {
                far.Write(new byte[] { 1, 2 });
                // Only 2 of the 4 bytes come, so Read throws once the 1000 ms timeout passes.
                Assert.Throws<TimeoutException>(() => near.Read(4));
            });
        }

        /// <summary>
        /// Expects exactly one unit attached, with this serial number and description.
        /// </summary>
        [Fact]
        public void FtdiListsTheUnitsSerialNumberAndDescription()
        {
            Assert.Equal(new[] { "EDQ530C1" }, Ftdi.GetSerialNumbers());
            Assert.Equal(new[] { "EDAQ530C" }, Ftdi.GetDescriptions());
        }

        [Fact]
        public void FtdiOpensOnlyTheUnitOfItsSerialNumber()
        {
            var port = new Ftdi("EDQ530C2");
            // No unit has this serial number, so SerialNumber stays null and Open throws
            // IOException.
            Assert.Null(port.SerialNumber);
            Assert.Throws<IOException>(() => port.Open());
        }

        /// <summary>
        /// Runs the test on two ClassicSerialPorts at the ends of a pseudo-terminal pair made by socat
        /// (which must be installed: without it the test fails).
        /// </summary>
        static void WithPtyPair(Action<ClassicSerialPort, ClassicSerialPort> test)
        {
            string link = Path.Combine(Path.GetTempPath(), "pty" + Guid.NewGuid().ToString("N"));
            var socat = Process.Start(new ProcessStartInfo("socat",
                string.Format("pty,raw,echo=0,link={0}A pty,raw,echo=0,link={0}B", link)) { UseShellExecute = false });
            try
            {
                // Waits up to 50 × 100 ms = 5 s for socat to make both links.
                for (int i = 0; i < 50 && !(File.Exists(link + "A") && File.Exists(link + "B")); i++) Thread.Sleep(100);
                using (ClassicSerialPort near = OpenPty(link + "A"), far = OpenPty(link + "B"))
                    test(near, far);
            }
            finally
            {
                socat.Kill();
                socat.WaitForExit();
                File.Delete(link + "A");
                File.Delete(link + "B");
            }
        }

        /// <summary>
        /// Mono's SerialPort.Open sets DTR through ioctl TIOCMGET, which a pty refuses (ENOTTY); so the
        /// port's stream is made here over the pty as Open makes it, less that one call.
        /// </summary>
        static ClassicSerialPort OpenPty(string path)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            // ReadTimeout is set first, since it is copied into the stream below.
            var port = new ClassicSerialPort(path) { ReadTimeout = 1000 };
            Type type = typeof(SerialPort).Assembly.GetType("System.IO.Ports.SerialPortStream");
            // No constructor runs here; the fields the stream uses are set by hand.
            object stream = FormatterServices.GetUninitializedObject(type);
            int fd = (int)type.GetMethod("open_serial", flags).Invoke(null, new object[] { path });
            Assert.True(fd >= 0, "cannot open " + path);
            type.GetField("fd", flags).SetValue(stream, fd);
            type.GetField("read_timeout", flags).SetValue(stream, port.ReadTimeout);
            type.GetField("write_timeout", flags).SetValue(stream, -1);
            typeof(SerialPort).GetField("stream", flags).SetValue(port, stream);
            // With is_open set, the port reads and writes through the stream as if Open had run.
            typeof(SerialPort).GetField("is_open", flags).SetValue(port, true);
            return port;
        }
    }
}
