/*
 * Converts between a DataGroup object and hex-string TLV encodings of its data groups 1, 2, 3, 7,
 * 11, 12 and 13. Each getDG method reads the held DataGroup and builds its encoding from the
 * inside out: the value is turned to hex, then each enclosing tag is put in front together with a
 * length from the string overload of addLengthToHexString. interpretDataGroup goes the other way.
 * It parses hex with BiometricRecord, walks the rows of its TLV table, and uses the first outer
 * tag it meets to decide which inner tags to copy into a new DataGroup. Finger positions are
 * written and read as two-character codes by the int overload of addLengthToHexString and by
 * ToStartValue, which mirror each other.
 */
using System;
using System.Text;
using Misazo.Afis.FingerCode3;
using Misazo.SmartCard.Biometrics.Passport;
using System.Data;
using System.Globalization;


namespace Misazo.SmartCard.MyBioID
{
    /// <summary>
    /// Holds one DataGroup in gr. Every getDG method reads gr at the moment it is called, while
    /// interpretDataGroup neither reads nor changes gr and always returns a new DataGroup.
    /// </summary>
    public class dgConverter
    {
        #region Vars
        /// <summary>
        /// Source for every getDG method. Each of them dereferences it directly, so it must hold an
        /// object before any of them runs.
        /// </summary>
        private DataGroup gr;
        #endregion

        #region Constructors
        public dgConverter()
        {
            // Until setDataGroup replaces it, the getDG methods encode whatever this freshly made
            // DataGroup holds.
            gr = new DataGroup();
        }

        public dgConverter(DataGroup dgIn)
        {
            // dgIn becomes the source for all later getDG calls.
            gr = dgIn;
        }
        #endregion


        #region Public DataGroup generation
        /* Fetches DataGroup 1 into a HEX String */
        public string getDG1()
        {
            // The value is built first and each wrapper is put in front of it, so the outermost
            // tag is written last.
            string strDG1_out = string.Empty;
            string strHex = string.Empty;

            // An MRZ that is null, empty or only whitespace is written as the single byte 00, so
            // the 5F1F element always has a length of at least one byte.
            if ((gr.dg1_MRZ == null) || (gr.dg1_MRZ.Trim().Equals(string.Empty)))
            {
                strHex = "00";
            }
            else
            {
                // A non-blank MRZ is converted in full, one byte per character, keeping any
                // leading or trailing spaces.
                strHex = convertStringToHex(gr.dg1_MRZ);
            }
            // 5F1F and its length go in front of the value, and then the 61 wrapper goes in front,
            // whose length counts the whole 5F1F element. Example: the MRZ AB gives 4142. That
            // becomes 5F1F024142, which is five bytes, and then 61055F1F024142.
            strDG1_out = "5F1F" + addLengthToHexString(strHex) + strHex;
            strDG1_out = "61" + addLengthToHexString(strDG1_out) + strDG1_out;

            return strDG1_out;
        }
        /* Fetches DataGroup 2 into a HEX String */
        public string getDG2()
        {
            // Nesting from the inside out is 5F2E, 7F61, 7F2E, 61. interpretDataGroup keys on the
            // outer 61 for this group and takes the 5F2E value as the photo.
            string strDG2_out = string.Empty;
            string strHex;

            // Only null counts as missing here. An empty array gives an empty value and the length
            // 00, unlike the 00 value byte written for null.
            if (gr.dg2_facePhoto == null)
            {
                strHex = "00";
            }
            else
            {
                strHex = convertBytesToHex(gr.dg2_facePhoto);
            }
            // Each length counts the bytes of everything already built. Example: a null photo
            // gives 5F2E0100 (4 bytes), then 7F61045F2E0100 (7 bytes), then 7F2E077F61045F2E0100
            // (10 bytes), and finally 610A7F2E077F61045F2E0100.
            strDG2_out = "5F2E" + addLengthToHexString(strHex) + strHex;
            strDG2_out = "7F61" + addLengthToHexString(strDG2_out) + strDG2_out;
            strDG2_out = "7F2E" + addLengthToHexString(strDG2_out) + strDG2_out;
            strDG2_out = "61" + addLengthToHexString(strDG2_out) + strDG2_out;

            return strDG2_out;
        }
        /* Fetches DataGroup 3 into a HEX String */
        public string getDG3()
        {
            //< DG3 Content contains all fingerprint Images:
            string strDG3_out = string.Empty;
            // count is the number of fingers with an image, and it becomes the value of the
            // leading 0201 element.
            int count = 0;

            // Walks positions from 10 down to 1, so the finger blocks come out with position 10
            // first. Positions 1 to 5 map to the dg3_right fields from thumb to little, and 6 to
            // 10 map to the dg3_left fields in the same order.
            for (int n = 10; n > 0; n--)
            {
                string strFingerData = string.Empty;
                bool bFoundFinger = false;

                // Two-character position code from the int overload: 01 to 09, and the digits 10
                // for position 10. ToStartValue maps these codes back when the group is read.
                string strN = addLengthToHexString(n);

                switch (n)
                {
                    case 1:
                        if (gr.dg3_rightThumb != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg3_rightThumb);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 2:
                        if (gr.dg3_rightIndex != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg3_rightIndex);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 3:
                        if (gr.dg3_rightMiddle != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg3_rightMiddle);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 4:
                        if (gr.dg3_rightRing != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg3_rightRing);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 5:
                        if (gr.dg3_rightLittle != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg3_rightLittle);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 6:
                        if (gr.dg3_leftThumb != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg3_leftThumb);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 7:
                        if (gr.dg3_leftIndex != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg3_leftIndex);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 8:
                        if (gr.dg3_leftMiddle != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg3_leftMiddle);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 9:
                        if (gr.dg3_leftRing != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg3_leftRing);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 10:
                        if (gr.dg3_leftLittle != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg3_leftLittle);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    default:
                        break;
                }
                // A null finger adds nothing to the output, not even a placeholder, so only
                // fingers present on encoding can come back on reading.
                if (bFoundFinger)
                {
                    // The position (tag 87), then the image (tag 5F2E) with its length
                    string strTemp = "87" + "01" + strN + "5F2E" + addLengthToHexString(strFingerData) + strFingerData;
                    // Each finger gets its own A0 block, appended after the blocks already built.
                    // Example: position 2 with the one-byte image AB gives 8701025F2E01AB (7
                    // bytes), which becomes A0078701025F2E01AB.
                    strTemp = "A0" + addLengthToHexString(strTemp) + strTemp;
                    strDG3_out += strTemp;
                }
            }
            // With no fingers present the method returns an empty string, with no count element
            // and no wrapper at all.
            if (count > 0)
            {
                // The count is written as two uppercase hex digits, from 01 to 0A, after the bytes
                // 02 01. Then 7F2E wraps everything, and the outermost 7F61 is the tag
                // interpretDataGroup keys on for fingerprint images.
                strDG3_out = "0201" + count.ToString("X").PadLeft(2, '0') + strDG3_out;
                strDG3_out = "7F2E" + addLengthToHexString(strDG3_out) + strDG3_out;
                strDG3_out = "7F61" + addLengthToHexString(strDG3_out) + strDG3_out;
            }

            return strDG3_out;
        }

