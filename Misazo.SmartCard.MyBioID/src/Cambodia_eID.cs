/*
 * Reads an identity card through a smart card reader, parses its data groups into fields exposed
 * as read-only properties, and matches live fingerprint templates against the templates stored on
 * the card. AvailableReaderNames picks a reader, ConnectCambodia_eID clears any earlier card
 * state, connects and selects the master file, and GetDemographic, GetPhoto and GetSignature each
 * send the card a read through ReadData. ReadData gathers the whole data group in chunks and hands
 * it to ParseData, which chooses a parser by the group's tag. The machine-readable-zone parser
 * itself reads three more groups. Most failures are caught, stored in mError and returned as false
 * or empty values, so callers check LastError.
 */
using Misazo.Afis.FingerCode3;
using Misazo.Afis.FingerCode3.Enums;
using System;
using System.IO;
using System.Globalization;
using System.Reflection;

namespace Misazo.SmartCard.MyBioID
{
  /// <summary>
  /// Disposable: Dispose releases the fingerprint encoder, the matcher and any open reader.
  /// </summary>
  public class Cambodia_eID : IDisposable
  {
    private string m_ReaderName = string.Empty;
    /// <summary>
    /// Read once per instance; a null value concatenates as empty, so log files then go to a path
    /// relative to the working directory.
    /// </summary>
    private string debugFilePath = Environment.GetEnvironmentVariable(TextTable.cz(-716809925));
    /// <summary>
    /// Prefixed to every debug log line so that logs from different builds can be told apart.
    /// </summary>
    private string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
    /// <summary>
    /// Label set by each public entry point before it works; WriteDebugLog messages are prefixed
    /// with it so the log shows which operation failed.
    /// </summary>
    private string mStep = string.Empty;
    private string mError = string.Empty;
    private string mCardType = string.Empty;
    private string mIssueCountry = string.Empty;
    private string mCardNo = string.Empty;
    private string mCardExpiry = string.Empty;
    private string mDateofBirth = string.Empty;
    private string mGender = string.Empty;
    private string mNationality = string.Empty;
    private string mSurname = string.Empty;
    private string mGivenName = string.Empty;
    private string mOptionalData1 = string.Empty;
    private string mOptionalData2 = string.Empty;
    private string mFullName = string.Empty;
    private string mIssueAuthority = string.Empty;
    private string mIssueDate = string.Empty;
    private string mKhmer_FullName = string.Empty;
    private string mKhmer_DOB = string.Empty;
    private string mKhmer_Gender = string.Empty;
    private string mKhmer_Height = string.Empty;
    private string mKhmer_PlaceofBirth = string.Empty;
    private string mKhmer_Address = string.Empty;
    private string mKhmer_DistinguishMark = string.Empty;
    private string mKhmer_IssueDate = string.Empty;
    private string mKhmer_Expiry = string.Empty;
    private string mKhmer_Profession = string.Empty;
    private string mKhmer_ContactName = string.Empty;
    private string mKhmer_ContactAddress = string.Empty;
    /// <summary>
    /// Check-digit results from ParseMRZData, combined by CheckSum and reset by CleanUp before each
    /// new connection.
    /// </summary>
    private bool VerifyDocAtDG1 = false;
    private bool VerifyCardAtDG1 = false;
    private bool VerifyPassportAtDG1 = false;
    private bool VerifyPersonalAtDG11 = false;
    /// <summary>
    /// Set true only when the branch of ParseData that fills the finger templates succeeds; any
    /// ReadData failure and every CleanUp set it back to false.
    /// </summary>
    private bool validCard = false;
    /// <summary>
    /// Set only when the constructor completes; ReadData refuses to talk to the card without it.
    /// </summary>
    private bool initialized = false;
    private byte[] mFacePhoto = null;
    private byte[] mSignature = null;
    private byte[] mRightThumb = null;
    private byte[] mRightIndex = null;
    private byte[] mRightMiddle = null;
    private byte[] mRightRing = null;
    private byte[] mRightLittle = null;
    private byte[] mLeftThumb = null;
    private byte[] mLeftIndex = null;
    private byte[] mLeftMiddle = null;
    private byte[] mLeftRing = null;
    private byte[] mLeftLittle = null;
    private CardReader readerObj;
    private dgConverter dgConvert;
    private Encoder fpEncoder;
    private Matcher fpMatcher;
    /// <summary>
    /// True while the constructor runs so its one message is logged, then switched off; DebugMode
    /// turns logging back on.
    /// </summary>
    private bool _debug = true;

