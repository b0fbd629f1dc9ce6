using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Misazo.SmartCard.MyBioID;
using Misazo.Imaging.Capturing;
using Misazo.Afis.FingerCode3;

public sealed partial class CaptureForm: Form{
  private Malaysia_eID malaysiaCard;
  private Cambodia_eID cambodiaCard;
  private Device captureDevice;
  private Encoder encoder;
  private Misazo.AFIS.TwoPrintSegmentation.TwoPrintSegmentation segmentation;
  private PrintDocument printDocument;
  private Stopwatch stopwatch;
  private bool flag1;
  private bool flag2;
  private bool flag3;
  private bool flag4;
  private bool flag5;
  private bool flag6;
  private bool flag7;
  private bool flag8;
  private bool flag9;
  private long longValue2 = 60;
  private long longValue3 = 1;
  private int intValue2 = 300;
  private long longValue1;
  private int intValue4 = 1;
  private int intValue1;
  private int intValue3;
  private string text1 = string.Empty;
  private string text2 = string.Empty;
  private string text3 = string.Empty;
  private string text4 = string.Empty;
  private string environmentValue = Environment.GetEnvironmentVariable(StringLookup.GetString(1964212092));
  private string text5 = string.Empty;
  private string text6 = string.Empty;
  private string text7 = string.Empty;
  private string text8 = string.Empty;
  private string text9 = string.Empty;
  private string lookupText = StringLookup.GetString(1964212087);
  private Image image1;
  private string text10 = string.Empty;
  private string text11 = string.Empty;
  private string text12 = string.Empty;
  private string text13 = string.Empty;
  private string text14 = string.Empty;
  private string text15 = string.Empty;
  private string text16 = string.Empty;
  private string text17 = string.Empty;
  private Image image2;
  private string text18 = string.Empty;
  private string text19 = string.Empty;
  private string text20 = string.Empty;
  private string text21 = string.Empty;
  private IContainer components;
  private StatusStrip statusStrip;
  private ToolStripStatusLabel statusLabel;
  private PictureBox pictureBox1;
  private Button button1;
  private PictureBox pictureBox2;
  private Label label1;
  private PrintDialog printDialog;
  private TableLayoutPanel tableLayoutPanel1;
  private TableLayoutPanel tableLayoutPanel2;
  private TableLayoutPanel tableLayoutPanel3;
  private TextBox textBox1;
  private Label label2;
  private TextBox textBox2;
  private TextBox textBox3;
  private Label label3;
  private Label label4;
  private TextBox textBox4;
  private Label label5;
  private TextBox textBox5;
  private Label label6;
  private TextBox textBox6;
  private Label label7;
  private TextBox textBox7;
  private Label label8;
  private TextBox textBox8;
  private Label label9;
  private TextBox textBox9;
  private Label label10;
  private TextBox textBox10;
  private TextBox textBox11;
  private Label label11;
  private Label label12;
  private Label label13;
  private PictureBox pictureBox3;
  private TableLayoutPanel tableLayoutPanel4;
  private TableLayoutPanel tableLayoutPanel5;
  private TableLayoutPanel tableLayoutPanel6;
  private TableLayoutPanel tableLayoutPanel7;
  private TableLayoutPanel tableLayoutPanel8;
  private TableLayoutPanel tableLayoutPanel9;
  private Button button2;
  private Button button3;
  private Button button4;
  private Button button5;
  private TableLayoutPanel tableLayoutPanel10;
  private TableLayoutPanel tableLayoutPanel11;
  private Button button6;
  private Button button7;
  private Button button8;
  private Button button9;
  private Button button10;
  private PictureBox pictureBox4;
  private TableLayoutPanel tableLayoutPanel12;
  private TableLayoutPanel tableLayoutPanel13;
  private Label label14;
  private TableLayoutPanel tableLayoutPanel14;
  private Label label15;
  private TableLayoutPanel tableLayoutPanel15;
  private TableLayoutPanel tableLayoutPanel16;
  private Label label16;
  private Label label17;
  private Label label18;
  private Label label19;
  private Label label20;
  private Label label21;
  private Label label22;
  private Label label23;
  private Label label24;
  private TableLayoutPanel tableLayoutPanel17;
  private TextBox textBox12;
  private TextBox textBox13;
  private TextBox textBox14;
  private TextBox textBox15;
  private TextBox textBox16;
  private TextBox textBox17;
  private TextBox textBox18;
  private TextBox textBox19;
  private TextBox textBox20;
  private TableLayoutPanel tableLayoutPanel18;
  private TableLayoutPanel tableLayoutPanel19;
  private Label label25;
  private Label label26;
  private Label label27;
  private Label label28;
  private Label label29;
  private Label label30;
  private Label label31;
  private Label label32;
  private Label label33;
  private Label label34;
  private TableLayoutPanel tableLayoutPanel20;
  private TextBox textBox21;
  private TextBox textBox22;
  private TextBox textBox23;
  private TextBox textBox24;
  private TextBox textBox25;
  private TextBox textBox26;
  private TextBox textBox27;
  private TextBox textBox28;
  private TextBox textBox29;
  private TextBox textBox30;
  private TableLayoutPanel tableLayoutPanel21;
  private TableLayoutPanel tableLayoutPanel22;
  private Button button11;
  private Button button12;
  private Button button13;
  private Button button14;
  private Button button15;
  private PictureBox pictureBox5;
  private TableLayoutPanel tableLayoutPanel23;
  private TableLayoutPanel tableLayoutPanel24;
  private Label label35;
  private PictureBox pictureBox6;
  private TableLayoutPanel tableLayoutPanel25;
  private Label label36;
  private TableLayoutPanel tableLayoutPanel26;
  private TableLayoutPanel tableLayoutPanel27;
  private PictureBox pictureBox7;
  private TableLayoutPanel tableLayoutPanel28;
  private Label label37;
  private Label label38;
  private Label label39;
  private Label label40;
  private Label label41;
  private Label label42;
  private Label label43;
  private Label label44;
  private Label label45;
  private Label label46;
  private Label label47;
  private TableLayoutPanel tableLayoutPanel29;
  private TextBox textBox31;
  private TextBox textBox32;
  private TextBox textBox33;
  private TextBox textBox34;
  private TextBox textBox35;
  private TextBox textBox36;
  private TextBox textBox37;
  private TextBox textBox38;
  private TextBox textBox39;
  private TextBox textBox40;
  private TextBox textBox41;
  private PictureBox pictureBox8;
  public CaptureForm(){
    InitializeComponent();
    tableLayoutPanel1.Dock=DockStyle.Fill;
    tableLayoutPanel10.Dock=DockStyle.Fill;
    tableLayoutPanel21.Dock=DockStyle.Fill;
    printDocument=new PrintDocument();
    printDocument.PrintPage+=new PrintPageEventHandler(PrintDocument_PrintPage);
    Application.DoEvents();
  }

