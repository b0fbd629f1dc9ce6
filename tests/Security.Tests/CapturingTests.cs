/*
 * Exercises the capturing library from the device object down to the driver wrapper. It covers a
 * capture run with freezing, stored and rejected properties, the driver's info text, decoding of a
 * bitfield frame and the error texts of failing calls. The capture test points the driver at a
 * finger image that FingerFile writes once into the temp folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Misazo.Imaging.Capturing;
using Xunit;

namespace Security.Tests
{
    /// <summary>The scanner stand-in reads the finger from the BMP that MISAZO_ZF1_IMAGE names.</summary>
    [Collection("scanner")]
    public class CapturingTests
    {
        /// <summary>
        /// Writes a 200 by 200 whorl to a fixed temp path on first use; later calls, even in a
        /// later run, return the existing file unchanged.
        /// </summary>
        internal static string FingerFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "security-tests-finger.bmp");
            if (!File.Exists(path))
                Prints.Finger(0, 200).Save(path, ImageFormat.Bmp);
            return path;
        }

        [Fact]
        public void CaptureStartsDetectsTheFingerFreezesAndStops()
        {
            // The variable is process-wide and is set before the device is opened and started.
            Environment.SetEnvironmentVariable("MISAZO_ZF1_IMAGE", FingerFile());
            var started = new ManualResetEventSlim();
            var stopped = new ManualResetEventSlim();
            var detected = new ManualResetEventSlim();
            int frames = 0;
            Image detectedImage = null;
            using (Device device = DeviceManager.GetDevice(DeviceIdentity.FG_ZF1))
            {
                device.CaptureMode = CaptureMode.PLAIN_FINGER;
                // The handler freezes the device before it sets started, so the device is already
                // frozen when the test resumes, and no frame should be counted in the 300 ms
                // below.
                device.OnStart += (s, e) => { device.Freeze(true); started.Set(); };
                device.OnImage += (s, e) => Interlocked.Increment(ref frames);
                // The image is cloned so the assertions work on a copy the test owns.
                device.OnDetect += (s, e) => { detectedImage = (Image)((ImageEventArgs)e).Image.Clone(); detected.Set(); };
                device.OnStop += (s, e) => stopped.Set();
                device.Start();
                Assert.True(started.Wait(5000));
                Assert.True(device.IsCapturing && device.IsFreezed);
                Thread.Sleep(300);
                Assert.Equal(0, frames);

                device.Freeze(false);
                Assert.True(detected.Wait(5000));
                // The file was drawn at 200 px with fill 0.9, so the ellipse has radius 90 around
                // (100, 100). Pixel (0, 0) lies about 141 px from the centre, on the white ground.
                Assert.Equal(new Size(200, 200), detectedImage.Size);
                Assert.Equal(Color.White.ToArgb(), ((Bitmap)detectedImage).GetPixel(0, 0).ToArgb());
                Assert.Equal(new Size(200, 200), device.GetImage().Size);
                var info = device.GetCurrentFrameInfo(FrameInfoTypes.E_LIFENESS_INFO_1);
                Assert.IsType<LifenessInfo_1>(info);
                Assert.InRange(((LifenessInfo)info).Score, 50, 100);
                Assert.True(device.Contamination < 0.1);

                // The 200 ms pause lets any frame already under way arrive before the count is
                // taken; the count must then stay the same for 400 ms.
                device.Freeze(true);
                Thread.Sleep(200);
                int frozenAt = frames;
                Thread.Sleep(400);
                Assert.Equal(frozenAt, frames);

                device.Stop();
                Assert.True(stopped.Wait(5000));
                Assert.False(device.IsCapturing);
            }
        }

        [Fact]
        public void PropertiesAreStoredAndCheckedByTheDriver()
        {
            using (Device device = DeviceManager.GetDevice(DeviceIdentity.FG_ZF1))
            {
                device.Property[PropertyType.FG_LEDS] = (short)1;
                Assert.Equal(1, device.Property[PropertyType.FG_LEDS]);
                var ex = Assert.ThrowsAny<DeviceErrorException>(() => device.Property[PropertyType.FG_LEDS] = 7);
                Assert.Equal("The property value is out of range.", ex.Message);
                Assert.ThrowsAny<DeviceErrorException>(() => device.Property[PropertyType.FG_ZOOM_FACTOR]);
                Assert.Equal(DeviceIdentity.FG_ZF1, device.GetDeviceInformations()[0].DeviceID);
                Assert.Contains(CaptureMode.PLAIN_FINGER, device.CaptureModes);
            }
        }

        [Fact]
        public void DriverGivesItsDeviceInfoText()
        {
            VC3LibHandler lib = VC3LibHandler.GetInstance();
            int handle = 0;
            Assert.Equal(0u, lib.LoadFG_func((uint)DeviceIdentity.FG_ZF1, ref handle));
            try
            {
                uint length = 0;
                // This is a length query: with a null buffer the call reports the needed length,
                // which sizes the StringBuilder for the second call, whose return of 0 means
                // success.
                lib.GetFGInfo_func(handle, null, ref length);
                var info = new StringBuilder((int)length);
                Assert.Equal(0u, lib.GetFGInfo_func(handle, info, ref length));
                Assert.Contains("ZF1", info.ToString());
            }
            finally
            {
                lib.UnLoadFG_func(handle);
            }
        }

        [Fact]
        public void BitfieldFrameIsReadAfterItsMasks()
        {
            // a 4x2 BITMAPINFOHEADER frame, 32 bits with the three masks after the header, all green
            byte[] dib = new byte[40 + 12 + 32];
            // Header fields at their BITMAPINFOHEADER offsets: size 40, width 4, height 2, one
            // plane and 32 bits per pixel. Offset 16 holds compression 3, the bitfields mode,
            // whose masks come right after the header.
            BitConverter.GetBytes(40).CopyTo(dib, 0);
            BitConverter.GetBytes(4).CopyTo(dib, 4);
            BitConverter.GetBytes(2).CopyTo(dib, 8);
            BitConverter.GetBytes((short)1).CopyTo(dib, 12);
            BitConverter.GetBytes((short)32).CopyTo(dib, 14);
            BitConverter.GetBytes(3).CopyTo(dib, 16);
            BitConverter.GetBytes(19685).CopyTo(dib, 24);
            BitConverter.GetBytes(19685).CopyTo(dib, 28);
            BitConverter.GetBytes(0xFF0000).CopyTo(dib, 40);
            BitConverter.GetBytes(0x00FF00).CopyTo(dib, 44);
            BitConverter.GetBytes(0x0000FF).CopyTo(dib, 48);
            // Pixels start at 52, after the three masks, and each 32-bit pixel holds only the
            // green mask's bits, so it decodes as Lime. Read from offset 40 instead, the first
            // pixels would be the masks themselves, starting with red.
            for (int i = 52; i < dib.Length; i += 4)
                BitConverter.GetBytes(0x00FF00).CopyTo(dib, i);
            IntPtr frame = Marshal.AllocHGlobal(dib.Length);
            try
            {
                Marshal.Copy(dib, 0, frame, dib.Length);
                // ImageFrom is a private static method of VC3Device, reached by reflection and
                // given the unmanaged copy of the frame.
                var image = (Bitmap)typeof(VC3Device).GetMethod("ImageFrom", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { frame });
                for (int y = 0; y < 2; y++)
                    for (int x = 0; x < 4; x++)
                        Assert.Equal(Color.Lime.ToArgb(), image.GetPixel(x, y).ToArgb());
            }
            finally
            {
                Marshal.FreeHGlobal(frame);
            }
        }

        [Fact]
        public void FailingCallsRaiseTheDriversErrorTexts()
        {
            Assert.Throws<DeviceManagerException>(() => DeviceManager.GetDevice(DeviceIdentity.FG_FALCON));
            using (Device device = DeviceManager.GetDevice(DeviceIdentity.FG_ZF1))
            {
                var ex = Assert.Throws<DeviceErrorException>(() => device.CameraType = CameraType.V300);
                Assert.Equal("The camera or color mode is not supported by the device.", ex.Message);
                Assert.Equal(7u, ex.ErrorCode);
            }
            var table = new VCErrorDefinisions();
            table.LoadFromRes("VCErrors.xml");
            // A code without an entry in the table gives the fallback text with the number
            // appended.
            Assert.Equal("Unknown Error 4711", table.GetErrorMessage(4711));
        }
    }
}
