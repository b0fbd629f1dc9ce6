/*
 * Reads a Malaysian identity smart card through a card reader and matches fingerprints against the
 * templates stored on it. The public members set currentOperation as a prefix for log lines, then
 * call a private helper that sends commands through the shared CardReader. AvailableReaderNames
 * picks a default reader, and ConnectMyKad must run next: it opens the card, selects its
 * application and loads both finger templates into a cache. The text fields are read from the card
 * on every call. The photo and the two templates are cached until the next connect or until the
 * object is disposed. Logging happens only while DebugMode is on.
 */
namespace Misazo.SmartCard.MyBioID
{
    using Misazo.Afis.FingerCode3;
    using Misazo.Afis.FingerCode3.Enums;
    using Misazo.Afis.ForeignFormat;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;

    /// <summary>
    /// Owns the format converter, encoder, matcher and the connected reader, all of which are
    /// released through Dispose.
    /// </summary>
    public class Malaysia_eID : IDisposable
    {
        /// <summary>
        /// Cached templates for the card's two fingers, which MatchFinger and ReadFingerTemplate
        /// refer to as indices 1 and 6. Both are set in the same step, and ClearCardData clears
        /// both.
        /// </summary>
        private byte[] firstFingerTemplate;
        private byte[] secondFingerTemplate;
        /// <summary>
        /// Photo bytes cached after a complete read, so later Photo calls do not go back to the
        /// card.
        /// </summary>
        private byte[] photoData;
        /// <summary>
        /// Set only at the end of a successful constructor; the read helpers throw when it is
        /// false.
        /// </summary>
        private bool initialized;
        private CardReader reader;
        /// <summary>
        /// Converts raw template bytes from the card through Import before they are cached.
        /// </summary>
        private FormatForeign formatConverter;
        private Misazo.Afis.FingerCode3.Encoder encoder;
        private Matcher matcher;
        /// <summary>
        /// The reader that Connect uses. It is set by the ReaderName setter or to the first name
        /// ListReaders finds.
        /// </summary>
        private string readerName = string.Empty;
        /// <summary>
        /// Folder prefix for the log file path, read from an environment variable. If the variable
        /// is unset this is null, and string concatenation in WriteLog treats it as empty.
        /// </summary>
        private string logDirectory = Environment.GetEnvironmentVariable(TextTable.cz(-716809925));
        /// <summary>
        /// Written at the start of every log line.
        /// </summary>
        private string assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        /// <summary>
        /// Log prefix naming the public call in progress; each public entry point sets it before
        /// delegating.
        /// </summary>
        private string currentOperation = string.Empty;
        private string lastError = string.Empty;
        /// <summary>
        /// Starts true so that the constructor's own log line is written; the constructor then
        /// turns it off.
        /// </summary>
        private bool debugMode = true;

        public Malaysia_eID()
        {
            try
            {
                this.formatConverter = new FormatForeign();
                this.encoder = new Misazo.Afis.FingerCode3.Encoder();
                this.matcher = new Matcher();
                // Written while debugMode is still true, so this line is logged whatever the
                // caller later chooses.
                this.WriteLog(TextTable.cz(-716811981));
                // Logging is off from here on unless the caller sets DebugMode.
                this.debugMode = false;
                this.initialized = true;
            }
            catch (Exception exception)
            {
                this.WriteLog(TextTable.cz(-716809766) + exception.Message);
                this.debugMode = false;
                // Rethrows as a plain Exception that carries only the original message.
                throw new Exception(exception.Message);
            }
        }

