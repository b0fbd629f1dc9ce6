/*
 * Tests the fingerprint encoder, matcher and template on synthetic prints. It covers encoding and
 * reloading template data, match scores, version and logging, formats, error codes, and bitmaps of
 * other pixel formats and finger sizes. Every library object is disposed through using blocks.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;
using Misazo.Afis.FingerCode3;
using Misazo.Afis.FingerCode3.Enums;
using Xunit;
using Encoder = Misazo.Afis.FingerCode3.Encoder;

namespace Security.Tests
{
    public class FingerCode3Tests
    {
        [Fact]
        public void EncodedTemplateMatchesItsOwnDataAndNotAnotherPrint()
        {
            using (var encoder = new Encoder())
            using (var matcher = new Matcher())
            using (var whorl = encoder.Encode(Prints.Finger(0)))
            using (var arch = encoder.Encode(Prints.Finger(1)))
            using (var copy = new Template())
            {
                byte[] data = whorl.GetData();
                Assert.True(data.Length > 300);
                Assert.InRange(whorl.Quality, 1, 100);
                // The copy is rebuilt from raw bytes only, so equal quality and a score above 35
                // show that the data alone carries the template. The arch, a different pattern,
                // must score under 28.
                copy.SetData(data, TemplateFormat.Misazo);
                Assert.Equal(whorl.Quality, copy.Quality);
                Assert.True(matcher.Match(whorl, copy) > 35);
                Assert.True(matcher.Match(whorl, arch) < 28);
            }
        }

        [Fact]
        public void VersionAndLogLevelWithLogEvent()
        {
            var messages = new List<string>();
            MisazoFingerCode3.Log += (level, message) => messages.Add(message);
            Assert.NotEmpty(MisazoFingerCode3.Version);
            // Logging is static state: the level is raised to Info so the encoder emits a message
            // starting with FC3Encode, and the finally block sets it back to eLogError for the
            // other tests.
            MisazoFingerCode3.LogLevel = MisazoFingerCode3.ELogLevel.eLogInfo;
            try
            {
                Assert.Equal(MisazoFingerCode3.ELogLevel.eLogInfo, MisazoFingerCode3.LogLevel);
                using (var encoder = new Encoder())
                    encoder.Encode(Prints.Finger(0, 128)).Dispose();
                Assert.Contains(messages, m => m.StartsWith("FC3Encode"));
            }
            finally
            {
                MisazoFingerCode3.LogLevel = MisazoFingerCode3.ELogLevel.eLogError;
            }
        }

        [Fact]
        public void FormatTravelsAsItsStringValue()
        {
            using (var encoder = new Encoder())
            {
                encoder.Format = TemplateFormat.ISO19794_2_2005_001A;
                // The enum set on the encoder comes back from GetProperty in its string form.
                Assert.Equal("ISO/IEC 19794-2:2005:001A", encoder.GetProperty("Format"));
                using (var t = encoder.Encode(Prints.Finger(0, 128)))
                {
                    Assert.Equal(TemplateFormat.ISO19794_2_2005_001A, t.Format);
                    t.Subformat = SubFormats.Stripped;
                    Assert.Equal(SubFormats.Stripped, t.Subformat);
                }
            }
        }

        [Fact]
        public void BlankImageRaisesNoFinger()
        {
            using (var encoder = new Encoder())
            {
                // An all-white image has no ridges, and the exception carries
                // ERROR_BITMAP_NO_FINGER.
                var ex = Assert.Throws<FC3Exception>(() => { encoder.Encode(Prints.Blank()); });
                Assert.Equal(FC3Exception.ErrorCode.ERROR_BITMAP_NO_FINGER, ex.Error);
                Assert.False(string.IsNullOrEmpty(ex.Message));
            }
        }

        [Fact]
        public void PropertyAndTemplateErrors()
        {
            using (var matcher = new Matcher())
            using (var empty = new Template())
            using (var encoder = new Encoder())
            using (var t = encoder.Encode(Prints.Finger(0, 128)))
            {
                // Unknown property names and writes to the read-only Quality give distinct codes,
                // and an empty template is reported by its argument position, TEMPLATE1 or
                // TEMPLATE2.
                Assert.Equal(FC3Exception.ErrorCode.ERROR_UNKNOWN_PARAMETER,
                    Assert.Throws<FC3Exception>(() => { t.GetProperty("NoSuchProperty"); }).Error);
                Assert.Equal(FC3Exception.ErrorCode.ERROR_PARAM_IS_READONLY,
                    Assert.Throws<FC3Exception>(() => t.SetProperty("Quality", 99.0)).Error);
                Assert.Equal(FC3Exception.ErrorCode.ERROR_TEMPLATE1_BAD,
                    Assert.Throws<FC3Exception>(() => { matcher.Match(empty, t); }).Error);
                Assert.Equal(FC3Exception.ErrorCode.ERROR_TEMPLATE2_BAD,
                    Assert.Throws<FC3Exception>(() => { matcher.Match(t, empty); }).Error);
                // Three bytes are not accepted as template data.
                Assert.Throws<FC3Exception>(() => empty.SetData(new byte[] { 1, 2, 3 }, TemplateFormat.Misazo));
            }
        }

        [Fact]
        public void EncoderReadsPalettedAndBottomUpBitmapsAndLargerFingersGiveLongerTemplates()
        {
            using (var encoder = new Encoder())
            using (var paletted = encoder.Encode(Prints.Finger(0, 128, 0.9, PixelFormat.Format8bppIndexed)))
            using (var argb = encoder.Encode(Prints.Finger(0, 128, 0.9, PixelFormat.Format32bppArgb)))
            using (var small = encoder.Encode(Prints.Finger(0, 128, 0.4)))
            {
                // At 128 px, fill 0.9 gives a finger of radius 57.6 and fill 0.4 gives radius
                // 25.6, about a fifth of the area, so the smaller finger's template must be
                // shorter.
                Assert.True(small.GetData().Length < argb.GetData().Length);
                Assert.True(paletted.GetData().Length > 0);
            }
        }
    }
}