        /// <summary>
        /// Encodes the signature image as a 5F43 element inside a 67 wrapper.
        /// </summary>
        public string getDG7()
        {
            string strDG7_out = string.Empty;
            string strHex;

            // A null signature becomes the single byte 00, which ConvertHexToByteArray turns back
            // into null when the group is read. An empty array instead gives a 5F43 element of
            // length 00.
            if (gr.dg7_signatureImage == null)
            {
                strHex = "00";
            }
            else
            {
                strHex = convertBytesToHex(gr.dg7_signatureImage);
            }
            strDG7_out = "5F43" + addLengthToHexString(strHex) + strHex;
            // interpretDataGroup reads 5F43 rows only when 67 is the first outer tag it meets, so
            // this wrapper tag has to stay 67.
            strDG7_out = "67" + addLengthToHexString(strDG7_out) + strDG7_out;

            return strDG7_out;
        }

        /// <summary>
        /// Encodes the full name and the date of birth as 5F0E and 5F2B elements, wrapped in 65 and
        /// then in 6B.
        /// </summary>
        public string getDG11()
        {
            string strDG11_out = string.Empty;
            string strHex;
            // A blank date of birth becomes the byte 00. Otherwise the string is written one byte
            // per character by convertStringToHex.
            if ((gr.dg11_dateOfBirth_yyyymmdd == null) || (gr.dg11_dateOfBirth_yyyymmdd.Trim().Equals(string.Empty)))
            {
                strHex = "00";
            }
            else
            {
                strHex = convertStringToHex(gr.dg11_dateOfBirth_yyyymmdd);
            }
            // 5F2B is built first but ends up second, because the name element is put in front of
            // it next.
            strDG11_out = "5F2B" + addLengthToHexString(strHex) + strHex;
            if ((gr.dg11_fullName == null) || (gr.dg11_fullName.Trim().Equals(string.Empty)))
            {
                strHex = "00";
            }
            else
            {
                strHex = convertStringToHex(gr.dg11_fullName);
            }
            // The final order inside is the 5F0E name, then the 5F2B date.
            strDG11_out = "5F0E" + addLengthToHexString(strHex) + strHex + strDG11_out;
            strDG11_out = "65" + addLengthToHexString(strDG11_out) + strDG11_out;
            // Example: with both fields blank, 5F0E01005F2B0100 (8 bytes) becomes
            // 65085F0E01005F2B0100 (10 bytes), and then 6B0A65085F0E01005F2B0100.
            strDG11_out = "6B" + addLengthToHexString(strDG11_out) + strDG11_out;

            return strDG11_out;
        }