  protected override void Dispose(bool disposing) {
    if (disposing && components!=null){
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  public delegate void ImageUpdateHandler(Image image);
  public delegate void StatusUpdateHandler(string text,bool flag);
  public delegate void ToggleHandler(bool enabled);
  public delegate void MessageHandler(string text,bool flag);
  public delegate void PreviewHandler(Image image);
}
internal static partial class StringLookup{
  private static byte[] dataBytes;
  private static BinaryStreamReader reader;
  private static IntStringMap cache;
  private static byte[] keyBytes;
  private static int position;
  private static int seed;
  private static CallerCheck callerFlags;
  private static short version;
  private static int length;
  [MethodImpl(MethodImplOptions.NoInlining)]
  static StringLookup(){
    int baseValue = 1159114165;
    int offset = -1187591528-baseValue;
    cache = new IntStringMap(baseValue+789147841-offset);
    int depth = 1;
    StackTrace trace = new StackTrace(depth,false);
    depth--;
    StackFrame frame = trace.GetFrame(depth);
    int result = ~-~-(-~~-~-~((2078999151^baseValue)+offset))^-~-~~-(-~-~~(-1501795146-baseValue-offset));
    MethodBase caller = frame==null?null:frame.GetMethod();
    if (frame!=null){
      result ^= ~-(-~-~~-(-~~(baseValue^-596594346^offset)));
    }
    Type callerType = caller==null?null:caller.DeclaringType;
    if (callerType==typeof(RuntimeMethodHandle)){
      callerFlags |= CallerCheck.FromRuntime;
      result ^= -1187590721-baseValue-offset+depth;
    }
    else if (callerType==null){
      callerFlags |= CallerCheck.NoCaller;
      result ^= -~-~-~~-~((-825622563^baseValue)+offset);
    }
    else if (callerType.Assembly!=typeof(StringLookup).Assembly){
      result ^= 435404885+baseValue^offset;
      callerFlags |= CallerCheck.ForeignAssembly;
    }
    else {
      callerFlags |= CallerCheck.OwnAssembly;
      result ^= -~-~~-~-~-~(-789171476-baseValue+offset)-depth;
    }
    seed+=result;
  }
  [DefaultMember("Item")]
  internal sealed class IntStringMap{
    private Slot[] slots;
    private int count;

    public IntStringMap(){
      slots=new Slot[16];
    }

    public IntStringMap(int capacity){
      int size = 16;
      capacity<<=1;
      for (;(size<capacity)&&(size>0);size<<=1){
      }
      if (size<0){
        size = 16;
      }
      slots = new Slot[size];
    }

    public int GetCount(){
      return count;
    }

    public string Lookup(int key){
      Slot[] table = slots;
      int tableLength = table.Length;
      int index = key&tableLength-1;
      string found = null;
      while (true){
        if (table[index].key==key){
          found = table[index].value;
          break;
        }
        if (table[index].value==null){
          break;
        }
        index++;
        if (index>=tableLength){
          index = 0;
        }
      }
      return found;
    }

    public void Insert(int key, string value){
      Slot[] table = slots;
      int tableLength = table.Length;
      int limit = tableLength>>1;
      int index = key&tableLength-1;
      while (true){
        int slotKey = table[index].key;
        bool isEmpty = table[index].value==null;
        if (slotKey==key||isEmpty){
          table[index].value = value;
          if (isEmpty){
            table[index].key = key;
            count++;
            if (count>limit){
              Grow();
            }
          }
          return;
        }
        index++;
        if (index>=tableLength){
          index = 0;
        }
      }
    }

    private void Grow(){
      Slot[] oldSlots = slots;
      int oldLength = oldSlots.Length;
      int newLength = oldLength*2;
      if (newLength<=0){
        return;
      }
      Slot[] newSlots = new Slot[newLength];
      int newCount = 0;
      for (int i = 0; i<oldLength;i++){
        string value = oldSlots[i].value;
        if (value!=null){
          int key = oldSlots[i].key;
          int index = key&newLength-1;
          while (newSlots[index].value!=null){
            index++;
            if (index>=newLength){
              index = 0;
            }
          }
          newSlots[index].value = value;
          newSlots[index].key = key;
          newCount++;
        }
      }
      slots = newSlots;
      count = newCount;
    }
    internal struct Slot{
      public int key;
      public string value;
    }
  }

  private sealed class BinaryStreamReader{
    private Stream stream;
    private byte[] buffer;

    public BinaryStreamReader(Stream stream){
      this.stream = stream;
      buffer = new byte[4];
    }

    public Stream GetBaseStream(){
      return stream;
    }

    public short ReadInt16(){
      FillBuffer(2);
      return (short) (buffer[0]|(buffer[1]<<8));
    }

    public int ReadInt32(){
      FillBuffer(4);
      return buffer[0]|(buffer[1]<<8)|(buffer[2]<<16)|(buffer[3]<<24);
    }

    private void ThrowEndOfStream(){
      throw new EndOfStreamException();
    }

    private void FillBuffer(int byteCount){
      int offset = 0;
      int read = 0;
      if (byteCount==1){
        read = stream.ReadByte();
        if (read==-1){
          ThrowEndOfStream();
        }
        buffer[0] = (byte)read;
        return;
      }
      do {
        read = stream.Read(buffer,offset,byteCount-offset);
        if (read==0){
          ThrowEndOfStream();
        }
        offset+=read;
      }
      while (offset<byteCount);
    }

    public void CloseStream(){
      Stream current = stream;
      stream = null;
      if (current!=null){
        current.Close();
      }
      buffer = null;
    }

    public byte[] ReadBytes(int byteCount){
      if (byteCount<0){
        throw new ArgumentOutOfRangeException();
      }
      byte[] result = new byte[byteCount];
      int offset = 0;
      do {
        int read = stream.Read(result,offset,byteCount);
        if (read==0){
          break;
        }
        offset+=read;
        byteCount-=read;
      }
      while (byteCount>0);
      if (offset!=result.Length){
        byte[] trimmed = new byte[offset];
        Buffer.BlockCopy(result,0,trimmed,0,offset);
        result = trimmed;
      }
      return result;
    }
  }
}
public sealed partial class MessageForm: Form{
  private IContainer components;
  private Label messageLabel;
  public MessageForm(){
    InitializeComponent();
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && components != null)
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }
}
internal sealed class MyKidNative{
  [DllImport("zfMyKid.dll",EntryPoint="iConnectMyKid",CallingConvention=CallingConvention.StdCall)]
  public static extern int ConnectMyKid(string readerName);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidDisconnect",CallingConvention=CallingConvention.StdCall)]
  public static extern int DisconnectMyKid();
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidIDNo",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetIdNumber(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetBirthCertNo",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetBirthCertNumber(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetName",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetName(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetGender",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetGender(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetBirthDate",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetBirthDate(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetBirthTime",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetBirthTime(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetBirthPlace1",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetBirthPlace1(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetBirthHospital1",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetBirthHospital1(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetBirthHospital2",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetBirthHospital2(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetRegistrationDate",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetRegistrationDate(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetRegistrationPlace",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetRegistrationPlace(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetCitizenship",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetCitizenship(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetMotherAddress1",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetMotherAddress1(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetMotherAddress2",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetMotherAddress2(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetMotherAddress3",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetMotherAddress3(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetMotherPostcode",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetMotherPostcode(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetMotherCity",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetMotherCity(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetMotherState",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetMotherState(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetFatherName",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetFatherName(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetFatherID",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetFatherId(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetFatherCitizenship",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetFatherCitizenship(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetFatherRace",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetFatherRace(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetFatherReligion",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetFatherReligion(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetMotherName",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetMotherName(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetMotherID",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetMotherId(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetMotherCitizenship",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetMotherCitizenship(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetMotherRace",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetMotherRace(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetMotherReligion",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetMotherReligion(byte[] buffer);
  [DllImport("zfMyKid.dll",EntryPoint="iMyKidGetVersion",CallingConvention=CallingConvention.StdCall)]
  public static extern int GetVersion(byte[] buffer);
  public MyKidNative(){
  }
}
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder","4.0.0.0"),DebuggerNonUserCode]
internal sealed class AppResources{
  private static ResourceManager resourceMan;
  private static CultureInfo resourceCulture;
  internal AppResources(){
  }
}
internal static class ByteScrambler{
  public static byte[] TransformBuffer(byte[] header, byte[] data){
    byte mask = header[1];
    int dataLength = data.Length;
    byte previous = (byte) (dataLength+11^mask+7);
    uint state = (header[0]|((uint) header[2]<<8))+(((uint) previous)<<3);
    ushort random = 0;
    for (int i = 0; i<dataLength;i++){
      if ((i&1)==0){
        state = state*214013u+2531011u;
        random = (ushort) (state>>16);
      }
      byte low = (byte) random;
      random>>=8;
      byte current = data[i];
      data[i] = (byte) (current^mask^previous+3^low);
      previous = current;
    }
    return data;
  }
}
