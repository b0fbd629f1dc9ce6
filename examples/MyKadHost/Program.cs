/*
 * Runs one host session against MyKad_Std. It writes or takes a finger image and puts its path in
 * MISAZO_ZF1_IMAGE. It connects on a UDP port, waits until the device reports started, starts
 * capture and then blocks on a loopback UDP listener for a notice. If a notice arrives, it saves
 * the captured JPEG, prints quality, match result and card fields, then stops, destroys and
 * disconnects. If none comes in time, it prints the capture getters, releases the scanner the same
 * way and exits with code 1.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SampleMyKad;

namespace MyKadHost
{
    /// <summary>
    /// What a host program does with MyKad_Std: listens for its UDP notice, captures a finger,
    /// reads the image and its quality, matches and reads the card.
    /// Usage: MyKadHost [finger.bmp] [udp port]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // Without arguments a finger is generated in the temp directory, overwriting any
            // earlier file there.
            string finger = args.Length > 0 ? args[0] : WriteFinger(Path.Combine(Path.GetTempPath(), "mykadhost-finger.bmp"));
            // int.Parse throws on a non-numeric second argument; the default port is 5005.
            int port = args.Length > 1 ? int.Parse(args[1]) : 5005;
            // the scanner stand-in shows the finger in this file
            Environment.SetEnvironmentVariable("MISAZO_ZF1_IMAGE", finger);

            // The socket is bound before capture starts, so a notice sent right after StartCapture
            // finds a listening port.
            using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, port)))
            {
                // Receive throws a SocketException with TimedOut after 10000 ms, which the catch
                // reports as 10 s.
                listener.Client.ReceiveTimeout = 10000;
                MyKad_Std std = new MyKad_Std();
                std.Connect(port);
                // Polls every 50 ms with no upper limit.
                while (!std.IsDeviceStarted())
                    Thread.Sleep(50);
                std.StartCapture();

                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    // Receive fills from with the sender's endpoint.
                    Console.WriteLine("Notice: " + System.Text.Encoding.ASCII.GetString(listener.Receive(ref from)));
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
                {
                    // no finger came: what a host gets with no capture, then it lets go of the scanner
                    Console.WriteLine("No finger detected within {0} s.", listener.Client.ReceiveTimeout / 1000);
                    Console.WriteLine("GetCapturedImage: {0} bytes", std.GetCapturedImage().Length);
                    Console.WriteLine("GetCapturedImageQuality: " + std.GetCapturedImageQuality());
                    std.StopCapture();
                    std.Destroy();
                    std.Disconnect();
                    Environment.ExitCode = 1;
                    return;
                }

                byte[] jpeg = std.GetCapturedImage();
                // Written to the working directory, replacing any earlier captured.jpg.
                File.WriteAllBytes("captured.jpg", jpeg);
                Console.WriteLine("GetCapturedImage: {0} bytes of JPEG (captured.jpg)", jpeg.Length);
                Console.WriteLine("GetCapturedImageQuality: " + std.GetCapturedImageQuality());
                Console.WriteLine("IsMatched: " + std.IsMatched(std.GetThumb1(), std.GetThumb2()));
                Console.WriteLine("CardConnect({0}): {1}", std.GetReaderName(), std.CardConnect(std.GetReaderName()));
                Console.WriteLine("Name: '{0}' / '{1}' / '{2}'", std.GetOrgName(), std.GetGMPCName(), std.GetKPTName());
                Console.WriteLine("ID: '{0}', Gender: '{1}'", std.GetIDNum(), std.GetGender());
                Console.WriteLine("Address: '{0}' '{1}' '{2}' '{3}' '{4}' '{5}'", std.GetAddress1(), std.GetAddress2(), std.GetAddress3(), std.GetPostcode(), std.GetCity(), std.GetState());
                byte[] photo = std.GetPhoto();
                // GetPhoto may return null, so it is checked before reading Length.
                Console.WriteLine("Photo: " + (photo == null ? "none" : photo.Length + " bytes"));

                // Same release order as the timeout path.
                std.StopCapture();
                std.Destroy();
                std.Disconnect();
                Console.WriteLine("Done.");
            }
        }

        /// <summary>A synthetic finger: ridge rings inside an ellipse on white.</summary>
        static string WriteFinger(string path)
        {
            using (Bitmap bmp = new Bitmap(300, 300, PixelFormat.Format24bppRgb))
            {
                for (int y = 0; y < 300; y++)
                    for (int x = 0; x < 300; x++)
                    {
                        // Scaling dy by 0.8 stretches the rings vertically: the r < 130 boundary
                        // reaches 162.5 pixels up and down, past the 150-pixel half height.
                        double dx = x - 150, dy = (y - 150) * 0.8, r = Math.Sqrt(dx * dx + dy * dy);
                        // Grey follows a sine with a 9-pixel period in r: r = 0 gives 128, r =
                        // 2.25 gives 238. Outside the ellipse the pixels are white.
                        int v = r < 130 ? (int)(128 + 110 * Math.Sin(r * 2 * Math.PI / 9)) : 255;
                        bmp.SetPixel(x, y, Color.FromArgb(v, v, v));
                    }
                bmp.Save(path, ImageFormat.Bmp);
            }
            return path;
        }
    }
}