        /// <summary>
        /// Encodes the issuing authority and the date of issue as 5F19 and 5F26 elements, wrapped
        /// in 67 and then in 6C.
        /// </summary>
        public string getDG12()
        {
            string strDG12_out = string.Empty;
            string strHex;
            // A blank date of issue becomes the byte 00, the same placeholder used for the other
            // blank text fields.
            if ((gr.dg12_dateOfIssue_yyyymmdd == null) || (gr.dg12_dateOfIssue_yyyymmdd.Trim().Equals(string.Empty)))
            {
                strHex = "00";
            }
            else
            {
                strHex = convertStringToHex(gr.dg12_dateOfIssue_yyyymmdd);
            }
            strDG12_out = "5F26" + addLengthToHexString(strHex) + strHex;
            if ((gr.dg12_issueAuthority == null) || (gr.dg12_issueAuthority.Trim().Equals(string.Empty)))
            {
                strHex = "00";
            }
            else
            {
                strHex = convertStringToHex(gr.dg12_issueAuthority);
            }
            // The authority element is put in front, so 5F19 comes before 5F26 in the output.
            strDG12_out = "5F19" + addLengthToHexString(strHex) + strHex + strDG12_out;
            strDG12_out = "67" + addLengthToHexString(strDG12_out) + strDG12_out;
            // The outer tag is 6C. When reading, it is met before the inner 67, so the 67 inside
            // this group is not taken for DG7.
            strDG12_out = "6C" + addLengthToHexString(strDG12_out) + strDG12_out;

            return strDG12_out;
        }
        
