/*
 * Exercises the Malaysia_eID and Cambodia_eID wrappers against a virtual reader, and tests
 * data-group and MRZ handling without any card. In SmartCardTests, creating a Card puts a card
 * into Card.Reader and disposing it takes the card out. With the card presented there, both
 * connect calls fail with a non-empty message and leave every field empty. DataGroupTests encode
 * each group with a dgConverter getDG method, decode it with interpretDataGroup, and compare the
 * decoded fields with the ones set.
 */
using System;
using System.Threading;
using Misazo.Afis.FingerCode3;
using Misazo.SmartCard.MyBioID;
using Xunit;
using Encoder = Misazo.Afis.FingerCode3.Encoder;

namespace Security.Tests
{
    /// <summary>Runs on pcscd with vpcd's virtual readers and the card stand-in.</summary>
    [Collection("card")]
    public class SmartCardTests
    {
        [Fact]
        public void BothCardKindsListTheVirtualReaders()
        {
            using (var mykad = new Malaysia_eID())
            using (var cambodia = new Cambodia_eID())
            {
                Assert.Contains(Card.Reader, mykad.AvailableReaderNames());
                Assert.Contains(Card.Reader, cambodia.AvailableReaderNames());
                Assert.Equal(Card.Reader, mykad.ReaderName);
            }
        }

        [Fact]
        public void InsertingAndRemovingTheCardRaisesOnCardDetect()
        {
            using (var cambodia = new Cambodia_eID())
            {
                var inserted = new ManualResetEventSlim();
                var removed = new ManualResetEventSlim();
                // The second argument separates insertion (true) from removal (false), so each
                // event releases its own wait handle.
                cambodia.OnCardDetect += (reader, isIn) =>
                {
                    Assert.Equal(Card.Reader, reader);
                    (isIn ? inserted : removed).Set();
                };
                Assert.True(cambodia.InitializeReader(Card.Reader, true));
                // The pause lets monitoring start before the Card below is created.
                Thread.Sleep(500);
                using (new Card())
                    Assert.True(inserted.Wait(10000));
                // Leaving the inner using disposes the Card, which takes it out and must raise the
                // removal event within ten seconds.
                Assert.True(removed.Wait(10000));
            }
        }

        [Fact]
        public void MyKadWithoutTheHiddenApplicationFailsWithItsMessage()
        {
            using (new Card())
            using (var mykad = new Malaysia_eID())
            using (var encoder = new Encoder())
            using (var live = encoder.Encode(Prints.Finger(0, 200)))
            {
                // The reader list is fetched before connecting, and its result is not used.
                mykad.AvailableReaderNames();
                string answer = mykad.ConnectMyKad();
                // A failed connect answers with a message rather than "OK", keeps the text fields
                // as empty strings and Photo as null, and makes VerifyFinger return 0.
                Assert.NotEqual("OK", answer);
                Assert.False(string.IsNullOrEmpty(answer));
                Assert.Equal(string.Empty, mykad.OriginalName);
                Assert.Equal(string.Empty, mykad.NRIC);
                Assert.Null(mykad.Photo);
                Assert.Equal(0, mykad.VerifyFinger(live));
            }
        }

        [Fact]
        public void CambodiaCardWithoutTheHiddenApplicationFailsWithItsMessage()
        {
            using (new Card())
            using (var cambodia = new Cambodia_eID())
            using (var encoder = new Encoder())
            using (var live = encoder.Encode(Prints.Finger(0, 200)))
            {
                cambodia.AvailableReaderNames();
                string answer = cambodia.ConnectCambodia_eID();
                Assert.False(string.IsNullOrEmpty(answer));
                // On failure, GetDemographic and CheckSum stay false and LastError holds a
                // message.
                Assert.False(cambodia.GetDemographic);
                Assert.Equal(string.Empty, cambodia.CardNo);
                Assert.Null(cambodia.Photo);
                Assert.False(cambodia.VerifyFinger(live, 1));
                Assert.False(cambodia.CheckSum);
                Assert.False(string.IsNullOrEmpty(cambodia.LastError));
            }
        }
    }

    public class DataGroupTests
    {
        /// <summary>
        /// Two 44-character passport MRZ lines joined without a separator, 88 characters in all; 6
        /// is the check digit of L898902C3.
        /// </summary>
        const string Mrz = "P<UTOERIKSSON<<ANNA<MARIA<<<<<<<<<<<<<<<<<<<" + "L898902C36UTO7408122F1204159ZE184226B<<<<<10";

        [Fact]
        public void Dg13FieldsAndTemplatesComeBack()
        {
            var group = new DataGroup
            {
                dg13_fullName = "ស៊ុន សុខា",
                dg13_dateOfBirth = "01.02.1990",
                dg13_gender = "F",
                dg13_address = "Phnom Penh",
                dg13_expiryDate = "01.02.2030",
                dg13_rightThumbTemplate = new byte[300],
                dg13_leftIndexTemplate = new byte[] { 1, 2, 3 }
            };
            // One nonzero byte inside the 300-byte template makes the comparison catch shifted or
            // truncated content, not just a wrong length.
            group.dg13_rightThumbTemplate[7] = 9;
            var converter = new dgConverter(group);
            DataGroup back = converter.interpretDataGroup(converter.getDG13());
            Assert.Equal(group.dg13_fullName, back.dg13_fullName);
            Assert.Equal(group.dg13_dateOfBirth, back.dg13_dateOfBirth);
            Assert.Equal(group.dg13_gender, back.dg13_gender);
            Assert.Equal(group.dg13_address, back.dg13_address);
            Assert.Equal(group.dg13_expiryDate, back.dg13_expiryDate);
            Assert.Equal(group.dg13_rightThumbTemplate, back.dg13_rightThumbTemplate);
            Assert.Equal(group.dg13_leftIndexTemplate, back.dg13_leftIndexTemplate);
            // A template left null comes back null, not as an empty array.
            Assert.Null(back.dg13_leftThumbTemplate);
        }

