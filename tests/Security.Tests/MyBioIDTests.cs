/*
 * Opens CaptureForm and MessageForm and checks their state through private fields read by
 * reflection. Printing is checked by rendering to a preview controller and scanning the page image
 * for the drawn form.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Security.Tests
{
    /// <summary>The capture window, under Xvfb.</summary>
    public class MyBioIDTests
    {
        /// <summary>
        /// Reads a non-public instance field by name; a missing name makes GetField return null,
        /// and the GetValue call then throws NullReferenceException.
        /// </summary>
        static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        [Fact]
        public void WindowOpensWithItsThreePagesDockedAndTheFirstShown()
        {
            using (var form = new CaptureForm())
            {
                form.Show();
                // DoEvents lets the shown form process its pending messages before the checks.
                Application.DoEvents();
                var pages = new[] { "tableLayoutPanel1", "tableLayoutPanel10", "tableLayoutPanel21" };
                foreach (string page in pages)
                {
                    // Each page must be a direct child of the form, docked to fill it.
                    var panel = Field<TableLayoutPanel>(form, page);
                    Assert.Same(form, panel.Parent);
                    Assert.Equal(DockStyle.Fill, panel.Dock);
                }
                Assert.True(Field<TableLayoutPanel>(form, "tableLayoutPanel1").Visible);
                Assert.False(Field<TableLayoutPanel>(form, "tableLayoutPanel10").Visible);
                Assert.Equal(DockStyle.Bottom, Field<StatusStrip>(form, "statusStrip").Dock);
                Assert.Equal("Print", Field<Button>(form, "button1").Text);
                Assert.True(Field<TextBox>(form, "textBox11").Visible);
                form.Close();
            }
            using (var message = new MessageForm())
            {
                message.Show();
                Assert.True(Field<Label>(message, "messageLabel").Visible);
                message.Close();
            }
        }

        [Fact]
        public void PrintingDrawsTheShownPage()
        {
            using (var form = new CaptureForm())
            {
                form.Show();
                Application.DoEvents();
                var document = Field<PrintDocument>(form, "printDocument");
                var controller = new PreviewPrintController();
                // The preview controller keeps each printed page as an image instead of sending it
                // to a printer, and Print raises the form's PrintPage handler.
                document.PrintController = controller;
                document.Print();
                PreviewPageInfo[] pages = controller.GetPreviewPageInfo();
                // One page is expected, as the handler sets HasMorePages to false.
                Assert.Single(pages);
                var image = new Bitmap(pages[0].Image);
                // the page is the form's gray on white paper; its text boxes are white inside it
                int left = image.Width, top = image.Height, right = 0, bottom = 0;
                // Every second pixel is sampled, and the box around all pixels darker than 0.97
                // brightness marks where the page was drawn.
                for (int y = 0; y < image.Height; y += 2)
                    for (int x = 0; x < image.Width; x += 2)
                        if (image.GetPixel(x, y).GetBrightness() < 0.97f)
                        {
                            left = System.Math.Min(left, x); right = System.Math.Max(right, x);
                            top = System.Math.Min(top, y); bottom = System.Math.Max(bottom, y);
                        }
                Assert.True(right - left > image.Width / 2, "no page drawn");
                int white = 0;
                // Inside that box, bright samples come from the white text boxes; more than 500 of
                // them show that the fields were drawn, not just the form's background.
                for (int y = top; y < bottom; y += 2)
                    for (int x = left; x < right; x += 2)
                        if (image.GetPixel(x, y).GetBrightness() >= 0.97f)
                            white++;
                Assert.True(white > 500, "the page's fields are missing: " + white);
                form.Close();
            }
        }
    }
}
