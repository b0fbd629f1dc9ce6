using System;
using System.Data;
using System.Globalization;
using Misazo.SmartCard.MyBioID;

namespace Misazo.SmartCard.Biometrics.Passport
{
  /// <summary>
  /// A data group parsed from its hex BER-TLV encoding: one row per element in document order,
  /// a constructed element's row before its children, tag and value as upper-case hex. Besides
  /// the BER tag forms, 78 opens a two-byte primitive tag (the DG13 field tags 78xx).
  /// </summary>
  public class BiometricRecord
  {
    private DataSet tlv;

    public BiometricRecord(string hex)
    {
      tlv = new DataSet();
      DataTable table = tlv.Tables.Add(DataGroup.TLV_TABLE);
      table.Columns.Add(DataGroup.TAG_COLUMN, typeof(string));
      table.Columns.Add(DataGroup.VALUE_COLUMN, typeof(string));
      Parse(hex.ToUpperInvariant(), table);
    }

    public DataSet Tlv
    {
      get { return tlv; }
    }

    /// <summary>Releases the parsed data.</summary>
    public void Release()
    {
      if (tlv != null)
        tlv.Dispose();
      tlv = null;
    }

    private static int Byte(string hex, int pos)
    {
      if (pos + 2 > hex.Length)
        throw new FormatException("The TLV data ends inside an element.");
      return int.Parse(hex.Substring(pos, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
    }

    private static void Parse(string hex, DataTable table)
    {
      int pos = 0;
      while (pos < hex.Length)
      {
        int start = pos, first = Byte(hex, pos);
        pos += 2;
        if (first == 0x78)
          pos += 2;
        else if ((first & 0x1F) == 0x1F)
        {
          while ((Byte(hex, pos) & 0x80) != 0)
            pos += 2;
          pos += 2;
        }
        string tag = hex.Substring(start, pos - start);
        int length = Byte(hex, pos);
        pos += 2;
        if (length > 0x80)
        {
          int count = length & 0x7F;
          length = 0;
          for (int i = 0; i < count; i++, pos += 2)
            length = (length << 8) | Byte(hex, pos);
        }
        if (length < 0 || pos + 2 * length > hex.Length)
          throw new FormatException("The length of element " + tag + " runs past the data.");
        string value = hex.Substring(pos, 2 * length);
        pos += 2 * length;
        table.Rows.Add(tag, value);
        if ((first & 0x20) != 0 && first != 0x78)
          Parse(value, table);
      }
    }
  }
}
