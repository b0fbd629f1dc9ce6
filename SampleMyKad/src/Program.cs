/*
 * Drives a fingerprint scanner and a smart-card reader together. The constructor requires a reader
 * list, creates two encoders and starts the scanner. The scanner's OnStart handler freezes it and
 * sets the started flag, so capturing waits until StartCapture unfreezes it. Each detected finger
 * image is cloned into m_capturedImage and announced as "OnDetect" over UDP to a local port, but
 * only after Connect has run. IsMatched freezes the scanner, optionally checks liveness, encodes
 * the last image and asks the card to verify it. Card getters read straight from the card object.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Net;
using System.Drawing.Imaging;
using Misazo.SmartCard.MyBioID;
using Misazo.Imaging.Capturing;
using Misazo.Afis.FingerCode3;
using System.Net.Sockets;
using Encoder = Misazo.Afis.FingerCode3.Encoder;

namespace SampleMyKad
{
    class Program
    {
        /// <summary>
        /// Main returns right after StartCapture; it does not wait for any detection events.
        /// </summary>
        static void Main()
        {
            MyKad_Std std = new MyKad_Std();

            std.StartCapture();
        }
    }

    public class MyKad_Std
    {
        Image m_capturedImage;
        /// <summary>
        /// While this stays false, the fake-detect property is never set here; IsMatched still
        /// reads that property back from the device.
        /// </summary>
        bool m_bFakeDetection = false;

        Malaysia_eID m_oMyKad = null;
        Encoder m_oEncoder = null;
        Encoder m_oFC3 = null;

        Device m_oZF1 = null;
        Socket m_server = null;
        IPEndPoint m_serverIp = null;
        bool m_oZF1Started = false;

        /// <summary>
        /// Liveness threshold: a score of 49 makes IsMatched return false, while 50 or more passes
        /// on to encoding.
        /// </summary>
        long m_lgLiveScore = 50;

        /// <summary>
        /// A template must exceed this byte count: 301 bytes is sent to the card, but 300 returns
        /// false.
        /// </summary>
        int m_iMinTemplate = 300;

        public MyKad_Std()
        {
            m_oMyKad = new Malaysia_eID();

            String[] arr = m_oMyKad.AvailableReaderNames();
            // Only a null list throws; an empty array of reader names is accepted.
            if (arr == null)
                throw new System.Exception("No smart card reader detected!");

            m_oEncoder = new Encoder();
            m_oFC3 = new Encoder();

            InitZF1();
        }

        private void InitZF1()
        {
            try
            {
                // ==================== Capturing section
                m_oZF1 = DeviceManager.GetDevice(DeviceIdentity.FG_ZF1);
                // Handlers are attached before Start so the start and detect events reach this
                // object.
                m_oZF1.OnStart += new OnStart(m_oZF1_OnStart);
                m_oZF1.OnDetect += new OnDetect(m_oZF1_OnDetect);
                m_oZF1.CaptureMode = CaptureMode.PLAIN_FINGER;
                
                // set fake detection
                if (m_bFakeDetection)
                {
                    m_oZF1.Property[PropertyType.FG_FAKE_DETECT] = 1;
                }

                m_oZF1.Property[PropertyType.FG_LEDS] = 1;
                m_oZF1.Start();
                // ==================== End of capturing section
            }
            catch (Exception ex)
            {
                // Setup failures are only printed, so m_oZF1 stays null if GetDevice itself threw.
                printStackTrace(ex, new System.Diagnostics.StackTrace(true));
            }
        }

        public void StartCapture()
        {
            // Undoes the freeze applied in m_oZF1_OnStart and re-enables the LEDs.
            m_oZF1.Freeze(false);
            m_oZF1.Property[PropertyType.FG_LEDS] = 1;
        }

        public void StopCapture()
        {
            m_oZF1.Freeze(true);
        }

        // create the server
        public void Connect(int serverPort)
        {
            try
            {
                m_serverIp = new IPEndPoint(IPAddress.Parse("127.0.0.1"), serverPort);
                m_server = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                // UDP Connect only fixes the default destination; Notify still passes m_serverIp
                // explicitly to SendTo.
                m_server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                m_server.Connect(m_serverIp);
            }
            catch (Exception ex)
            {
                printStackTrace(ex, new System.Diagnostics.StackTrace(true));
            }
        }

        // destroy the server
        public void Disconnect()
        {
            m_server.Close();
        }

        public void Destroy()
        {
            m_oZF1.Stop();
            m_oZF1.Dispose();
        }

        private void Notify(string message)
        {
            try
            {
                // Without a prior Connect, notifications are silently skipped.
                if (m_server == null)
                    return;

                byte[] buffer = new byte[1024];
                // ASCII encoding turns any non-ASCII characters in the message into '?'.
                byte[] strBytes = Encoding.ASCII.GetBytes(message);
                m_server.SendTo(strBytes, strBytes.Length, SocketFlags.None, m_serverIp);
            }
            catch (Exception ex)
            {
                printStackTrace(ex, new System.Diagnostics.StackTrace(true));
            }
        }

        public bool IsDeviceStarted()
        {
            return m_oZF1Started;
        }

        #region "ZF1 Event Handlers"

        /// <summary>
        /// Runs once the device starts; freezing here keeps frames from being processed until
        /// StartCapture is called.
        /// </summary>
        public void m_oZF1_OnStart(object sender, DeviceEventBaseArgs e)
        {
            // frozen
            m_oZF1.Freeze(true);
            // signal the flag that the device has started
            m_oZF1Started = true;
        }

        public void m_oZF1_OnDetect(object sender, DetectEventArgs e)
        {
            // Grab the parameters

            // Store retrieved Image into "m_capturedImage", else it will become null
            m_capturedImage = ((ImageEventArgs)e).Image.Clone() as Image;

            // Send the notification
            Notify("OnDetect");
        }

        public Byte[] GetCapturedImage()
        {
            // An empty array, not null, signals that no finger has been captured yet.
            if (m_capturedImage == null)
                return new byte[0];

            return imageToByteArray(m_capturedImage, ImageFormat.Jpeg);
        }

        public double GetCapturedImageQuality()
        {
            if (m_capturedImage == null)
                return 0;

            Template t = null;
            // Quality is recomputed on each call by fully encoding the stored image with the
            // second encoder.
            t = m_oFC3.Encode(m_capturedImage);

            return t.Quality;
        }
        #endregion

        public byte[] imageToByteArray(System.Drawing.Image image, System.Drawing.Imaging.ImageFormat imageFormat)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            image.Save(ms, imageFormat);
            return ms.ToArray();
        }

        /// <summary>
        /// The thumb arrays are only tested for null; their contents never reach the comparison,
        /// which uses the last captured image against the card.
        /// </summary>
        public bool IsMatched(Byte[] thumb1, Byte[] thumb2)
        {
            // .NET does not recognize an empty byte[] as null, so an empty array is accepted as valid thumb.
            if (thumb1 == null && thumb2 == null)
            {
                return false;
            }

            // Freezing stops a new detection from replacing m_capturedImage while it is being
            // encoded.
            m_oZF1.Freeze(true);

            if (m_oZF1.Property[PropertyType.FG_FAKE_DETECT] > 0)
            {
                // The liveness score is read only when the device reports fake detection as
                // enabled.
                LifenessInfo_1 li = (LifenessInfo_1)m_oZF1.GetCurrentFrameInfo(FrameInfoTypes.E_LIFENESS_INFO_1);
                long lgScore = (long)((LifenessInfo)li).Score;

                if (lgScore < m_lgLiveScore)
                {
                    return false;
                }
            }

            // Uses the same image that OnDetect stored, so a match needs a prior detection.
            Template t = m_oEncoder.Encode(m_capturedImage);

            if (t.GetData().Length > m_iMinTemplate)
            {
                int matched = m_oMyKad.VerifyFinger(t);

                // Only the card's return codes 1 and 6 count as a match; every other code fails.
                if ((matched == 1) || (matched == 6))
                    return true;
                else
                    return false;
            }

            return false;
        }

        #region EXCEPTION HANDLING

        /// <summary>
        /// Prints the message, then one block per frame of the supplied trace with the indent
        /// growing by two spaces per frame. The trace describes where the handler was, not where
        /// the exception was thrown.
        /// </summary>
        private void printStackTrace(Exception ex, System.Diagnostics.StackTrace st)
        {
            Console.WriteLine(ex.Message);

            String sIndent = "";
            for (int i = 0; i < st.FrameCount; i++)
            {
                System.Diagnostics.StackFrame sf = st.GetFrame(i);

                Console.WriteLine();
                Console.WriteLine(sIndent + " Method: {0}", sf.GetMethod());
                Console.WriteLine(sIndent + " File: {0}", sf.GetFileName());
                Console.WriteLine(sIndent + " Line Number: {0}", sf.GetFileLineNumber());

                sIndent += "  ";
            }
        }

        #endregion EXCEPTION HANDLING

        // myKad functions
        public string GetReaderName()
        {
            return m_oMyKad.ReaderName;
        }

        public bool OpenReader()
        {
            return true;
        }

        public void CloseReader()
        {
        }

        public bool CardConnect(string readerName)
        {
            // Success depends on an exact, case-sensitive "OK" string from the card object.
            if ("OK" == m_oMyKad.ConnectMyKad())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void CardDisconnect()
        {
        }

        public void ResetCard()
        {
        }

        public string GetGender()
        {
            return m_oMyKad.Gender;
        }

        public void SelJPNApp()
        {
        }

        // insert card functions
        public string GetOrgName()
        {
            return m_oMyKad.OriginalName;
        }

        public string GetGMPCName()
        {
            return m_oMyKad.GMPCName;
        }

        public string GetKPTName()
        {
            return m_oMyKad.KPTName;
        }

        public string GetIDNum()
        {
            return m_oMyKad.NRIC;
        }

        public string GetAddress1()
        {
            return m_oMyKad.Address1;
        }

        public string GetAddress2()
        {
            return m_oMyKad.Address2;
        }

        public string GetAddress3()
        {
            return m_oMyKad.Address3;
        }

        public string GetPostcode()
        {
            return m_oMyKad.Postcode;
        }

        public string GetCity()
        {
            return m_oMyKad.City;
        }

        public string GetState()
        {
            return m_oMyKad.State;
        }

        public byte[] GetPhoto()
        {
            return m_oMyKad.Photo;
        }

        // left thumb
        public byte[] GetThumb1()
        {
            // Returns a fresh empty array, which IsMatched treats as a non-null thumb.
            byte[] result = new byte[0];
            return result;
        }

        // right thumb
        public byte[] GetThumb2()
        {
            // Like GetThumb1, this never reads fingerprint data from the card.
            byte[] result = new byte[0];
            return result;
        }
    }
}
