/*
 * Checks the foreign-format converter: export and re-import of a template that still matches,
 * rejection of corrupt bytes, properties held per object, and the export size limit.
 */
using System;
using Misazo.Afis.FingerCode3;
using Misazo.Afis.FingerCode3.Enums;
using Misazo.Afis.ForeignFormat;
using Xunit;
using Encoder = Misazo.Afis.FingerCode3.Encoder;

namespace Security.Tests
{
    public class ForeignFormatTests
    {
        [Fact]
        public void ExportedTemplateImportsBackToAMatchingTemplate()
        {
            using (var encoder = new Encoder())
            using (var matcher = new Matcher())
            using (var original = encoder.Encode(Prints.Finger(0, 128)))
            using (var ff = new FormatForeign())
            using (var imported = new Template())
            {
                byte[] foreign = ff.Export(original.GetData());
                // A plain export leaves Moved false; it turns true below once ExportSize caps the
                // output.
                Assert.False(ff.Moved);
                // a card keeps the template in a fixed slot padded with zeros
                byte[] slot = new byte[foreign.Length + 40];
                // The 40 trailing zero bytes must not stop Import from giving back data that
                // matches the original above 35.
                Array.Copy(foreign, slot, foreign.Length);
                imported.SetData(ff.Import(slot), TemplateFormat.Misazo);
                Assert.True(matcher.Match(original, imported) > 35);
            }
        }

        [Fact]
        public void ImportOfGarbageRaisesCorruptData()
        {
            using (var ff = new FormatForeign())
            {
                // Thirteen bytes that do not form a valid template must raise ERROR_CORRUPT_DATA
                // with a message.
                var ex = Assert.Throws<DFFException>(() => { ff.Import(new byte[] { 0x46, 0x52, 1, 50, 9, 9, 0, 1, 0, 0, 0, 0, 7 }); });
                Assert.Equal(DFFException.ErrorCode.ERROR_CORRUPT_DATA, ex.Error);
                Assert.False(string.IsNullOrEmpty(ex.Message));
            }
        }

        [Fact]
        public void PropertiesAreKeptPerObjectAndExportSizeLimitsTheExport()
        {
            using (var encoder = new Encoder())
            using (var t = encoder.Encode(Prints.Finger(0, 128)))
            using (var a = new FormatForeign())
            using (var b = new FormatForeign())
            {
                a.FingerPosition = 6;
                a.ImagePelsX = 200.5;
                Assert.Equal(6, a.FingerPosition);
                Assert.Equal(200.5, a.ImagePelsX);
                // b keeps its default 0, so a's settings do not leak into other instances.
                Assert.Equal(0, b.FingerPosition);
                Assert.Equal(DFFException.ErrorCode.ERROR_PARAM_IS_READONLY,
                    Assert.Throws<DFFException>(() => a.SetProperty("Moved", 1)).Error);
                // With a 200-byte cap the export must fit in 200 bytes, and Moved then reads true.
                a.ExportSize = 200;
                Assert.True(a.Export(t.GetData()).Length <= 200);
                Assert.True(a.Moved);
                Assert.NotEmpty(MisazoForeignFormat.Version);
            }
        }
    }
}
