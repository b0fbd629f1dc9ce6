/*
 * Plain holder for values parsed from an identity card's data groups, each field prefixed with the
 * number of its group. It has no behaviour of its own. An instance comes back from
 * dgConverter.interpretDataGroup in Cambodia_eID.ParseData.
 */
namespace Misazo.SmartCard.MyBioID
{
  public class DataGroup
  {
    /// <summary>Name of the table of parsed elements, and of its tag and value columns.</summary>
    public const string TLV_TABLE = "TLV";
    public const string TAG_COLUMN = "Tag";
    public const string VALUE_COLUMN = "Value";
    public string dg1_MRZ;
    public DemographicData dg1_MRZData;
    public byte[] dg2_facePhoto;
    public byte[] dg3_rightThumb;
    public byte[] dg3_rightIndex;
    public byte[] dg3_rightMiddle;
    public byte[] dg3_rightRing;
    public byte[] dg3_rightLittle;
    public byte[] dg3_leftThumb;
    public byte[] dg3_leftIndex;
    public byte[] dg3_leftMiddle;
    public byte[] dg3_leftRing;
    public byte[] dg3_leftLittle;
    public byte[] dg7_signatureImage;
    public string dg11_fullName;
    public string dg11_dateOfBirth_yyyymmdd;
    public string dg12_issueAuthority;
    public string dg12_dateOfIssue_yyyymmdd;
    /// <summary>
    /// Cambodia_eID copies the dg13 fields, including the ten templates matched by VerifyFinger,
    /// into its own fields; it reads none of the other fields.
    /// </summary>
    public string dg13_fullName;
    public string dg13_dateOfBirth;
    public string dg13_gender;
    public string dg13_height;
    public string dg13_placeOfBirth;
    public string dg13_address;
    public string dg13_distinguishMark;
    public string dg13_issuedDate;
    public string dg13_expiryDate;
    public string dg13_profession;
    public string dg13_contactName;
    public string dg13_contactAddress;
    public impressionType dg13_fingerImpressionType;
    public byte[] dg13_rightThumbTemplate;
    public byte[] dg13_rightIndexTemplate;
    public byte[] dg13_rightMiddleTemplate;
    public byte[] dg13_rightRingTemplate;
    public byte[] dg13_rightLittleTemplate;
    public byte[] dg13_leftThumbTemplate;
    public byte[] dg13_leftIndexTemplate;
    public byte[] dg13_leftMiddleTemplate;
    public byte[] dg13_leftRingTemplate;
    public byte[] dg13_leftLittleTemplate;
  }
}