        /// <summary>
        /// Encodes fingerprint templates and personal text fields as a 61 group. A 7847 list at the
        /// front names the tags that follow.
        /// </summary>
        public string getDG13()
        {
            // strIII collects the tags of the elements actually written, in the same order as
            // those elements, and becomes the value of the 7847 list.
            string strDG13_out = string.Empty, strHex = string.Empty, strIII = string.Empty;
            int count = 0;

            // Same walk as getDG3, from position 10 down to 1, but over the template fields.
            for (int n = 10; n > 0; n--)
            {
                string strFingerData = string.Empty;
                bool bFoundFinger = false;

                string strN = addLengthToHexString(n);

                switch (n)
                {
                    case 1:
                        if (gr.dg13_rightThumbTemplate != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg13_rightThumbTemplate);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 2:
                        if (gr.dg13_rightIndexTemplate != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg13_rightIndexTemplate);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 3:
                        if (gr.dg13_rightMiddleTemplate != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg13_rightMiddleTemplate);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 4:
                        if (gr.dg13_rightRingTemplate != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg13_rightRingTemplate);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 5:
                        if (gr.dg13_rightLittleTemplate != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg13_rightLittleTemplate);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 6:
                        if (gr.dg13_leftThumbTemplate != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg13_leftThumbTemplate);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 7:
                        if (gr.dg13_leftIndexTemplate != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg13_leftIndexTemplate);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 8:
                        if (gr.dg13_leftMiddleTemplate != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg13_leftMiddleTemplate);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 9:
                        if (gr.dg13_leftRingTemplate != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg13_leftRingTemplate);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    case 10:
                        if (gr.dg13_leftLittleTemplate != null)
                        {
                            strFingerData = convertBytesToHex(gr.dg13_leftLittleTemplate);
                            bFoundFinger = true;
                            count++;
                        }
                        break;
                    default:
                        break;
                }
                if (bFoundFinger)
                {
                    // The innermost element is the tag 8B, then the position code, then the
                    // impression type. The impression type is written as a decimal number padded
                    // to two digits. The whole element is then wrapped in 80.
                    string strTemp = "8B" + strN + ((int)gr.dg13_fingerImpressionType).ToString().PadLeft(2, '0');
                    strTemp = "80" + addLengthToHexString(strTemp) + strTemp;
                    // Length of Fingerprint Data
                    strTemp = "81" + addLengthToHexString(strFingerData) + strFingerData + strTemp;
                    // The 81 template element is placed ahead of the 80 element, and both are
                    // wrapped in an inner A0.
                    strTemp = "A0" + addLengthToHexString(strTemp) + strTemp;
                    // Tag 87 holds the position, ahead of the A0 that holds the template; it is
                    // the position row interpretDataGroup reads.
                    strTemp = "87" + "01" + strN + strTemp;
                    // The outer A0 holds the 87 position and then the inner A0. Blocks are
                    // appended in loop order, position 10 first.
                    strTemp = "A0" + addLengthToHexString(strTemp) + strTemp + string.Empty;

                    strDG13_out += strTemp;
                }
            }
            // Unlike getDG3, the finger blocks get only the 0201 count element and a 7F2E wrapper,
            // with no 7F61. 7F2E is placed in strIII before any personal tags are put in front of
            // it. With no templates, no 7F2E element is written at all.
            if (count > 0)
            {
                strDG13_out = "0201" + count.ToString("X").PadLeft(2, '0') + strDG13_out;
                strDG13_out = "7F2E" + addLengthToHexString(strDG13_out) + strDG13_out;
                strIII = "7F2E";
            }

            // The personal fields below are UTF-8 encoded, unlike the text in DG1, DG11 and DG12.
            // Characters above FF therefore survive as multi-byte sequences, and
            // interpretDataGroup decodes them with UTF-8.
            System.Text.UTF8Encoding utEnc = new System.Text.UTF8Encoding();
            byte[] bBytes = null;

            //< Include the personal I&A data
            if ((gr.dg13_contactAddress != null) && (!gr.dg13_contactAddress.Trim().Equals(string.Empty)))
            {
                bBytes = null;
                bBytes = utEnc.GetBytes(gr.dg13_contactAddress);
                strHex = convertBytesToHex(bBytes);
                // 785C - Contact Address
                strDG13_out = "785C" + addLengthToHexString(strHex) + strHex + strDG13_out;
                strIII = "785C" + strIII;
            }
            if ((gr.dg13_contactName != null) && (!gr.dg13_contactName.Trim().Equals(string.Empty)))
            {
                bBytes = null;
                bBytes = utEnc.GetBytes(gr.dg13_contactName);
                strHex = convertBytesToHex(bBytes);
                // 785B - Contact Name
                strDG13_out = "785B" + addLengthToHexString(strHex) + strHex + strDG13_out;
                strIII = "785B" + strIII;
            }
            if ((gr.dg13_profession != null) && (!gr.dg13_profession.Trim().Equals(string.Empty)))
            {
                bBytes = null;
                bBytes = utEnc.GetBytes(gr.dg13_profession);
                strHex = convertBytesToHex(bBytes);
                // 7853 - Profession
                strDG13_out = "7853" + addLengthToHexString(strHex) + strHex + strDG13_out;
                strIII = "7853" + strIII;
            }
            if ((gr.dg13_expiryDate != null) && (!gr.dg13_expiryDate.Trim().Equals(string.Empty)))
            {
                bBytes = null;
                bBytes = utEnc.GetBytes(gr.dg13_expiryDate);
                strHex = convertBytesToHex(bBytes);
                // 784A - Card Expiry date
                strDG13_out = "784A" + addLengthToHexString(strHex) + strHex + strDG13_out;
                strIII = "784A" + strIII;
            }
            if ((gr.dg13_issuedDate != null) && (!gr.dg13_issuedDate.Trim().Equals(string.Empty)))
            {
                bBytes = null;
                bBytes = utEnc.GetBytes(gr.dg13_issuedDate);
                strHex = convertBytesToHex(bBytes);
                // 7845 - Card Issue date
                strDG13_out = "7845" + addLengthToHexString(strHex) + strHex + strDG13_out;
                strIII = "7845" + strIII;
            }
            if ((gr.dg13_distinguishMark != null) && (!gr.dg13_distinguishMark.Trim().Equals(string.Empty)))
            {
                bBytes = null;
                bBytes = utEnc.GetBytes(gr.dg13_distinguishMark);
                strHex = convertBytesToHex(bBytes);
                // 7834 - Distinguishing Marks
                strDG13_out = "7834" + addLengthToHexString(strHex) + strHex + strDG13_out;
                strIII = "7834" + strIII;
            }
            if ((gr.dg13_address != null) && (!gr.dg13_address.Trim().Equals(string.Empty)))
            {
                bBytes = null;
                bBytes = utEnc.GetBytes(gr.dg13_address);
                strHex = convertBytesToHex(bBytes);
                // 7833 - Address
                strDG13_out = "7833" + addLengthToHexString(strHex) + strHex + strDG13_out;
                strIII = "7833" + strIII;
            }
            if ((gr.dg13_placeOfBirth != null) && (!gr.dg13_placeOfBirth.Trim().Equals(string.Empty)))
            {
                bBytes = null;
                bBytes = utEnc.GetBytes(gr.dg13_placeOfBirth);
                strHex = convertBytesToHex(bBytes);
                // 7830 - Place of Birth
                strDG13_out = "7830" + addLengthToHexString(strHex) + strHex + strDG13_out;
                strIII = "7830" + strIII;
            }
            if ((gr.dg13_height != null) && (!gr.dg13_height.Trim().Equals(string.Empty)))
            {
                bBytes = null;
                bBytes = utEnc.GetBytes(gr.dg13_height);
                strHex = convertBytesToHex(bBytes);
                // 7831 - Height
                strDG13_out = "7831" + addLengthToHexString(strHex) + strHex + strDG13_out;
                strIII = "7831" + strIII;
            }
            if ((gr.dg13_gender != null) && (!gr.dg13_gender.Trim().Equals(string.Empty)))
            {
                bBytes = null;
                bBytes = utEnc.GetBytes(gr.dg13_gender);
                strHex = convertBytesToHex(bBytes);
                // 7832 - Gender
                strDG13_out = "7832" + addLengthToHexString(strHex) + strHex + strDG13_out;
                strIII = "7832" + strIII;
            }
            if ((gr.dg13_dateOfBirth != null) && (!gr.dg13_dateOfBirth.Trim().Equals(string.Empty)))
            {
                bBytes = null;
                bBytes = utEnc.GetBytes(gr.dg13_dateOfBirth);
                strHex = convertBytesToHex(bBytes);
                // 785A - Date of Birth
                strDG13_out = "785A" + addLengthToHexString(strHex) + strHex + strDG13_out;
                strIII = "785A" + strIII;
            }
            if ((gr.dg13_fullName != null) && (!gr.dg13_fullName.Trim().Equals(string.Empty)))
            {
                bBytes = null;
                bBytes = utEnc.GetBytes(gr.dg13_fullName);
                strHex = convertBytesToHex(bBytes);
                // 7849 - Full Name
                strDG13_out = "7849" + addLengthToHexString(strHex) + strHex + strDG13_out;
                strIII = "7849" + strIII;
            }

            // 7847 holds the present tags joined together, two bytes each. With nothing present
            // this gives 784700, and the whole result is 6103784700.
            strDG13_out = "7847" + addLengthToHexString(strIII) + strIII + strDG13_out;
            // The outer tag 61 is the same one DG1 and DG2 use, so interpretDataGroup reads DG13
            // in the same branch and tells the groups apart only by their inner tags.
            strDG13_out = "61" + addLengthToHexString(strDG13_out) + strDG13_out;

            return strDG13_out;
        }
        #endregion

