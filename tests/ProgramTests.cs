/*
 * Runs the program's entry point end to end and checks its output. Each test instance builds its
 * own temporary folder holding a three-page PDF and a 40 by 20 PNG, then passes an XML string of
 * settings as the only command-line argument. Run counts the message boxes that appear, and that
 * count becomes an assertion. A successful stamp is checked by reading back each page's content
 * stream and resources; a failure is checked by the count and by the PDF's bytes staying the same.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

namespace TallyWatermark.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// A new Guid-named folder for each test instance stops the tests from sharing one PDF.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        readonly string pdf, logo;

        public ProgramTests()
        {
            pdf = Path.Combine(dir, "invoice.pdf");
            logo = Path.Combine(dir, "logo.png");
            // The 40 by 20 size is what the matrix expected in the stamping test is computed from.
            using (var bitmap = new Bitmap(40, 20)) bitmap.Save(logo, ImageFormat.Png);
            using (var stream = new FileStream(pdf, FileMode.Create))
            {
                var doc = new Document();
                PdfWriter.GetInstance(doc, stream);
                doc.Open();
                for (int i = 1; i <= 3; i++)
                {
                    doc.NewPage();
                    doc.Add(new Paragraph("Page " + i));
                }
                doc.Close();
            }
        }

        static string Xml(string logo, string pdf, string marginLeft)
        {
            // Only MARGINLEFT varies. Top 300, rotation 30 and transparency 0.3 stay fixed because
            // the stamping test's expected numbers depend on them.
            return "<DATA><LOGOFILEPATH>" + logo + "</LOGOFILEPATH><PDFPATH>" + pdf + "</PDFPATH><MARGINLEFT>" + marginLeft +
                "</MARGINLEFT><MARGINTOP>300</MARGINTOP><ROTATIONDEGREE>30</ROTATIONDEGREE><TRANSPARENCY>0.3</TRANSPARENCY></DATA>";
        }

        // Starts the program's entry point as the command line does; closes and counts each message box it shows.
        static int Run(params string[] args)
        {
            int boxes = 0;
            // A WinForms timer ticks only while a message loop runs, such as the modal loop of a
            // message box, so it can close boxes while Invoke is still blocked.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                {
                    box.Close();
                    boxes++;
                }
            };
            timer.Start();
            Assembly.Load("TallyWatermark").EntryPoint.Invoke(null, new object[] { args });
            timer.Stop();
            return boxes;
        }

        [Fact]
        public void StampsTheImageUnderEveryPage()
        {
            Assert.Equal(0, Run(Xml(logo, pdf, "100")));

            var reader = new PdfReader(pdf);
            for (int i = 1; i <= 3; i++)
            {
                // The image is drawn first, turned 30 degrees, with its bounding box's lower left corner at
                // (100, 300), through a graphics state of opacity 0.3.
                string content = Encoding.ASCII.GetString(reader.GetPageContent(i));
                // The matrix is 40·cos30 = 34.64, 40·sin30 = 20, −20·sin30 = −10 and 20·cos30 =
                // 17.32. The x translation of 110 is 100 plus the 10 that the rotated left edge
                // leans past the corner.
                Match m = Regex.Match(content, @"q\s+/(\w+) gs\s+q 34.64 20 -10 17.32 110 300 cm /(\w+) Do Q\s+Q\s+q\s+BT");
                Assert.True(m.Success, content);
                PdfDictionary resources = reader.GetPageN(i).GetAsDict(PdfName.Resources);
                PdfDictionary state = resources.GetAsDict(PdfName.Extgstate).GetAsDict(new PdfName(m.Groups[1].Value));
                // The "ca" entry is the non-stroking alpha, which is the opacity used when the
                // image is painted.
                Assert.Equal(0.3f, state.GetAsNumber(new PdfName("ca")).FloatValue, 3);
                PdfDictionary image = resources.GetAsDict(PdfName.Xobject).GetAsStream(new PdfName(m.Groups[2].Value));
                Assert.Equal(PdfName.Image, image.GetAsName(PdfName.Subtype));
            }
            reader.Close();
        }

        [Fact]
        public void ErrorsShowAMessageAndLeaveThePdfUnchanged()
        {
            byte[] before = File.ReadAllBytes(pdf);
            // An empty MARGINLEFT: the parse error, then "XML Error".
            Assert.Equal(2, Run(Xml(logo, pdf, "")));
            // A logo that does not exist: the stamping error.
            Assert.Equal(1, Run(Xml(Path.Combine(dir, "missing.png"), pdf, "100")));
            Assert.Equal(before, File.ReadAllBytes(pdf));
            // No argument: no message at all.
            Assert.Equal(0, Run());
        }
    }
}
