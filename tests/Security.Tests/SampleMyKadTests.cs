/*
 * Drives MyKad_Std as a host would. An environment variable names the finger image that the
 * capture reads, and a loopback UDP listener on a port the OS picks receives the notices. The test
 * waits for the device, starts a capture, and expects an "OnDetect" datagram plus a JPEG with a
 * quality of 1 to 100. It then puts a template of the same image into the card object's private
 * first-finger field, after which IsMatched reports a match even for one-byte arguments.
 */
using System;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using SampleMyKad;
using Xunit;
using Encoder = Misazo.Afis.FingerCode3.Encoder;

namespace Security.Tests
{
    /// <summary>MyKad_Std as a host drives it: needs pcscd (its reader check) and the scanner stand-in.</summary>
    [Collection("scanner")]
    public class SampleMyKadTests
    {
        [Fact]
        public void HostGetsTheOnDetectNoticeAndTheCapturedFinger()
        {
            Environment.SetEnvironmentVariable("MISAZO_ZF1_IMAGE", CapturingTests.FingerFile());
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // Receive throws after ten seconds instead of blocking forever when no notice
                // arrives.
                listener.Client.ReceiveTimeout = 10000;
                var std = new MyKad_Std();
                std.Connect(((IPEndPoint)listener.Client.LocalEndPoint).Port);
                try
                {
                    Assert.Empty(std.GetCapturedImage());
                    Assert.Equal(0, std.GetCapturedImageQuality());
                    // Polls for at most 100 × 50 ms = 5 s; if the device never reports started,
                    // the loop ends quietly and StartCapture is still called.
                    for (int i = 0; i < 100 && !std.IsDeviceStarted(); i++)
                        Thread.Sleep(50);
                    std.StartCapture();

                    var from = new IPEndPoint(IPAddress.Any, 0);
                    Assert.Equal("OnDetect", Encoding.ASCII.GetString(listener.Receive(ref from)));
                    byte[] jpeg = std.GetCapturedImage();
                    // 0xFF 0xD8 is the JPEG start-of-image marker.
                    Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { jpeg[0], jpeg[1] });
                    Assert.InRange(std.GetCapturedImageQuality(), 1, 100);
                    Assert.False(std.IsMatched(std.GetThumb1(), std.GetThumb2()));

                    // the first thumb as a card read leaves it: the captured finger matches it
                    object card = typeof(MyKad_Std).GetField("m_oMyKad", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(std);
                    using (var encoder = new Encoder())
                    using (var thumb = encoder.Encode(Image.FromFile(CapturingTests.FingerFile())))
                        card.GetType().GetField("firstFingerTemplate", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(card, thumb.GetData());
                    Assert.True(std.IsMatched(new byte[] { 1 }, new byte[] { 2 }));
                }
                finally
                {
                    std.Destroy();
                    std.Disconnect();
                }
            }
        }
    }
}