        #region Public DataGroup Values Returned
        /* Method for interpreting a HEX String and place the data in a DataGroup-object */
        public DataGroup interpretDataGroup(byte[] hexBytesValue_in)
        {
            // The bytes are turned into uppercase hex and passed to the string overload. A null
            // array becomes an empty string.
            string strHex = convertBytesToHex(hexBytesValue_in);
            return interpretDataGroup(strHex);
        }

        public DataGroup interpretDataGroup(string hexValue_in)
        {
            // BiometricRecord does the TLV parsing. This method only looks at the tag and value
            // columns of the rows in its TLV table.
            BiometricRecord record = new BiometricRecord(hexValue_in);
            System.Text.UTF8Encoding utEnc = new System.Text.UTF8Encoding();
            // A new object is filled and returned, so fields whose tags never appear stay as a new
            // DataGroup leaves them, and gr is untouched.
            DataGroup dgOut = new DataGroup();
            // tag holds the first outer tag met (61, 7F61, 67, 6B or 6C) and decides which inner
            // tags are read. Once set it never changes, so one call decodes one group.
            string tag = string.Empty;
            // fingerCount carries the position from an 87 row to the next image (5F2E) or template
            // (81) row. -1 means no position is waiting.
            int fingerCount = -1;

            //< Run throu DataTable
            foreach (System.Data.DataRow rw in record.Tlv.Tables[DataGroup.TLV_TABLE].Rows)
            {
                //< Compare TAG with a started value
                if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("61")) ||
                    (rw[DataGroup.TAG_COLUMN].ToString().Equals("61")) ||
                    (rw[DataGroup.TAG_COLUMN].ToString().Equals("7F61")) ||
                    (rw[DataGroup.TAG_COLUMN].ToString().Equals("67")) ||
                    (rw[DataGroup.TAG_COLUMN].ToString().Equals("6B")) ||
                    (rw[DataGroup.TAG_COLUMN].ToString().Equals("6C")) ||
                    (rw[DataGroup.TAG_COLUMN].ToString().Equals("61")))
                {
                    // Only the first matching row sets tag. Later wrapper rows, such as the 7F61
                    // inside DG2 or the 67 inside DG12, do not change it when the table lists the
                    // outer element first.
                    if (tag.Equals(string.Empty))
                    {
                        tag = rw[DataGroup.TAG_COLUMN].ToString();
                    }
                }
                