        ~Malaysia_eID()
        {
            // The finalizer passes false, and Dispose(bool) does nothing on that path, so only an
            // explicit Dispose releases the components.
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the converter, encoder, matcher and reader only when disposer is true. Any
        /// exception, including one from the closing log write, is swallowed so that disposal never
        /// throws.
        /// </summary>
        public void Dispose(bool disposer)
        {
            if (disposer)
            {
                try
                {
                    if (this.formatConverter != null)
                    {
                        this.formatConverter.Dispose();
                    }
                    if (this.encoder != null)
                    {
                        this.encoder.Dispose();
                    }
                    if (this.matcher != null)
                    {
                        this.matcher.Dispose();
                    }
                    if (this.reader != null)
                    {
                        this.reader.Release();
                        // Set to null after Release so a second Dispose or a later ClearCardData
                        // does not release it again.
                        this.reader = null;
                    }
                    this.WriteLog(TextTable.cz(-716811831));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Drops the cached templates and photo and releases the reader. Connect calls this first
        /// so that data from a previously read card cannot be returned for a new one.
        /// </summary>
        private void ClearCardData()
        {
            try
            {
                this.firstFingerTemplate = null;
                this.secondFingerTemplate = null;
                this.photoData = null;
                if (this.reader != null)
                {
                    this.reader.Release();
                    this.reader = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the names the reader service reports, or null if listing throws. When at least
        /// one name is found, the first becomes readerName; with none, readerName keeps its
        /// previous value.
        /// </summary>
        private string[] ListReaders()
        {
            string readerList;
            string[] readers;
            // A reader of its own, so that a connected one stays as it is.
            CardReader listingReader = new CardReader();
            try
            {
                readerList = string.Empty;
                string[] foundReaders = listingReader.ListReaders();
                if (foundReaders.Length != 0)
                {
                    foreach (string name in foundReaders)
                    {
                        // Each name is preceded by a separator, so three readers give
                        // separator+A+separator+B+separator+C for the log line.
                        readerList = readerList + TextTable.cz(-716809379) + name;
                    }
                    this.readerName = foundReaders[0];
                }
                // Released on both paths because this reader only lists names and never connects.
                listingReader.Release();
                this.WriteLog(this.currentOperation + readerList);
                readers = foundReaders;
            }
            catch (Exception exception)
            {
                listingReader.Release();
                this.WriteLog(this.currentOperation + exception.Message);
                readers = null;
            }
            return readers;
        }

        /// <summary>
        /// Returns the success text shared with SelectApplication (TextTable.cz(-716809367)) or an
        /// error message. The outcome is always logged together with the reader name.
        /// </summary>
        private string Connect()
        {
            string message = string.Empty;
            this.ClearCardData();
            // A fresh CardReader is opened on readerName; the connect call reports success as 1.
            this.reader = new CardReader();
            try
            {
                if (this.reader.Connect(this.readerName) != 1)
                {
                    throw new Exception(TextTable.cz(-716809372));
                }
                message = this.SelectApplication();
                if (message != TextTable.cz(-716809367))
                {
                    throw new Exception(message);
                }
                // Preloads both finger templates into the cache. Its result is ignored, so a
                // template read failure does not change the success message returned here.
                this.ReadFingerTemplate(1);
                message = TextTable.cz(-716809367);
            }
            catch (Exception exception)
            {
                message = exception.Message;
            }
            this.WriteLog(this.currentOperation + message + TextTable.cz(-716809360) + this.readerName + TextTable.cz(-716809349));
            return message;
        }

        /// <summary>
        /// Sends two commands in order, each checked against its expected status text. It returns
        /// the same success text Connect looks for, or else the failing status string as the
        /// message.
        /// </summary>
        private string SelectApplication()
        {
            try
            {
                byte[] response = null;
                string status = string.Empty;
                this.reader.Transmit(TextTable.cz(-716811789), ref response, ref status);
                if (status == TextTable.cz(-716811874))
                {
                    this.reader.Transmit(TextTable.cz(-716811869), ref response, ref status);
                    if (status == TextTable.cz(-716809440))
                    {
                        return TextTable.cz(-716809367);
                    }
                    throw new Exception(status);
                }
                throw new Exception(status);
            }
            catch (Exception exception)
            {
                return exception.Message;
            }
        }

        /// <summary>
        /// Returns the cached photo, or reads it from the card in a fixed sequence: one command, a
        /// second command whose status must start with the expected two characters, then sixteen
        /// identical reads appended in order. On any failure it returns null; step records how far
        /// it got for the log.
        /// </summary>
        private byte[] ReadPhoto()
        {
            byte[] photo;
            string step = TextTable.cz(-716811854);
            try
            {
                byte[] response;
                string status;
                int offset;
                if (!this.initialized)
                {
                    throw new Exception(TextTable.cz(-716809412));
                }
                if (this.photoData != null)
                {
                    photo = this.photoData;
                }
                else
                {
                    response = null;
                    status = string.Empty;
                    step = TextTable.cz(-716811952);
                    this.reader.Transmit(TextTable.cz(-716812219), ref response, ref status);
                    if (status == TextTable.cz(-716812194))
                    {
                        step = TextTable.cz(-716812189);
                        this.reader.Transmit(TextTable.cz(-716812181), ref response, ref status);
                        // Sized for 16 reads of at most 250 bytes (16 × 250 = 4000); a longer
                        // reply overruns the array and the catch below returns null instead of the
                        // photo. The cache is set only once every chunk has been read.
                        photo = new byte[0xfa0];
                        offset = 0;
                        // Only the first two characters of the status are compared; a status
                        // shorter than two characters throws and ends up in the catch, returning
                        // null.
                        if (status.Substring(0, 2) == TextTable.cz(-716812278))
                        {
                            step = TextTable.cz(-716812259);
                            for (int i = 1; i <= 0x10; i++)
                            {
                                step = TextTable.cz(-716812251) + i.ToString();
                                this.reader.Transmit(TextTable.cz(-716812242), ref response, ref status);
                                for (int j = 0; j < response.Length; j++)
                                {
                                    photo[offset] = response[j];
                                    offset++;
                                }
                            }
                            step = TextTable.cz(-716812231);
                            this.photoData = photo;
                        }
                        else
                        {
                            photo = null;
                        }
                    }
                    else
                    {
                        photo = null;
                    }
                }
                // Logs the byte count on success, or the last step name when null.
                this.WriteLog(this.currentOperation + ((photo == null) ? step : photo.Length.ToString()));
                return photo;
            }
            catch (Exception exception)
            {
                this.WriteLog(this.currentOperation + step + TextTable.cz(-716809336) + exception.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the template for finger 1 or 6, reading both from the card only when both caches
        /// are empty. With both caches set, any other finger number returns null without touching
        /// the card. With both caches empty, any number other than 1 reads the card and returns the
        /// second template.
        /// </summary>
        private byte[] ReadFingerTemplate(int finger)
        {
            byte[] template;
            string step = TextTable.cz(-716811854);
            try
            {
                string status;
                byte[] response;
                string nextLength;
                int offset;
                if (!this.initialized)
                {
                    throw new Exception(TextTable.cz(-716809412));
                }
                if ((finger == 1) && (this.firstFingerTemplate != null))
                {
                    template = this.firstFingerTemplate;
                }
                else if ((finger == 6) && (this.secondFingerTemplate != null))
                {
                    template = this.secondFingerTemplate;
                }
                else if ((this.firstFingerTemplate == null) && (this.secondFingerTemplate == null))
                {
                    response = null;
                    status = string.Empty;
                    step = TextTable.cz(-716812189);
                    this.reader.Transmit(TextTable.cz(-716812095), ref response, ref status);
                    if (status == TextTable.cz(-716812194))
                    {
                        step = TextTable.cz(-716812259);
                        this.reader.Transmit(TextTable.cz(-716812070), ref response, ref status);
                        // 0x4ac is 1196 bytes, two consecutive 0x256 (598) byte templates. A
                        // longer reply overruns the buffer and the outer catch returns null with
                        // both caches still null.
                        byte[] fingerData = new byte[0x4ac];
                        offset = 0;
                        if (status.Substring(0, 2) == TextTable.cz(-716812278))
                        {
                            // Characters 2–3 of each status are kept as nextLength. Before each of
                            // the five reads, comparing them with TextTable.cz(-716812155) chooses
                            // which of two read commands is sent.
                            nextLength = status.Substring(2, 2);
                            for (int i = 1; i <= 5; i++)
                            {
                                if (nextLength == TextTable.cz(-716812155))
                                {
                                    step = TextTable.cz(-716812148);
                                    this.reader.Transmit(TextTable.cz(-716812242), ref response, ref status);
                                }
                                else
                                {
                                    step = TextTable.cz(-716812231);
                                    this.reader.Transmit(TextTable.cz(-716812140), ref response, ref status);
                                }
                                nextLength = status.Substring(2, 2);
                                for (int j = 0; j < response.Length; j++)
                                {
                                    fingerData[offset] = response[j];
                                    offset++;
                                }
                            }
                            // Both caches are allocated before either is filled. If Import fails
                            // below, that cache keeps the raw 598 bytes copied from the card
                            // rather than staying null.
                            this.firstFingerTemplate = new byte[0x256];
                            this.secondFingerTemplate = new byte[0x256];
                            try
                            {
                                step = TextTable.cz(-716812121);
                                offset = 0;
                                // Bytes 0..597 are the first finger.
                                for (int source = 0; source < 0x256; source++)
                                {
                                    this.firstFingerTemplate[offset] = fingerData[source];
                                    offset++;
                                }
                                this.firstFingerTemplate = this.formatConverter.Import(this.firstFingerTemplate);
                            }
                            catch
                            {
                                this.WriteLog(TextTable.cz(-716812113));
                            }
                            try
                            {
                                step = TextTable.cz(-716812112);
                                offset = 0;
                                // Bytes 598..1195 are the second finger.
                                for (int source = 0x256; source < 0x4ac; source++)
                                {
                                    this.secondFingerTemplate[offset] = fingerData[source];
                                    offset++;
                                }
                                this.secondFingerTemplate = this.formatConverter.Import(this.secondFingerTemplate);
                            }
                            catch
                            {
                                this.WriteLog(TextTable.cz(-716812104));
                            }
                            step = TextTable.cz(-716811443);
                            if (finger == 1)
                            {
                                template = this.firstFingerTemplate;
                            }
                            else
                            {
                                template = this.secondFingerTemplate;
                            }
                        }
                        else
                        {
                            template = null;
                        }
                    }
                    else
                    {
                        template = null;
                    }
                }
                else
                {
                    template = null;
                }
                this.WriteLog(this.currentOperation + ((template == null) ? step : template.Length.ToString()));
                return template;
            }
            catch (Exception exception)
            {
                this.WriteLog(this.currentOperation + step + TextTable.cz(-716809336) + exception.Message);
                return null;
            }
        }

        /// <summary>
        /// Reads one field in three steps. It selects file, sends command with the placeholder
        /// TextTable.cz(-716811410) replaced by file, then reads back the length that the second
        /// status reported in its characters 2–3. The reply bytes are then decoded by format: 1
        /// reorders four bytes, 2 keeps five characters, 3 maps a code to a fixed text, and
        /// anything else is trimmed ASCII. Failure at any point gives an empty string.
        /// </summary>
        private string ReadField(string file, string command, int format)
        {
            string value = string.Empty;
            string step = TextTable.cz(-716811854);
            try
            {
                string status;
                byte[] response;
                string length;
                if (!this.initialized)
                {
                    throw new Exception(TextTable.cz(-716809412));
                }
                response = null;
                status = string.Empty;
                step = TextTable.cz(-716811952);
                this.reader.Transmit(TextTable.cz(-716811435).Replace(TextTable.cz(-716811410), file), ref response, ref status);
                if (status == TextTable.cz(-716812194))
                {
                    step = TextTable.cz(-716812189);
                    this.reader.Transmit(TextTable.cz(-716811407) + command.Replace(TextTable.cz(-716811410), file), ref response, ref status);
                    if (status.Substring(0, 2) == TextTable.cz(-716812278))
                    {
                        step = TextTable.cz(-716812259);
                        // The length comes from the status text, not from parsing; for a status of
                        // four characters such as "ABCD" it is "CD".
                        length = status.Substring(2, 2);
                        this.reader.Transmit(TextTable.cz(-716811520).Replace(TextTable.cz(-716811410), length), ref response, ref status);
                        if (status.Substring(0, 4) == TextTable.cz(-716809440))
                        {
                            switch (format)
                            {
                                case 1:
                                    step = TextTable.cz(-716812148);
                                    // Bytes are emitted in the order 3, 2, 0, 1, each formatted
                                    // the same way, with a separator after the first and second;
                                    // the last two are joined directly. A reply shorter than four
                                    // bytes throws and yields an empty string.
                                    value = response[3].ToString(TextTable.cz(-716809227)) + TextTable.cz(-716810125) + response[2].ToString(TextTable.cz(-716809227)) + TextTable.cz(-716810125) + response[0].ToString(TextTable.cz(-716809227)) + response[1].ToString(TextTable.cz(-716809227));
                                    break;

                                case 2:
                                    step = TextTable.cz(-716812231);
                                    // The three bytes are formatted and joined, and the first five
                                    // characters are kept. If the joined text is shorter than five
                                    // characters, Substring throws and the field comes back empty.
                                    value = (response[0].ToString(TextTable.cz(-716809227)) + response[1].ToString(TextTable.cz(-716809227)) + response[2].ToString(TextTable.cz(-716809227))).Substring(0, 5);
                                    break;

                                case 3:
                                    step = TextTable.cz(-716812121);
                                    // Only the first reply byte is examined; 0x92 and 0x93 each
                                    // give their own text, and every other value gives a third
                                    // one.
                                    if (response[0] == 0x92)
                                    {
                                        value = TextTable.cz(-716811501);
                                    }
                                    else if (response[0] == 0x93)
                                    {
                                        value = TextTable.cz(-716811488);
                                    }
                                    else
                                    {
                                        value = TextTable.cz(-716811465);
                                    }
                                    break;

                                default:
                                    step = TextTable.cz(-716812112);
                                    // Trim removes surrounding whitespace from the decoded text.
                                    value = Encoding.ASCII.GetString(response).Trim();
                                    break;
                            }
                        }
                        else
                        {
                            value = string.Empty;
                        }
                    }
                    else
                    {
                        value = string.Empty;
                    }
                }
                else
                {
                    value = string.Empty;
                }
                // A field that is legitimately empty is logged as its last step, the same way a
                // failure is.
                this.WriteLog(this.currentOperation + ((value == string.Empty) ? step : TextTable.cz(-716809367)));
                return value;
            }
            catch (Exception exception)
            {
                this.WriteLog(this.currentOperation + step + TextTable.cz(-716809336) + exception.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Appends one line, prefixed with the assembly version and a timestamp, to a file whose
        /// name comes from the current date, so each date-format value gets its own file. It does
        /// nothing for an empty message or when debugMode is off, and it swallows every error so
        /// logging never interrupts a card operation.
        /// </summary>
        private void WriteLog(string message)
        {
            try
            {
                if ((message != string.Empty) && this.debugMode)
                {
                    DateTime now = DateTime.Now;
                    string path = this.logDirectory + TextTable.cz(-716809828) + DateTime.Now.ToString(TextTable.cz(-716809820)) + TextTable.cz(-716809803);
                    FileStream stream = null;
                    // FileMode.Append is used for an existing file; otherwise OpenOrCreate creates
                    // it.
                    if (File.Exists(path))
                    {
                        stream = new FileStream(path, FileMode.Append, FileAccess.Write);
                    }
                    else
                    {
                        stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write);
                    }
                    StreamWriter writer = new StreamWriter(stream);
                    writer.WriteLine(this.assemblyVersion + TextTable.cz(-716810170) + now.ToString(TextTable.cz(-716810167)) + message);
                    // Flushed before the stream closes so the line reaches the file.
                    writer.Flush();
                    stream.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns 1 if the live template scores at least 28.0 against the first cached template,
        /// otherwise 6 if it does so against the second, otherwise 0. The first finger is tried
        /// first, so if both pass the result is 1. Errors before matching set lastError and return
        /// 0.
        /// </summary>
        private int MatchFinger(ref Template liveTemplate)
        {
            string step = TextTable.cz(-716811854);
            try
            {
                // An empty live template is rejected before any matching; a null from GetData also
                // throws here and is caught the same way.
                if (liveTemplate.GetData().Length == 0)
                {
                    throw new Exception(TextTable.cz(-716809337));
                }
                step = TextTable.cz(-716812189);
                // One probe object serves both comparisons. If firstFingerTemplate is null, the
                // probe is matched without data being set.
                Template probe = new Template();
                try
                {
                    if (this.firstFingerTemplate != null)
                    {
                        probe.SetData(this.firstFingerTemplate, TemplateFormat.Misazo);
                    }
                    step = TextTable.cz(-716812259);
                    if (this.matcher.Match(liveTemplate, probe) >= 28.0)
                    {
                        return 1;
                    }
                }
                catch
                {
                    // A failure on the first finger is logged, and matching still goes on to the
                    // second.
                    this.WriteLog(TextTable.cz(-716812113));
                }
                try
                {
                    // When secondFingerTemplate is null, probe still holds the first template's
                    // data from the block above.
                    if (this.secondFingerTemplate != null)
                    {
                        probe.SetData(this.secondFingerTemplate, TemplateFormat.Misazo);
                    }
                    step = TextTable.cz(-716812148);
                    if (this.matcher.Match(liveTemplate, probe) >= 28.0)
                    {
                        return 6;
                    }
                }
                catch
                {
                    this.WriteLog(TextTable.cz(-716812104));
                }
                return 0;
            }
            catch (Exception exception)
            {
                this.lastError = exception.Message;
                this.WriteLog(this.currentOperation + step + TextTable.cz(-716809336) + exception.Message);
                return 0;
            }
        }

        /// <summary>
        /// Sets the log prefix, then lists readers. As a side effect, ReaderName becomes the first
        /// name found.
        /// </summary>
        public string[] AvailableReaderNames()
        {
            this.currentOperation = TextTable.cz(-716809328);
            return this.ListReaders();
        }

        /// <summary>
        /// Returns the success text or an error message. It must run before any field, Photo or
        /// VerifyFinger call, because those use the reader and caches it sets up.
        /// </summary>
        public string ConnectMyKad()
        {
            this.currentOperation = TextTable.cz(-716811462);
            return this.Connect();
        }

        /// <summary>
        /// Turns file logging in WriteLog on or off.
        /// </summary>
        public bool DebugMode
        {
            get
            {
                return this.debugMode;
            }
            set
            {
                this.debugMode = value;
            }
        }

        /// <summary>
        /// Takes effect on the next ConnectMyKad; changing it does not affect a reader that is
        /// already connected.
        /// </summary>
        public string ReaderName
        {
            get
            {
                return this.readerName;
            }
            set
            {
                this.readerName = value;
            }
        }

        /// <summary>
        /// Every field getter below reads from the card on each call, with no caching. If no card
        /// is connected, the null reader makes ReadField throw internally, and the getter returns
        /// an empty string.
        /// </summary>
        public string OriginalName
        {
            get
            {
                this.currentOperation = TextTable.cz(-716811311);
                return this.ReadField(TextTable.cz(-716811284), TextTable.cz(-716811273), 0);
            }
        }

        public string GMPCName
        {
            get
            {
                this.currentOperation = TextTable.cz(-716811380);
                return this.ReadField(TextTable.cz(-716811361), TextTable.cz(-716811354), 0);
            }
        }

        public string KPTName
        {
            get
            {
                this.currentOperation = TextTable.cz(-716811329);
                return this.ReadField(TextTable.cz(-716811697), TextTable.cz(-716811690), 0);
            }
        }

        public string NRIC
        {
            get
            {
                this.currentOperation = TextTable.cz(-716811665);
                return this.ReadField(TextTable.cz(-716811918), TextTable.cz(-716811662), 0);
            }
        }

        public string OldIC
        {
            get
            {
                this.currentOperation = TextTable.cz(-716811765);
                return this.ReadField(TextTable.cz(-716808635), TextTable.cz(-716811751), 0);
            }
        }

        public string Gender
        {
            get
            {
                this.currentOperation = TextTable.cz(-716811722);
                return this.ReadField(TextTable.cz(-716811577), TextTable.cz(-716811570), 0);
            }
        }

        public string Citizenship
        {
            get
            {
                this.currentOperation = TextTable.cz(-716811545);
                return this.ReadField(TextTable.cz(-716811999), TextTable.cz(-716811533), 0);
            }
        }

        /// <summary>
        /// Uses format 1, which reorders four reply bytes into a separated string.
        /// </summary>
        public string DOB
        {
            get
            {
                this.currentOperation = TextTable.cz(-716811640);
                return this.ReadField(TextTable.cz(-716811620), TextTable.cz(-716811609), 1);
            }
        }

        public string POB
        {
            get
            {
                this.currentOperation = TextTable.cz(-716811588);
                return this.ReadField(TextTable.cz(-716810944), TextTable.cz(-716810933), 0);
            }
        }

        public string Race
        {
            get
            {
                this.currentOperation = TextTable.cz(-716810912);
                return this.ReadField(TextTable.cz(-716810944), TextTable.cz(-716810889), 0);
            }
        }

        public string Religion
        {
            get
            {
                this.currentOperation = TextTable.cz(-716810996);
                return this.ReadField(TextTable.cz(-716810977), TextTable.cz(-716810970), 0);
            }
        }

        /// <summary>
        /// Uses the same file as DOB with a different command, and the same four-byte format.
        /// </summary>
        public string DateIssue
        {
            get
            {
                this.currentOperation = TextTable.cz(-716810945);
                return this.ReadField(TextTable.cz(-716811620), TextTable.cz(-716810807), 1);
            }
        }

        /// <summary>
        /// Uses format 3, so the result is one of three fixed texts chosen by the first reply byte.
        /// </summary>
        public string Category
        {
            get
            {
                this.currentOperation = TextTable.cz(-716810778);
                return this.ReadField(TextTable.cz(-716811577), TextTable.cz(-716810767), 3);
            }
        }

        public string OtherID
        {
            get
            {
                this.currentOperation = TextTable.cz(-716810866);
                return this.ReadField(TextTable.cz(-716810977), TextTable.cz(-716810850), 0);
            }
        }

        public string Address1
        {
            get
            {
                this.currentOperation = TextTable.cz(-716810825);
                return this.ReadField(TextTable.cz(-716811194), TextTable.cz(-716811191), 0);
            }
        }

        public string Address2
        {
            get
            {
                this.currentOperation = TextTable.cz(-716811162);
                return this.ReadField(TextTable.cz(-716811194), TextTable.cz(-716811151), 0);
            }
        }

        public string Address3
        {
            get
            {
                this.currentOperation = TextTable.cz(-716811250);
                return this.ReadField(TextTable.cz(-716811194), TextTable.cz(-716811239), 0);
            }
        }

        /// <summary>
        /// Uses format 2, which keeps the first five characters of three formatted bytes.
        /// </summary>
        public string Postcode
        {
            get
            {
                this.currentOperation = TextTable.cz(-716811210);
                return this.ReadField(TextTable.cz(-716811071), TextTable.cz(-716811064), 2);
            }
        }

        public string City
        {
            get
            {
                this.currentOperation = TextTable.cz(-716811039);
                return this.ReadField(TextTable.cz(-716810944), TextTable.cz(-716811020), 0);
            }
        }

        public string State
        {
            get
            {
                this.currentOperation = TextTable.cz(-716811123);
                return this.ReadField(TextTable.cz(-716811194), TextTable.cz(-716811117), 0);
            }
        }

        /// <summary>
        /// Returns 1 or 6 for the matching cached finger, or 0. It only compares against templates
        /// loaded by ConnectMyKad and never reads the card itself.
        /// </summary>
        public int VerifyFinger(Template liveTemplate)
        {
            this.currentOperation = TextTable.cz(-716809653);
            return this.MatchFinger(ref liveTemplate);
        }

        /// <summary>
        /// Returns the cached photo after the first complete read, or null on failure; the cache is
        /// cleared by ConnectMyKad.
        /// </summary>
        public byte[] Photo
        {
            get
            {
                this.currentOperation = TextTable.cz(-716811096);
                return this.ReadPhoto();
            }
        }
    }
}