    /// <summary>
    /// Raised only after InitializeReader has registered the status callback with auto detection
    /// on.
    /// </summary>
    public event Cambodia_eID.CardEventHandler OnCardDetect;

    /// <summary>
    /// Writes its log line while _debug is still true, then switches logging off. A failure is
    /// logged and rethrown as a plain Exception that carries only the message, so the original type
    /// and stack trace are lost.
    /// </summary>
    public Cambodia_eID()
    {
      try
      {
        this.fpEncoder = new Encoder();
        this.fpMatcher = new Matcher();
        this.WriteDebugLog(TextTable.cz(-716809780));
        this._debug = false;
        this.initialized = true;
      }
      catch (Exception ex)
      {
        this.WriteDebugLog(TextTable.cz(-716809766) + ex.Message);
        this._debug = false;
        throw new Exception(ex.Message);
      }
    }

    /// <summary>
    /// The finalizer passes false, which returns at once, so the native resources are freed only
    /// through an explicit Dispose.
    /// </summary>
    ~Cambodia_eID()
    {
      this.Dispose(false);
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Errors during release are swallowed, so disposing never throws.
    /// </summary>
    public void Dispose(bool disposer)
    {
      if (!disposer)
        return;
      try
      {
        if (this.fpEncoder != null)
          this.fpEncoder.Dispose();
        if (this.fpMatcher != null)
          this.fpMatcher.Dispose();
        if (this.readerObj != null)
        {
          this.readerObj.Release();
          this.readerObj = null;
        }
        this.WriteDebugLog(TextTable.cz(-716809750));
      }
      catch
      {
      }
    }

    /// <summary>
    /// Called by ConnectCard before every connection so nothing from an earlier card leaks into the
    /// next one. It releases the reader and resets every parsed field, image, template and check
    /// flag. mError, mStep and m_ReaderName are kept.
    /// </summary>
    private void CleanUp()
    {
      try
      {
        if (this.readerObj != null)
        {
          this.readerObj.Release();
          this.readerObj = null;
        }
        this.mCardType = string.Empty;
        this.mIssueCountry = string.Empty;
        this.mCardNo = string.Empty;
        this.mDateofBirth = string.Empty;
        this.mGender = string.Empty;
        this.mNationality = string.Empty;
        this.mCardExpiry = string.Empty;
        this.mSurname = string.Empty;
        this.mGivenName = string.Empty;
        this.mOptionalData1 = string.Empty;
        this.mOptionalData2 = string.Empty;
        this.mFullName = string.Empty;
        this.mIssueAuthority = string.Empty;
        this.mIssueDate = string.Empty;
        this.mKhmer_FullName = string.Empty;
        this.mKhmer_DOB = string.Empty;
        this.mKhmer_Gender = string.Empty;
        this.mKhmer_Height = string.Empty;
        this.mKhmer_PlaceofBirth = string.Empty;
        this.mKhmer_Address = string.Empty;
        this.mKhmer_DistinguishMark = string.Empty;
        this.mKhmer_IssueDate = string.Empty;
        this.mKhmer_Expiry = string.Empty;
        this.mKhmer_Profession = string.Empty;
        this.mKhmer_ContactName = string.Empty;
        this.mKhmer_ContactAddress = string.Empty;
        this.mFacePhoto = null;
        this.mSignature = null;
        this.mRightThumb = null;
        this.mRightIndex = null;
        this.mRightMiddle = null;
        this.mRightRing = null;
        this.mRightLittle = null;
        this.mLeftThumb = null;
        this.mLeftIndex = null;
        this.mLeftMiddle = null;
        this.mLeftRing = null;
        this.mLeftLittle = null;
        this.VerifyDocAtDG1 = false;
        this.VerifyCardAtDG1 = false;
        this.VerifyPassportAtDG1 = false;
        this.VerifyPersonalAtDG11 = false;
        this.validCard = false;
      }
      catch
      {
      }
    }

    /// <summary>
    /// Maps one MRZ character to its value: digits give 0 to 9, '&lt;' gives 0, and any other
    /// character gives 10 plus its distance from 'A'. 'C', for example, gives 10 + 2 = 12.
    /// </summary>
    private int getIntFromHex(char characterValue)
    {
      try
      {
        return int.Parse(characterValue.ToString());
      }
      catch (FormatException)
      {
        if (characterValue.Equals('<'))
          return 0;
        return 10 + characterValue - 'A';
      }
    }

    /// <summary>
    /// Computes a check digit with the repeating weights 7, 3, 1 used for machine-readable-zone
    /// check digits. Each character's value is multiplied by its weight and the sum is taken modulo
    /// 10. For "AB1": 10×7 + 11×3 + 1×1 = 104, so cd must be 4.
    /// </summary>
    private bool ValidadeDigit(string data, int cd)
    {
      int sum = 0;
      int weight = 7;
      for (int index = 0; index < data.Length; ++index)
      {
        sum += weight * this.getIntFromHex(data[index]);
        switch (weight)
        {
          case 1:
            weight = 7;
            break;
          case 3:
            weight = 1;
            break;
          case 7:
            weight = 3;
            break;
        }
      }
      return cd == sum % 10;
    }

    /// <summary>
    /// Does nothing for empty text or while debugging is off. Otherwise it appends one line, made
    /// of the version, a separator, a timestamp and the message, to a file named after the current
    /// date, creating the file if needed. Every exception is swallowed so that logging cannot break
    /// a card read.
    /// </summary>
    private void WriteDebugLog(string logString)
    {
      try
      {
        if (logString == string.Empty || !this._debug)
          return;
        DateTime now = DateTime.Now;
        string str = this.debugFilePath + TextTable.cz(-716809828) + DateTime.Now.ToString(TextTable.cz(-716809820)) + TextTable.cz(-716809803);
        FileStream fileStream = !File.Exists(str) ? new FileStream(str, FileMode.OpenOrCreate, FileAccess.Write) : new FileStream(str, FileMode.Append, FileAccess.Write);
        StreamWriter streamWriter = new StreamWriter(fileStream);
        streamWriter.WriteLine(this.version + TextTable.cz(-716810170) + now.ToString(TextTable.cz(-716810167)) + logString);
        streamWriter.Flush();
        fileStream.Close();
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Writes a raw byte dump to a file named by action under the debug path, replacing any earlier
    /// file; failures are ignored.
    /// </summary>
    private void DebugData(string action, byte[] data)
    {
      try
      {
        string path = this.debugFilePath + TextTable.cz(-716809828) + action;
        if (File.Exists(path))
          File.Delete(path);
        FileStream fileStream = new FileStream(path, FileMode.CreateNew, FileAccess.Write);
        BinaryWriter binaryWriter = new BinaryWriter(fileStream);
        binaryWriter.Write(data);
        binaryWriter.Close();
        fileStream.Close();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Decodes the 90-character zone by fixed offsets: type 0-1, country 2-4, number 5-13 with
    /// check digit 14, optional data 15-29, birth date 30-35 with check 36, gender 37, expiry 38-43
    /// with check 44, nationality 45-47, optional data 48-58, composite check 59 and name 60-89.
    /// Any exception stops the parse partway, leaving earlier fields set and later ones unchanged,
    /// and skips the three follow-up reads.
    /// </summary>
    private void ParseMRZData(byte[] mrz)
    {
      try
      {
        string str = System.Text.Encoding.ASCII.GetString(mrz);
        this.mCardType = str.Substring(0, 2).Replace(TextTable.cz(-716810133), string.Empty);
        this.mIssueCountry = str.Substring(2, 3).Replace(TextTable.cz(-716810133), string.Empty);
        this.mCardNo = str.Substring(5, 9).Replace(TextTable.cz(-716810133), string.Empty);
        this.VerifyDocAtDG1 = this.ValidadeDigit(this.mCardNo, int.Parse(str.Substring(14, 1)));
        this.mOptionalData1 = str.Substring(15, 15).Replace(TextTable.cz(-716810133), string.Empty);
        this.mDateofBirth = str.Substring(30, 6);
        // Reorders the six digits as positions 4-5, 2-3, 0-1 with separators, parses the result
        // and reformats it; an unparseable date throws and ends the whole parse.
        if (this.mDateofBirth.Length == 6)
          this.mDateofBirth = DateTime.ParseExact(this.mDateofBirth.Substring(4, 2) + TextTable.cz(-716810125) + this.mDateofBirth.Substring(2, 2) + TextTable.cz(-716810125) + this.mDateofBirth.Substring(0, 2), TextTable.cz(-716810117), CultureInfo.InvariantCulture).ToString(TextTable.cz(-716810232));
        this.VerifyPassportAtDG1 = this.ValidadeDigit(str.Substring(30, 6), int.Parse(str.Substring(36, 1)));
        // A filler '<' in the gender position becomes 'U'.
        this.mGender = str.Substring(37, 1).Replace('<', 'U');
        this.mCardExpiry = str.Substring(38, 6);
        if (this.mCardExpiry.Length == 6)
          this.mCardExpiry = DateTime.ParseExact(this.mCardExpiry.Substring(4, 2) + TextTable.cz(-716810125) + this.mCardExpiry.Substring(2, 2) + TextTable.cz(-716810125) + this.mCardExpiry.Substring(0, 2), TextTable.cz(-716810117), CultureInfo.InvariantCulture).ToString(TextTable.cz(-716810232));
        this.VerifyCardAtDG1 = this.ValidadeDigit(str.Substring(38, 6), int.Parse(str.Substring(44, 1)));
        this.mNationality = str.Substring(45, 3).Replace(TextTable.cz(-716810133), string.Empty);
        this.mOptionalData2 = str.Substring(48, 11).Replace(TextTable.cz(-716810133), string.Empty);
        // Composite check over the number, optional data, birth date and expiry, each with its own
        // check digit, plus the second optional field.
        this.VerifyPersonalAtDG11 = this.ValidadeDigit(str.Substring(5, 25) + str.Substring(30, 7) + str.Substring(38, 7) + str.Substring(48, 11), int.Parse(str.Substring(59, 1)));
        // Filler becomes spaces, the text is trimmed and a replacement turns the name separator
        // into '-'. The part before the first '-' is the surname and the next part is the given
        // name; without a '-', GivenName stays empty.
        string[] strArray = str.Substring(60, 30).Replace('<', ' ').Trim().Replace(TextTable.cz(-716810213), TextTable.cz(-716810206)).Split('-');
        this.mSurname = strArray[0];
        if (strArray.Length > 1)
          this.mGivenName = strArray[1];
        // Nested reads of three more data groups, each going back through ReadData and ParseData;
        // they run only after every MRZ field has parsed.
        this.ReadData(TextTable.cz(-716810198));
        this.ReadData(TextTable.cz(-716810177));
        this.ReadData(TextTable.cz(-716810048));
      }
      catch (Exception ex)
      {
        this.mError = ex.Message;
      }
    }

    /// <summary>
    /// Dispatches on the two-hex-digit tag that ReadData took from the start of the response.
    /// Errors are caught here, so ReadData still reports success when only the parsing failed and
    /// the message is left in mError.
    /// </summary>
    private void ParseData(string dataType, string dataString)
    {
      try
      {
        if (!(dataType == TextTable.cz(-716810027)))
        {
          if (dataType == TextTable.cz(-716810020))
          {
            // Image data runs from a marker to the end of the string. If the marker is missing,
            // IndexOf returns -1, Substring throws, and the error lands in mError.
            int index = dataString.IndexOf(TextTable.cz(-716810092));
            this.mFacePhoto = this.readerObj.FromHex(dataString.Substring(index, dataString.Length - index));
          }
          else if (dataType == TextTable.cz(-716810009))
          {
            int index = dataString.IndexOf(TextTable.cz(-716810092));
            this.mSignature = this.readerObj.FromHex(dataString.Substring(index, dataString.Length - index));
          }
          else if (dataType == TextTable.cz(-716810002))
          {
            this.mFullName = this.ReadField(ref dataString, TextTable.cz(-716810077)).Replace(TextTable.cz(-716810060), TextTable.cz(-716810049)).Replace('<', ' ');
          }
          else if (dataType == TextTable.cz(-716809999))
          {
            this.mIssueAuthority = this.ReadField(ref dataString, TextTable.cz(-716809401));
            this.mIssueDate = this.ReadField(ref dataString, TextTable.cz(-716809400));
            // Only an eight-digit date is reordered, as positions 6-7, 4-5 and 0-3 with
            // separators; any other length is kept unchanged.
            if (this.mIssueDate.Length == 8)
              this.mIssueDate = this.mIssueDate.Substring(6, 2) + TextTable.cz(-716810125) + this.mIssueDate.Substring(4, 2) + TextTable.cz(-716810125) + this.mIssueDate.Substring(0, 4);
          }
          else if (dataType == TextTable.cz(-716809992))
          {
            // This is the only branch that sets validCard, and it fills the ten finger templates
            // that MatchStoredFingers compares against.
            this.dgConvert = new dgConverter();
            DataGroup dataGroup = this.dgConvert.interpretDataGroup(dataString);
            this.mKhmer_FullName = dataGroup.dg13_fullName;
            this.mKhmer_DOB = dataGroup.dg13_dateOfBirth;
            this.mKhmer_Gender = dataGroup.dg13_gender;
            this.mKhmer_Height = dataGroup.dg13_height;
            this.mKhmer_PlaceofBirth = dataGroup.dg13_placeOfBirth;
            this.mKhmer_Address = dataGroup.dg13_address;
            this.mKhmer_DistinguishMark = dataGroup.dg13_distinguishMark;
            this.mKhmer_IssueDate = dataGroup.dg13_issuedDate;
            this.mKhmer_Expiry = dataGroup.dg13_expiryDate;
            this.mKhmer_Profession = dataGroup.dg13_profession;
            this.mKhmer_ContactName = dataGroup.dg13_contactName;
            this.mKhmer_ContactAddress = dataGroup.dg13_contactAddress;
            this.mRightThumb = dataGroup.dg13_rightThumbTemplate;
            this.mRightIndex = dataGroup.dg13_rightIndexTemplate;
            this.mRightMiddle = dataGroup.dg13_rightMiddleTemplate;
            this.mRightRing = dataGroup.dg13_rightRingTemplate;
            this.mRightLittle = dataGroup.dg13_rightLittleTemplate;
            this.mLeftThumb = dataGroup.dg13_leftThumbTemplate;
            this.mLeftIndex = dataGroup.dg13_leftIndexTemplate;
            this.mLeftMiddle = dataGroup.dg13_leftMiddleTemplate;
            this.mLeftRing = dataGroup.dg13_leftRingTemplate;
            this.mLeftLittle = dataGroup.dg13_leftLittleTemplate;
            this.dgConvert = null;
            this.validCard = true;
          }
        }
        else
        {
          // The length byte sits four hex digits after the marker and the data follows it. A
          // length of 5A, for example, means 90 bytes, so 180 hex digits are converted back to
          // bytes for ParseMRZData.
          int lengthAt = dataString.IndexOf(TextTable.cz(-716810109)) + 4;
          this.ParseMRZData(this.readerObj.FromHex(dataString.Substring(lengthAt + 2, int.Parse(dataString.Substring(lengthAt, 2), NumberStyles.HexNumber) * 2)));
        }
      }
      catch (Exception ex)
      {
        this.mError = ex.Message;
        this.WriteDebugLog(this.mError);
      }
    }

    /// <summary>
    /// Finds the last occurrence of id, reads the single length byte that follows it, and decodes
    /// that many bytes of hex as text. A length of 0A, for example, takes 20 hex digits and gives
    /// 10 characters. Any failure returns an empty string.
    /// </summary>
    private string ReadField(ref string dataString, string id)
    {
      try
      {
        int lengthAt = dataString.LastIndexOf(id) + id.Length;
        int length = int.Parse(dataString.Substring(lengthAt, 2), NumberStyles.HexNumber);
        return this.readerObj.HexToText(dataString.Substring(lengthAt + 2, length * 2));
      }
      catch
      {
        return string.Empty;
      }
    }

    /// <summary>
    /// Sets m_ReaderName to the first reader found, overwriting any name given through ReaderName.
    /// An empty list returns an empty array and leaves the name unchanged, and an exception returns
    /// null.
    /// </summary>
    private string[] ReadersAvailable()
    {
      string[] readers;
      // A reader of its own, so that one set up by InitializeReader stays as it is.
      CardReader cardReader = new CardReader();
      try
      {
        string readerList = string.Empty;
        string[] foundReaders = cardReader.ListReaders();
        if (foundReaders.Length != 0)
        {
          foreach (string name in foundReaders)
            readerList = readerList + TextTable.cz(-716809379) + name;
          this.m_ReaderName = foundReaders[0];
        }
        cardReader.Release();
        this.WriteDebugLog(this.mStep + readerList);
        readers = foundReaders;
      }
      catch (Exception ex)
      {
        cardReader.Release();
        this.WriteDebugLog(this.mStep + ex.Message);
        readers = null;
      }
      return readers;
    }

    /// <summary>
    /// Returns the success text from Get_Master_File or an error message, so callers must compare
    /// the result with that text rather than test for a boolean. CleanUp runs first and releases
    /// any reader created by InitializeReader, together with its status callback, before a fresh
    /// reader connects.
    /// </summary>
    private string ConnectCard()
    {
      string str = string.Empty;
      this.CleanUp();
      this.readerObj = new CardReader();
      try
      {
        // Connect must report exactly 1; any other value ends the connection with an error
        // message.
        if (this.readerObj.Connect(this.m_ReaderName) != 1)
          throw new Exception(TextTable.cz(-716809372));
        str = this.Get_Master_File();
        if (str != TextTable.cz(-716809367))
          throw new Exception(str);
        str = TextTable.cz(-716809367);
      }
      catch (Exception ex)
      {
        str = ex.Message;
      }
      this.WriteDebugLog(this.mStep + str + TextTable.cz(-716809360) + this.m_ReaderName + TextTable.cz(-716809349));
      return str;
    }

    /// <summary>
    /// Sends the select command and maps the card's success status to the shared success text; any
    /// other status message is returned as the error.
    /// </summary>
    private string Get_Master_File()
    {
      try
      {
        byte[] Resp = null;
        string Message = string.Empty;
        this.readerObj.Transmit(TextTable.cz(-716809469), ref Resp, ref Message);
        if (Message == TextTable.cz(-716809440))
          return TextTable.cz(-716809367);
        throw new Exception(Message);
      }
      catch (Exception ex)
      {
        return ex.Message;
      }
    }

    /// <summary>
    /// Returns the total length in bytes of the data group, header included, from the hex string.
    /// Normally the byte at positions 2-3 is the length and 2 is added for the tag and length
    /// bytes, so 2C gives 44 + 2 = 46. When that byte equals the marker, the next two bytes
    /// (positions 4-7) hold the length and 4 is added. It returns 0 if parsing fails.
    /// </summary>
    private int calculateDataLen(string data)
    {
      int length = 0;
      try
      {
        length = !(data.Substring(2, 2) == TextTable.cz(-716809419)) ? int.Parse(data.Substring(2, 2), NumberStyles.HexNumber) + 2 : int.Parse(data.Substring(4, 4), NumberStyles.HexNumber) + 4;
      }
      catch
      {
      }
      return length;
    }

    /// <summary>
    /// The first command returns the group's header. Its length decides how many more reads are
    /// needed, and every response's hex is appended to dataString, so ParseData receives the whole
    /// group as one hex string.
    /// </summary>
    private bool ReadData(string dataType)
    {
      try
      {
        if (!this.initialized)
          throw new Exception(TextTable.cz(-716809412));
        byte[] Resp = null;
        string Message = string.Empty;
        this.readerObj.Transmit(TextTable.cz(-716809279) + dataType + TextTable.cz(-716809270), ref Resp, ref Message);
        if (Message == TextTable.cz(-716809440))
        {
          string dataString = this.readerObj.ToHex(Resp);
          int dataLength = this.calculateDataLen(dataString);
          string id = dataString.Substring(0, 2);
          this.WriteDebugLog(this.mStep + dataType + TextTable.cz(-716809251) + dataLength.ToString(TextTable.cz(-716809246)));
          // The suffix of the first command is also the number of bytes it already returned, so
          // later reads start at that offset.
          int offset = int.Parse(TextTable.cz(-716809270), NumberStyles.HexNumber);
          // Integer division: a remainder of 620 bytes gives 2 chunks, read as 250, 250 and a
          // final 120. A remainder of exactly 500 also gives 2, and the last read then asks for 0
          // bytes.
          int chunks = (dataLength - offset) / 250;
          if (chunks == 0)
          {
            this.readerObj.Transmit(TextTable.cz(-716809279) + offset.ToString(TextTable.cz(-716809246)) + (dataLength - offset).ToString(TextTable.cz(-716809227)), ref Resp, ref Message);
            if (Message != TextTable.cz(-716809440))
              throw new Exception(Message);
            dataString += this.readerObj.ToHex(Resp);
            this.WriteDebugLog(dataString);
          }
          else
          {
            for (int index = 0; index <= chunks; ++index)
            {
              if (index == 0)
              {
                this.readerObj.Transmit(TextTable.cz(-716809279) + offset.ToString(TextTable.cz(-716809246)) + TextTable.cz(-716809220), ref Resp, ref Message);
                if (Message != TextTable.cz(-716809440))
                  throw new Exception(Message);
                dataString += this.readerObj.ToHex(Resp);
                offset += 250;
                this.WriteDebugLog(this.mStep + TextTable.cz(-716809279) + offset.ToString(TextTable.cz(-716809246)) + TextTable.cz(-716809220));
                this.WriteDebugLog(dataString);
              }
              else if (index == chunks)
              {
                this.readerObj.Transmit(TextTable.cz(-716809279) + offset.ToString(TextTable.cz(-716809246)) + (dataLength - offset).ToString(TextTable.cz(-716809227)), ref Resp, ref Message);
                if (Message != TextTable.cz(-716809440))
                  throw new Exception(Message);
                string data = this.readerObj.ToHex(Resp);
                dataString += data;
                this.WriteDebugLog(this.mStep + TextTable.cz(-716809279) + offset.ToString(TextTable.cz(-716809246)) + (dataLength - offset).ToString(TextTable.cz(-716809227)));
                this.WriteDebugLog(data);
              }
              else
              {
                this.readerObj.Transmit(TextTable.cz(-716809279) + offset.ToString(TextTable.cz(-716809246)) + TextTable.cz(-716809220), ref Resp, ref Message);
                if (Message != TextTable.cz(-716809440))
                  throw new Exception(Message);
                string data = this.readerObj.ToHex(Resp);
                dataString += data;
                offset += 250;
                this.WriteDebugLog(this.mStep + TextTable.cz(-716809279) + offset.ToString(TextTable.cz(-716809246)) + TextTable.cz(-716809220));
                this.WriteDebugLog(data);
              }
            }
          }
          this.ParseData(id, dataString);
          return true;
        }
        throw new Exception(Message);
      }
      catch (Exception ex)
      {
        // Any failing status or exception marks the card invalid, whatever the card was before.
        this.validCard = false;
        this.mError = ex.Message;
        this.WriteDebugLog(this.mStep + ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Positions 1 to 5 are the right thumb to little finger and 6 to 10 the left; iPos 0 tries
    /// every position. The first rounded score at or above the threshold returns true. Match errors
    /// are skipped finger by finger, but a SetData error propagates to the caller.
    /// </summary>
    private bool MatchStoredFingers(Template liveTemplate, Template template, int iPos, TemplateFormat format, int threshold)
    {
      byte[][] fingers = new byte[][]
      {
        this.mRightThumb,
        this.mRightIndex,
        this.mRightMiddle,
        this.mRightRing,
        this.mRightLittle,
        this.mLeftThumb,
        this.mLeftIndex,
        this.mLeftMiddle,
        this.mLeftRing,
        this.mLeftLittle
      };
      for (int position = 1; position <= fingers.Length; ++position)
      {
        if (iPos != 0 && iPos != position)
          continue;
        if (fingers[position - 1] != null)
          template.SetData(fingers[position - 1], format);
        try
        {
          int score = (int) Math.Round(this.fpMatcher.Match(liveTemplate, template), 0);
          this.WriteDebugLog(iPos.ToString() + TextTable.cz(-716809336) + score.ToString());
          if (score >= threshold)
            return true;
        }
        catch
        {
        }
      }
      return false;
    }

    /// <summary>
    /// Tries the stored templates as ISO 19794-2:2005 with threshold 35. Only if that attempt
    /// throws, such as when SetData rejects the data, does it retry in the Misazo format with
    /// threshold 28; a plain no-match returns false without the retry. An empty live template is
    /// rejected with an error.
    /// </summary>
    private bool VerifyFPminutie(ref Template liveTemplate, ref int iPos)
    {
      try
      {
        if (liveTemplate.GetData().Length == 0)
          throw new Exception(TextTable.cz(-716809337));
        Template template = new Template();
        try
        {
          if (this.MatchStoredFingers(liveTemplate, template, iPos, TemplateFormat.ISO19794_2_2005, 35))
            return true;
        }
        catch
        {
          return this.MatchStoredFingers(liveTemplate, template, iPos, TemplateFormat.Misazo, 28);
        }
        return false;
      }
      catch (Exception ex)
      {
        this.mError = ex.Message;
        this.WriteDebugLog(this.mError);
        return false;
      }
    }

    /// <summary>
    /// Forwards the reader's status callback to subscribers; with none attached, nothing happens.
    /// </summary>
    private void Cambodia_eID_CardEvent(string ReaderName, bool Inserted)
    {
      this.OnCardDetect?.Invoke(ReaderName, Inserted);
    }

    /// <summary>
    /// Does not set ReaderName. With bAutoDetect on, insert and remove events reach OnCardDetect
    /// until ConnectCambodia_eID replaces this reader.
    /// </summary>
    public bool InitializeReader(string sReaderName, bool bAutoDetect)
    {
      try
      {
        this.mError = string.Empty;
        if (this.readerObj != null)
          this.readerObj.Release();
        this.readerObj = new CardReader();
        this.readerObj.SelectReader(sReaderName, bAutoDetect);
        if (bAutoDetect)
          this.readerObj.SetStatusCallback(new CardReader.StatusCallback(this.Cambodia_eID_CardEvent));
        return true;
      }
      catch
      {
        return false;
      }
    }

    public string[] AvailableReaderNames()
    {
      this.mStep = TextTable.cz(-716809328);
      return this.ReadersAvailable();
    }

    public string ConnectCambodia_eID()
    {
      this.mStep = TextTable.cz(-716809289);
      return this.ConnectCard();
    }

    public bool DebugMode
    {
      get
      {
        return this._debug;
      }
      set
      {
        this._debug = value;
      }
    }

    public bool ValidCard
    {
      get
      {
        return this.validCard;
      }
    }

    public string CardType
    {
      get
      {
        return this.mCardType;
      }
    }

    public string IssueCountry
    {
      get
      {
        return this.mIssueCountry;
      }
    }

    public string CardNo
    {
      get
      {
        return this.mCardNo;
      }
    }

    public string CardExpiry
    {
      get
      {
        return this.mCardExpiry;
      }
    }

    public string DateofBirth
    {
      get
      {
        return this.mDateofBirth;
      }
    }

    public string Gender
    {
      get
      {
        return this.mGender;
      }
    }

    public string Nationality
    {
      get
      {
        return this.mNationality;
      }
    }

    public string Surname
    {
      get
      {
        return this.mSurname;
      }
    }

    public string GivenName
    {
      get
      {
        return this.mGivenName;
      }
    }

    public string OptionalData1
    {
      get
      {
        return this.mOptionalData1;
      }
    }

    public string OptionalData2
    {
      get
      {
        return this.mOptionalData2;
      }
    }

    public string FullName
    {
      get
      {
        return this.mFullName;
      }
    }

    public string IssueAuthority
    {
      get
      {
        return this.mIssueAuthority;
      }
    }

    public string IssueDate
    {
      get
      {
        return this.mIssueDate;
      }
    }

    public string Khmer_FullName
    {
      get
      {
        return this.mKhmer_FullName;
      }
    }

    public string Khmer_DOB
    {
      get
      {
        return this.mKhmer_DOB;
      }
    }

    public string Khmer_Gender
    {
      get
      {
        return this.mKhmer_Gender;
      }
    }

    public string Khmer_Height
    {
      get
      {
        return this.mKhmer_Height;
      }
    }

    public string Khmer_PlaceofBirth
    {
      get
      {
        return this.mKhmer_PlaceofBirth;
      }
    }

    public string Khmer_Address
    {
      get
      {
        return this.mKhmer_Address;
      }
    }

    public string Khmer_DistinguishMark
    {
      get
      {
        return this.mKhmer_DistinguishMark;
      }
    }

    public string Khmer_IssueDate
    {
      get
      {
        return this.mKhmer_IssueDate;
      }
    }

    public string Khmer_Expiry
    {
      get
      {
        return this.mKhmer_Expiry;
      }
    }

    public string Khmer_Profession
    {
      get
      {
        return this.mKhmer_Profession;
      }
    }

    public string Khmer_ContactName
    {
      get
      {
        return this.mKhmer_ContactName;
      }
    }

    public string Khmer_ContactAddress
    {
      get
      {
        return this.mKhmer_ContactAddress;
      }
    }

    public byte[] Photo
    {
      get
      {
        return this.mFacePhoto;
      }
    }

    public byte[] Signature
    {
      get
      {
        return this.mSignature;
      }
    }

    public bool VerifyFinger(Template liveTemplate, int iPos)
    {
      this.mStep = TextTable.cz(-716809653);
      return this.VerifyFPminutie(ref liveTemplate, ref iPos);
    }

    /// <summary>
    /// True only when all four check digits from the machine-readable zone matched.
    /// </summary>
    public bool CheckSum
    {
      get
      {
        if (this.VerifyDocAtDG1 && this.VerifyCardAtDG1 && this.VerifyPassportAtDG1)
          return this.VerifyPersonalAtDG11;
        return false;
      }
    }

    /// <summary>
    /// One specific stored value is swapped for a fixed text; every other value is returned
    /// unchanged.
    /// </summary>
    public string LastError
    {
      get
      {
        if (!(this.mError == TextTable.cz(-716809626)))
          return this.mError;
        return TextTable.cz(-716809621);
      }
    }

    public string ReaderName
    {
      get
      {
        return this.m_ReaderName;
      }
      set
      {
        this.m_ReaderName = value;
      }
    }

    /// <summary>
    /// Each access reads from the card again, so reading this property has side effects and can
    /// take as long as a full card read.
    /// </summary>
    public bool GetDemographic
    {
      get
      {
        this.mStep = TextTable.cz(-716809714);
        return this.ReadData(TextTable.cz(-716809689));
      }
    }

    public bool GetPhoto
    {
      get
      {
        this.mStep = TextTable.cz(-716809688);
        return this.ReadData(TextTable.cz(-716809669));
      }
    }

    public bool GetSignature
    {
      get
      {
        this.mStep = TextTable.cz(-716809524);
        return this.ReadData(TextTable.cz(-716809509));
      }
    }

    /// <summary>
    /// Receives the reader name and whether a card was inserted or removed, as passed on from the
    /// reader's status callback.
    /// </summary>
    public delegate void CardEventHandler(string ReaderName, bool Inserted);
  }
}