                if((tag.Equals("61")) && (rw[DataGroup.TAG_COLUMN].ToString().Equals("5F1F")))
                { //< DG1 Content:
                    // The MRZ is decoded one character per byte, and the result is also passed to
                    // DemographicData.ExtractFromPassportMRZ for dg1_MRZData. The 00 placeholder
                    // comes back as a one-character string holding the NUL character, not as an
                    // empty string.
                    dgOut.dg1_MRZ = ConvertHexToString(rw[DataGroup.VALUE_COLUMN].ToString());
                    dgOut.dg1_MRZData = DemographicData.ExtractFromPassportMRZ(dgOut.dg1_MRZ);
                }

                if ((tag.Equals("61")) && (rw[DataGroup.TAG_COLUMN].ToString().Equals("5F2E")))
                { //< DG2 Content:
                    // The 00 placeholder written for a null photo reads back as null here.
                    dgOut.dg2_facePhoto = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                }

                // A group starting with 7F61 is the DG3 layout, because getDG3 makes 7F61 its
                // outermost tag.
                if ((tag.Equals("7F61")))
                {
                    if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("87")))
                    {
                        // ToStartValue turns the two-character value back into 1 to 10, or -1 for
                        // anything else. With -1 the following image matches no case and is
                        // skipped.
                        fingerCount = System.Convert.ToInt32(ToStartValue(rw[DataGroup.VALUE_COLUMN].ToString()));
                    }
                    if (rw[DataGroup.TAG_COLUMN].ToString().Equals("5F2E"))
                    {
                        switch (fingerCount)
                        { //< DG3 Content:
                            case 1:
                                dgOut.dg3_rightThumb = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 2:
                                dgOut.dg3_rightIndex = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 3:
                                dgOut.dg3_rightMiddle = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 4:
                                dgOut.dg3_rightRing = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 5:
                                dgOut.dg3_rightLittle = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 6:
                                dgOut.dg3_leftThumb = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 7:
                                dgOut.dg3_leftIndex = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 8:
                                dgOut.dg3_leftMiddle = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 9:
                                dgOut.dg3_leftRing = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 10:
                                dgOut.dg3_leftLittle = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            default:
                                break;
                        }
                        // Resetting to -1 means a 5F2E row with no 87 row of its own before it is
                        // dropped, rather than stored under the previous position.
                        fingerCount = -1;
                    }
                }

                if ((tag.Equals("67")))
                {
                    if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("5F43")))
                    { //< DG7 Content
                        // The signature is read only under 67, and the 00 placeholder becomes
                        // null.
                        dgOut.dg7_signatureImage = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                    }
                }

                if ((tag.Equals("6B")))
                {
                    if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("5F0E")))
                    { //< DG11 Content
                        // The DG11 text comes back one character per byte, matching
                        // convertStringToHex on the writing side.
                        dgOut.dg11_fullName = ConvertHexToString(rw[DataGroup.VALUE_COLUMN].ToString());
                    }
                    if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("5F2B")))
                    { //< DG11 Content
                        dgOut.dg11_dateOfBirth_yyyymmdd = ConvertHexToString(rw[DataGroup.VALUE_COLUMN].ToString());
                    }
                }
                if ((tag.Equals("6C")))
                {
                    if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("5F19")))
                    { //< DG12 Content
                        // The DG12 fields are read the same way as DG11, under the 6C tag.
                        dgOut.dg12_issueAuthority = ConvertHexToString(rw[DataGroup.VALUE_COLUMN].ToString());
                    }
                    if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("5F26")))
                    { //< DG12 Content
                        dgOut.dg12_dateOfIssue_yyyymmdd = ConvertHexToString(rw[DataGroup.VALUE_COLUMN].ToString());
                    }
                }
                // DG13 shares the 61 tag with DG1 and DG2. Its personal tags are decoded as UTF-8,
                // the encoding getDG13 uses for them.
                if ((tag.Equals("61")))
                {
                    if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("7849")))
                    {
                        dgOut.dg13_fullName = utEnc.GetString(ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString()));
                    }
                    else if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("785A")))
                    {
                        dgOut.dg13_dateOfBirth = utEnc.GetString(ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString()));
                    }
                    else if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("7832")))
                    {
                        dgOut.dg13_gender = utEnc.GetString(ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString()));
                    }
                    else if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("7831")))
                    {
                        dgOut.dg13_height = utEnc.GetString(ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString()));
                    }
                    else if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("7830")))
                    {
                        dgOut.dg13_placeOfBirth = utEnc.GetString(ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString()));
                    }
                    else if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("7833")))
                    {
                        dgOut.dg13_address = utEnc.GetString(ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString()));
                    }
                    else if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("7834")))
                    {
                        dgOut.dg13_distinguishMark = utEnc.GetString(ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString()));
                    }
                    else if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("7853")))
                    {
                        dgOut.dg13_profession = utEnc.GetString(ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString()));
                    }
                    else if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("785B")))
                    {
                        dgOut.dg13_contactName = utEnc.GetString(ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString()));
                    }
                    else if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("785C")))
                    {
                        dgOut.dg13_contactAddress = utEnc.GetString(ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString()));
                    }
                    else if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("7845")))
                    {
                        dgOut.dg13_issuedDate = utEnc.GetString(ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString()));
                    }
                    else if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("784A")))
                    {
                        dgOut.dg13_expiryDate = utEnc.GetString(ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString()));
                    }

                    // Under 61, 87 and 81 rows give DG13 templates, paired in the same way as 87
                    // and 5F2E rows in DG3.
                    if ((rw[DataGroup.TAG_COLUMN].ToString().Equals("87")))
                    {
                        fingerCount = System.Convert.ToInt32(ToStartValue(rw[DataGroup.VALUE_COLUMN].ToString()));
                    }
                    if (rw[DataGroup.TAG_COLUMN].ToString().Equals("81"))
                    {
                        switch (fingerCount)
                        {
                            case 1:
                                dgOut.dg13_rightThumbTemplate = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 2:
                                dgOut.dg13_rightIndexTemplate = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 3:
                                dgOut.dg13_rightMiddleTemplate = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 4:
                                dgOut.dg13_rightRingTemplate = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 5:
                                dgOut.dg13_rightLittleTemplate = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 6:
                                dgOut.dg13_leftThumbTemplate = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 7:
                                dgOut.dg13_leftIndexTemplate = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 8:
                                dgOut.dg13_leftMiddleTemplate = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 9:
                                dgOut.dg13_leftRingTemplate = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            case 10:
                                dgOut.dg13_leftLittleTemplate = ConvertHexToByteArray(rw[DataGroup.VALUE_COLUMN].ToString());
                                break;
                            default:
                                break;
                        }
                        // As in DG3, this stops a later 81 row without its own 87 row from taking
                        // the previous position.
                        fingerCount = -1;
                    }
                }
            }
            // The record is released after every row has been read and before the new DataGroup is
            // returned.
            record.Release();
            return dgOut;
        }
        #endregion

        #region Helpers
        /* Method: Concatinates a right length of the value in hex */
        private string addLengthToHexString(string num)
        {
            // The length counts bytes, two hex digits each, and is written as uppercase hex padded
            // to an even number of digits. An empty value gives 0, which is padded to 00.
            string strLength = (num.Length/2).ToString("X");
            int n=0;
            // Lengths above 127 bytes need the long form.
            bool bMultiply = (num.Length / 2) > 127;

            if ((strLength.Length % 2) != 0)
            {
                strLength = "0" + strLength;
            }

            // n counts the length bytes, and any of them above 127 also forces the long form.
            for (int i = 0; i < strLength.Length; i += 2)
            {
                if (Convert.ToInt32(strLength.Substring(i, 2), 16) > 127)
                {
                    bMultiply = true;
                }
                n++;
            }
            // The long form puts 8 and the number of length bytes in front. 200 bytes gives C8 and
            // then 81C8. 300 bytes gives 12C, padded to 012C, then 82012C. Short lengths stay as
            // they are, for example 5 bytes gives 05.
            if ((n > 0)&bMultiply)
            {
                strLength = "8" + n.ToString() + strLength;
            }
            return strLength;
        }

        /* Method: Converts a string to hex-byte value */
        public string convertStringToHex(string sValue_in)
        {
            string hexValue = string.Empty;

            // Callers pass non-null strings. A blank or whitespace-only string gives an empty
            // result, while any other string is converted in full, spaces included.
            if (!sValue_in.Trim().Equals(string.Empty))
            {
                foreach (char chTmp in sValue_in.ToCharArray())
                {
                    Int32 intAscii = System.Convert.ToInt32(chTmp);
                    // Each character is written as one byte, two hex digits, as ConvertHexToString
                    // reads it; a code above FF has no such byte and is written as '?'.
                    // Example: "AB" gives "4142".
                    hexValue += (intAscii > 0xFF ? (Int32)'?' : intAscii).ToString("X2");
                }
            }
            return hexValue;
        }

        /* Method: Converts a byte-value to Base16 value (encode) */
        public string convertBytesToHex(byte[] bValue_in)
        {
            string hexValue = string.Empty;
            if (bValue_in != null)
            {
                // BitConverter.ToString gives uppercase pairs joined by dashes, such as 0A-FF, and
                // removing the dashes leaves 0AFF. Null gives an empty string.
                hexValue = System.BitConverter.ToString(bValue_in).Replace("-", string.Empty);
            }
            return hexValue;
        }

        /* Method: Converts a HEX-String to a plain text String  */
        public string ConvertHexToString(string HexValue)
        {
            string StrValue = "";
            // Takes two hex digits at a time and turns each pair into one character with that
            // code, the reverse of convertStringToHex. Example: 4142 gives AB. The input is
            // expected to have an even number of digits.
            while (HexValue.Length > 0)
            {
                StrValue += System.Convert.ToChar(System.Convert.ToUInt32(HexValue.Substring(0, 2), 16)).ToString();
                HexValue = HexValue.Substring(2, HexValue.Length - 2);
            }
            return StrValue;
        }

        /* Method: Converts a HEX-String to a byte array */
        private byte[] ConvertHexToByteArray(string s)
        {
            byte[] hexByte = null;
            // Exactly 00 returns null, which is how the 00 placeholder for a missing photo, image
            // or signature reads back. A real one-byte value of 00 also reads as null. Any other
            // string is parsed two digits per byte, and an empty string gives an empty array.
            if ((s.Length != 2) || (!s.Equals("00")))
            {
                hexByte = new byte[s.Length / 2];
                for (int i = 0; i < hexByte.Length; i++)
                {
                    string hexDigit = s.Substring(i * 2, 2);
                    hexByte[i] = byte.Parse(hexDigit, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
            }
            return hexByte;
        }

        /* Method: Converts Finger-Type Enum to HEX String  */
        private string addLengthToHexString(int num)
        {
            // Gives the two-character finger position code: 1 to 9 become 01 to 09, and 10 becomes
            // the digits 10 rather than the hex 0A. Any other number gives an empty string.
            switch (num)
            {
                case 1:
                    return "01";
                case 2:
                    return "02";
                case 3:
                    return "03";
                case 4:
                    return "04";
                case 5:
                    return "05";
                case 6:
                    return "06";
                case 7:
                    return "07";
                case 8:
                    return "08";
                case 9:
                    return "09";
                case 10:
                    return "10";
                default:
                    return string.Empty;
            }
        }

        /* Method: Converts Finger-Type HEX String to Int */
        private int ToStartValue(string num)
        {
            // Maps the codes made by the int overload of addLengthToHexString back to 1 to 10. Any
            // other value, including 0A, gives -1, which the finger switches in interpretDataGroup
            // ignore.
            switch (num)
            {
                case "01":
                    return 1;
                case "02":
                    return 2;
                case "03":
                    return 3;
                case "04":
                    return 4;
                case "05":
                    return 5;
                case "06":
                    return 6;
                case "07":
                    return 7;
                case "08":
                    return 8;
                case "09":
                    return 9;
                case "10":
                    return 10;
                default:
                    return -1;
            }
        }
        #endregion

        /// <summary>
        /// Gets or replaces the DataGroup that the getDG methods encode. interpretDataGroup does
        /// not set it.
        /// </summary>
        public DataGroup setDataGroup
        {
            get
            {
                return this.gr;
            }
            set
            {
                this.gr = value;
            }
        }
    }
}
