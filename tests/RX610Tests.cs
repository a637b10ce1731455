/*
 * xUnit tests for RX610. Two tests write MOT files to temp files and check parsing. Two run a
 * Python stub that acts as the board on a file used as the port and saves its flash to an image
 * file. StartDevice waits for the stub's ready line before any call, and each device test kills
 * the stub in finally.
 */
namespace DJX81_Flash_win7.Tests {
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Xunit;
    
    public class RX610Tests
    {
        /// <summary>
        /// Builds an S3 record: the count is the data length plus 5 (four address bytes and the
        /// checksum), and the checksum is the ones' complement of the low byte of the sum. For
        /// 0xFFF80000 with 1,2,3,4 the bytes sum to 0x20A, giving S309FFF8000001020304F5.
        /// </summary>
        private static string S3Line(uint adr, params byte[] data)
        {
            byte[] rec = new byte[] { (byte)(data.Length + 5), (byte)(adr >> 24), (byte)(adr >> 16), (byte)(adr >> 8), (byte)adr }.Concat(data).ToArray();
            return "S3" + BitConverter.ToString(rec).Replace("-", "") + ((byte)~rec.Sum(b => b)).ToString("X2");
        }
        
        private static string WriteMot(params string[] lines)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            return path;
        }
        
        // Data in two 1 KB blocks: FFF80000 and FFF80400.
        private static string TwoBlockMot()
        {
            return WriteMot("S00600004844521B", S3Line(0xFFF80000, 1, 2, 3, 4), S3Line(0xFFF80400, 0xAA, 0xBB), "S70500000000FA");
        }
        
        private static Process StartDevice(string port, string image)
        {
            string stub = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "djx81_device.py");
            ProcessStartInfo psi = new ProcessStartInfo("python3", "\"" + stub + "\" " + port + " " + image);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            Process device = Process.Start(psi);
            Assert.Equal("ready", device.StandardOutput.ReadLine());
            sio.PortName = port;
            return device;
        }
        
        [Fact]
        public void OpenBinFile_LoadsS3RecordsIntoTheImage()
        {
            RX610 rx = new RX610();
            Assert.True(rx.OpenBinFile(TwoBlockMot()));
            Assert.True(rx.MOT_LOADED);
            // Address FFF80000 lands at index 0x80000, and bytes no record covers read 0xFF, as
            // rx[0x80402] shows.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0xAA, 0xBB, 0xFF }, new byte[] { rx[0x80000], rx[0x80001], rx[0x80002], rx[0x80003], rx[0x80400], rx[0x80401], rx[0x80402] });
            // The checksums over the two written ranges add up to 1+2+3+4+0xAA+0xBB.
            Assert.Equal(10 + 0xAA + 0xBB, rx.GetCS(0x80000, 0x80003) + rx.GetCS(0x80400, 0x80401));
            // Two records in different 1 KB blocks count as two writes.
            Assert.Equal(2, rx.GetWriteCount(0x40000, 0xFFFFF));
        }
        
        [Fact]
        public void OpenBinFile_RejectsALineNotStartingWithS()
        {
            RX610 rx = new RX610();
            Assert.True(rx.OpenBinFile(TwoBlockMot()));
            // The bad line makes the second load fail; the earlier image is gone too, so
            // MOT_LOADED is false and 0x80400 reads 0xFF again.
            Assert.False(rx.OpenBinFile(WriteMot(S3Line(0xFFF80000, 1), "X3090000")));
            Assert.False(rx.MOT_LOADED);
            Assert.Equal(0xFF, rx[0x80400]);
        }
        
        [Fact]
        public void Write_ProgramsTheBoardThroughTheSerialPort()
        {
            string port = Path.GetTempFileName();
            string image = port + ".bin";
            Process device = StartDevice(port, image);
            try
            {
                RX610 rx = new RX610();
                TextBox txt = new TextBox();
                ProgressBar pbar = new ProgressBar();
                Assert.True(rx.OpenBinFile(TwoBlockMot()));
                Assert.True(rx.FlashConnect());
                Assert.True(rx.FlashErase(0));
                Assert.True(rx.FlashProgram(0x80000, txt, pbar));
                Assert.True(rx.FlashDisconnect());
                // After programming, txtAdr holds the address of the last block written, 80400.
                Assert.Equal("80400", txt.Text);
                byte[] flash = File.ReadAllBytes(image);
                Assert.Equal(new byte[] { 1, 2, 3, 4, 0xFF }, flash.Skip(0x80000).Take(5).ToArray());
                Assert.Equal(new byte[] { 0xAA, 0xBB, 0xFF }, flash.Skip(0x80400).Take(3).ToArray());
                // The byte just below the programming start keeps the stub image's 0, unlike the
                // erased bytes above it, which read 0xFF where nothing was written.
                Assert.Equal(0, flash[0x7FFFF]);
            }
            finally
            {
                device.Kill();
            }
        }
        
        [Fact]
        public void FlashEraseAndProgram_FailWhileTheBoardIsInCommandMode()
        {
            string port = Path.GetTempFileName();
            Process device = StartDevice(port, port + ".bin");
            try
            {
                RX610 rx = new RX610();
                Assert.True(rx.OpenBinFile(TwoBlockMot()));
                // Without FlashConnect the board is still in command mode, so both erase and
                // program return false.
                Assert.False(rx.FlashErase(0));
                Assert.False(rx.FlashProgram(0x80000, new TextBox(), new ProgressBar()));
            }
            finally
            {
                device.Kill();
            }
        }
    }
}
