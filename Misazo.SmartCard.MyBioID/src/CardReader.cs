/*
 * Talks to a PC/SC smart card reader through the winscard API: it lists readers, connects to the
 * card, exchanges hex-encoded APDUs and can watch a reader for card insertion and removal.
 * ListReaders or Connect establishes a context on first use and keeps it in a field; Connect
 * stores the card handle and negotiated protocol that Transmit then uses. SelectReader starts a
 * background thread with its own context that polls SCardGetStatusChange and reports presence
 * changes to the callback given to SetStatusCallback. Release stops that thread, disconnects the
 * card and releases the shared context.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Misazo.SmartCard.MyBioID
{
  /// <summary>
  /// A PC/SC smart card reader over winscard (pcsc-lite here, whose DWORD and LONG are
  /// pointer-sized on 64-bit Linux, hence IntPtr for both).
  /// </summary>
  internal class CardReader
  {
    internal delegate void StatusCallback(string ReaderName, bool Inserted);

    /// <summary>
    /// These are values from the PC/SC standard. The two SCARD_E_ codes are results that the code
    /// checks for before Check would turn them into exceptions.
    /// </summary>
    private const int SCARD_SCOPE_SYSTEM = 2;
    private const int SCARD_SHARE_SHARED = 2;
    private const int SCARD_PROTOCOL_T0 = 1;
    private const int SCARD_PROTOCOL_T1 = 2;
    private const int SCARD_LEAVE_CARD = 0;
    private const int SCARD_STATE_UNAWARE = 0;
    private const int SCARD_STATE_CHANGED = 0x2;
    private const int SCARD_STATE_PRESENT = 0x20;
    private const long SCARD_E_TIMEOUT = 0x8010000A;
    private const long SCARD_E_NO_READERS_AVAILABLE = 0x8010002E;

    [StructLayout(LayoutKind.Sequential)]
    private struct SCARD_IO_REQUEST
    {
      public IntPtr dwProtocol;
      public IntPtr cbPciLength;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct SCARD_READERSTATE
    {
      public IntPtr szReader;
      public IntPtr pvUserData;
      public IntPtr dwCurrentState;
      public IntPtr dwEventState;
      public IntPtr cbAtr;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
      public byte[] rgbAtr;
    }

    [DllImport("winscard.dll")]
    private static extern IntPtr SCardEstablishContext(IntPtr dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);

    [DllImport("winscard.dll")]
    private static extern IntPtr SCardReleaseContext(IntPtr hContext);

    [DllImport("winscard.dll")]
    private static extern IntPtr SCardListReaders(IntPtr hContext, byte[] mszGroups, byte[] mszReaders, ref IntPtr pcchReaders);

    [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
    private static extern IntPtr SCardConnect(IntPtr hContext, string szReader, IntPtr dwShareMode, IntPtr dwPreferredProtocols, out IntPtr phCard, out IntPtr pdwActiveProtocol);

    [DllImport("winscard.dll")]
    private static extern IntPtr SCardDisconnect(IntPtr hCard, IntPtr dwDisposition);

    [DllImport("winscard.dll")]
    private static extern IntPtr SCardTransmit(IntPtr hCard, ref SCARD_IO_REQUEST pioSendPci, byte[] pbSendBuffer, IntPtr cbSendLength, IntPtr pioRecvPci, byte[] pbRecvBuffer, ref IntPtr pcbRecvLength);

    [DllImport("winscard.dll")]
    private static extern IntPtr SCardGetStatusChange(IntPtr hContext, IntPtr dwTimeout, [In, Out] SCARD_READERSTATE[] rgReaderStates, IntPtr cReaders);

    private IntPtr context = IntPtr.Zero;
    private IntPtr card = IntPtr.Zero;
    private IntPtr protocol = IntPtr.Zero;
    private StatusCallback statusCallback;
    private Thread watcher;
    private volatile bool watching;

    /// <summary>
    /// winscard returns zero for success; any other value becomes an exception naming the function
    /// and the code as eight hex digits.
    /// </summary>
    private static void Check(IntPtr rc, string function)
    {
      if (rc != IntPtr.Zero)
        throw new Exception(string.Format("{0} failed: 0x{1:X8}", function, rc.ToInt64()));
    }

    private static IntPtr Establish()
    {
      IntPtr ctx;
      Check(SCardEstablishContext((IntPtr)SCARD_SCOPE_SYSTEM, IntPtr.Zero, IntPtr.Zero, out ctx), "SCardEstablishContext");
      return ctx;
    }

    /// <summary>The names of the readers; throws when the PC/SC service can't be reached.</summary>
    internal string[] ListReaders()
    {
      if (context == IntPtr.Zero)
        context = Establish();
      // Two-step query: a call with a null buffer returns the size of the reader multi-string,
      // then a second call fills a buffer of that size. The no-readers error maps to an empty
      // array on either call.
      IntPtr size = IntPtr.Zero;
      IntPtr rc = SCardListReaders(context, null, null, ref size);
      if (rc.ToInt64() == SCARD_E_NO_READERS_AVAILABLE)
        return new string[0];
      Check(rc, "SCardListReaders");
      byte[] names = new byte[size.ToInt64()];
      rc = SCardListReaders(context, null, names, ref size);
      if (rc.ToInt64() == SCARD_E_NO_READERS_AVAILABLE)
        return new string[0];
      Check(rc, "SCardListReaders");
      // The names are separated by NULs and end with an extra NUL; RemoveEmptyEntries drops the
      // empty pieces, so A\0B\0\0 gives A and B.
      return Encoding.ASCII.GetString(names).Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>Connects to the card in the reader: 1 on success, 0 otherwise.</summary>
    internal int Connect(string reader)
    {
      // Any exception, including a failed context, yields 0 and a cleared card handle; the reason
      // is not passed on.
      try
      {
        if (context == IntPtr.Zero)
          context = Establish();
        // Shared mode lets other applications use the card too. Either T=0 or T=1 may be
        // negotiated, and the chosen one is kept in protocol for Transmit.
        Check(SCardConnect(context, reader, (IntPtr)SCARD_SHARE_SHARED, (IntPtr)(SCARD_PROTOCOL_T0 | SCARD_PROTOCOL_T1), out card, out protocol), "SCardConnect");
        return 1;
      }
      catch (Exception)
      {
        card = IntPtr.Zero;
        return 0;
      }
    }

    /// <summary>Sends the hex command; gives the response data and the status word SW1SW2 as hex.</summary>
    internal void Transmit(string apduHex, ref byte[] response, ref string status)
    {
      byte[] command = FromHex(apduHex);
      SCARD_IO_REQUEST pci = new SCARD_IO_REQUEST();
      // The send header carries the protocol that Connect negotiated; the receive header is passed
      // as null.
      pci.dwProtocol = protocol;
      pci.cbPciLength = (IntPtr)Marshal.SizeOf(typeof(SCARD_IO_REQUEST));
      // Room for 256 response bytes plus the two status bytes.
      byte[] buffer = new byte[258];
      IntPtr length = (IntPtr)buffer.Length;
      Check(SCardTransmit(card, ref pci, command, (IntPtr)command.Length, IntPtr.Zero, buffer, ref length), "SCardTransmit");
      int received = (int)length.ToInt64();
      if (received < 2)
        throw new Exception("The card gave no status word.");
      // The last two bytes are SW1 and SW2; for example, a 10-byte reply gives 8 data bytes and a
      // status such as 9000.
      response = new byte[received - 2];
      Array.Copy(buffer, response, received - 2);
      status = ToHex(new byte[] { buffer[received - 2], buffer[received - 1] });
    }

    /// <summary>Disconnects the card, ends the watch and releases the context.</summary>
    internal void Release()
    {
      // Clearing the flag ends the watch loop after about one 250 ms wait. Join is skipped when
      // Release runs on the watch thread itself, such as from the status callback, where it would
      // wait on itself forever.
      watching = false;
      if (watcher != null && watcher != Thread.CurrentThread)
        watcher.Join();
      watcher = null;
      if (card != IntPtr.Zero)
        SCardDisconnect(card, (IntPtr)SCARD_LEAVE_CARD);
      card = IntPtr.Zero;
      if (context != IntPtr.Zero)
        SCardReleaseContext(context);
      context = IntPtr.Zero;
    }

    /// <summary>Bytes to upper-case hex.</summary>
    internal string ToHex(byte[] data)
    {
      return BitConverter.ToString(data).Replace("-", string.Empty);
    }

    /// <summary>Hex to bytes; anything that is not hex throws.</summary>
    internal byte[] FromHex(string hex)
    {
      // Null, an odd length or any non-hex character throws FormatException; an empty string gives
      // an empty array.
      if (hex == null || hex.Length % 2 != 0)
        throw new FormatException("Not a hex string: " + hex);
      byte[] data = new byte[hex.Length / 2];
      for (int i = 0; i < data.Length; i++)
      {
        if (!Uri.IsHexDigit(hex[2 * i]) || !Uri.IsHexDigit(hex[2 * i + 1]))
          throw new FormatException("Not a hex string: " + hex);
        data[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
      }
      return data;
    }

    /// <summary>Hex to text (UTF-8).</summary>
    internal string HexToText(string hex)
    {
      return Encoding.UTF8.GetString(FromHex(hex));
    }

    /// <summary>Chooses the reader; with auto-detect a background watch reports card insertion and removal.</summary>
    internal void SelectReader(string readerName, bool autoDetect)
    {
      // Only autoDetect starts anything, and only once. readerName is not stored otherwise, and a
      // second call while a watch runs keeps the first reader.
      if (!autoDetect || watcher != null)
        return;
      // The watch gets its own context, which the thread releases when it ends, so it does not
      // share the one that Connect and Transmit use.
      IntPtr ctx = Establish();
      watching = true;
      watcher = new Thread(() => Watch(ctx, readerName));
      watcher.IsBackground = true;
      watcher.Start();
    }

    /// <summary>The callback the watch reports to.</summary>
    internal void SetStatusCallback(StatusCallback callback)
    {
      statusCallback = callback;
    }

    private void Watch(IntPtr ctx, string reader)
    {
      // The state struct points at this native copy of the name, so it must stay valid for the
      // whole loop; it is freed in finally.
      IntPtr name = Marshal.StringToHGlobalAnsi(reader);
      try
      {
        SCARD_READERSTATE[] state = new SCARD_READERSTATE[1];
        state[0].szReader = name;
        state[0].rgbAtr = new byte[40];
        // Starting as UNAWARE makes the first call return the current state at once. That first
        // result only seeds present, so no callback fires for a card already in the reader when
        // the watch starts.
        state[0].dwCurrentState = (IntPtr)SCARD_STATE_UNAWARE;
        bool? present = null;
        while (watching)
        {
          IntPtr rc = SCardGetStatusChange(ctx, (IntPtr)250, state, (IntPtr)1);
          // A 250 ms timeout just loops again, which is how a cleared watching flag is noticed;
          // other errors wait 250 ms before retrying.
          if (rc.ToInt64() == SCARD_E_TIMEOUT)
            continue;
          if (rc != IntPtr.Zero)
          {
            Thread.Sleep(250);
            continue;
          }
          long events = state[0].dwEventState.ToInt64();
          // Feeding the event state back as the current state, minus the CHANGED bit, makes the
          // next call block until something differs from what was just seen.
          state[0].dwCurrentState = (IntPtr)(events & ~SCARD_STATE_CHANGED);
          bool now = (events & SCARD_STATE_PRESENT) != 0;
          if (present.HasValue && present.Value != now && statusCallback != null)
            statusCallback(reader, now);
          present = now;
        }
      }
      finally
      {
        Marshal.FreeHGlobal(name);
        SCardReleaseContext(ctx);
      }
    }
  }
}