        [Fact]
        public void PhotoFingerImageSignatureAndDocumentGroupsComeBack()
        {
            var group = new DataGroup
            {
                dg2_facePhoto = new byte[] { 1, 2, 3 },
                dg3_leftRing = new byte[] { 7, 7, 7 },
                dg7_signatureImage = new byte[] { 4, 5 },
                dg11_fullName = "ANNA MARIA",
                dg11_dateOfBirth_yyyymmdd = "19740812",
                dg12_issueAuthority = "UTO",
                dg12_dateOfIssue_yyyymmdd = "20120415"
            };
            var converter = new dgConverter(group);
            Assert.Equal(group.dg2_facePhoto, converter.interpretDataGroup(converter.getDG2()).dg2_facePhoto);
            Assert.Equal(group.dg3_leftRing, converter.interpretDataGroup(converter.getDG3()).dg3_leftRing);
            Assert.Equal(group.dg7_signatureImage, converter.interpretDataGroup(converter.getDG7()).dg7_signatureImage);
            DataGroup dg11 = converter.interpretDataGroup(converter.getDG11());
            Assert.Equal("ANNA MARIA", dg11.dg11_fullName);
            Assert.Equal("19740812", dg11.dg11_dateOfBirth_yyyymmdd);
            DataGroup dg12 = converter.interpretDataGroup(converter.getDG12());
            Assert.Equal("UTO", dg12.dg12_issueAuthority);
            Assert.Equal("20120415", dg12.dg12_dateOfIssue_yyyymmdd);
            // a letter outside Latin-1 keeps the group readable
            var named = new dgConverter(new DataGroup { dg11_fullName = "ŁUCJA", dg11_dateOfBirth_yyyymmdd = "19740812" });
            dg11 = named.interpretDataGroup(named.getDG11());
            // Ł comes back as '?', yet the date that follows still decodes correctly.
            Assert.Equal("?UCJA", dg11.dg11_fullName);
            Assert.Equal("19740812", dg11.dg11_dateOfBirth_yyyymmdd);
        }

        [Fact]
        public void Dg1MrzFillsTheDemographicData()
        {
            var converter = new dgConverter(new DataGroup { dg1_MRZ = Mrz });
            // Decoding DG1 also parses the MRZ into dg1_MRZData; the passport number is the nine
            // characters without their check digit.
            DataGroup back = converter.interpretDataGroup(converter.getDG1());
            Assert.Equal(Mrz, back.dg1_MRZ);
            Assert.False(back.dg1_MRZData._Error, back.dg1_MRZData._ErrorMessage);
            Assert.Equal("ERIKSSON", back.dg1_MRZData._LastName);
            Assert.Equal("L898902C3", back.dg1_MRZData._PassportNumber);
        }

        [Fact]
        public void EachMrzLayoutIsReadWithItsChecks()
        {
            // a passport of an issuer starting with I whose personal number fills all 14 places
            DemographicData p = DemographicData.ExtractFromPassportMRZ("P<ITAROSSI<<MARIA<<<<<<<<<<<<<<<<<<<<<<<<<<<" + "YA12345676ITA8503150F3001019AB1234567890CD72");
            Assert.False(p._Error, p._ErrorMessage);
            Assert.Equal("ITA", p._Country);
            Assert.Equal("AB1234567890CD", p._PersonalNumber);
            // 90 characters with optional data, 72 characters; both with a surname of three parts
            DemographicData td1 = DemographicData.ExtractFromPassportMRZ("I<UTOD231458907XYZ7<<<<<<<<<<<" + "7408122F1204159UTO<<<<<<<<<<<5" + "DE<LA<CRUZ<<ANNA<MARIA<<<<<<<<");
            DemographicData td2 = DemographicData.ExtractFromPassportMRZ("I<UTODE<LA<CRUZ<<ANNA<MARIA<<<<<<<<<" + "D231458907UTO7408122F1204159<<<<<<<6");
            foreach (DemographicData d in new[] { td1, td2 })
            {
                Assert.False(d._Error, d._ErrorMessage);
                Assert.Equal("DE LA CRUZ", d._LastName);
                Assert.Equal("ANNA MARIA", d._FirstName);
            }
            // The same TD2 text cut to 68 characters matches no layout length, so it is reported
            // as an error.
            Assert.True(DemographicData.ExtractFromPassportMRZ("I<UTODE<LA<CRUZ<<ANNA<MARIA<<<<<<<<<" + "D231458907UTO7408122F1204159<<<<")._Error);
            // The date is read as YYMMDD, with 74 taken as 1974.
            Assert.Equal("12 August 1974", DemographicData.DateFormatString("740812"));
        }

        [Fact]
        public void BadCheckDigitIsReported()
        {
            // With weights 7, 3, 1 and L=21, the characters of L898902C3 sum to 316, so only 6 is
            // valid and 5 must fail the passport-number check.
            DemographicData data = DemographicData.ExtractFromPassportMRZ(Mrz.Replace("L898902C36", "L898902C35"));
            Assert.True(data._Error);
            Assert.Contains("Passport Number", data._ErrorMessage);
        }
    }
}
