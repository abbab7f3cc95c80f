/*
 * Reads watermark settings from an XML string given as the first command-line argument and stamps
 * an image under every page of a PDF. The XML is parsed into an XmlParam by clsFunctions.parseXML.
 * The image is then drawn on each page at the configured position, rotation and opacity, and the
 * result overwrites the source file. Any failure is reported in a message box.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace TallyWatermark
{
    class Program
    {
        static void Main(string[] args)
        {
            // With no argument the program exits without output; the argument is the XML text
            // itself, not a file path.
            if (args.Length > 0 && args[0] != null)
            {
                clsFunctions func = new clsFunctions();

                XmlParam pdfparam =func.parseXML(args[0]);

                Addimage(pdfparam);
            }
        }

        private static void Addimage(XmlParam pdfParam)
        {
            if (pdfParam != null)
            {
                // Arrives here only when parseXML succeeded; it returns null on any parse error.
                PdfStampInExistingFile(pdfParam.logoFilepath, pdfParam.pdfPath, pdfParam);

            }
            else
            {
                MessageBox.Show("XML Error");
            }
        }

        private static void PdfStampInExistingFile(string watermarkImagePath, string sourceFilePath,XmlParam pdfParam)
        {
            try
            {
                byte[] mainDocumentContent = File.ReadAllBytes(sourceFilePath);
                Image watermarkImage = Image.GetInstance(watermarkImagePath);

                // In iTextSharp, absolute positions are measured from the page's lower-left
                // corner, so marginTop acts as the y coordinate from the bottom.
                watermarkImage.SetAbsolutePosition(pdfParam.marginLeft, pdfParam.marginTop);
                watermarkImage.RotationDegrees = pdfParam.rotationDegree;

                using (MemoryStream stream = new MemoryStream())
                {
                    PdfReader reader = new PdfReader(mainDocumentContent);
                    using (PdfStamper stamper = new PdfStamper(reader, stream))
                    {
                        int pageCount = reader.NumberOfPages;

                        // PdfReader numbers pages from 1, so the loop runs from 1 to NumberOfPages
                        // inclusive.
                        for (int i = 1; i <= pageCount; i++)
                        {

                            // Under-content is drawn beneath the existing page content, so the
                            // image sits behind the text.
                            PdfContentByte waterMarkContent = stamper.GetUnderContent(i);
                            PdfGState state = new PdfGState();
                            // Fill opacity runs from 0 to 1; for example, 0.3 draws the image at
                            // 30 percent opacity.
                            state.FillOpacity = pdfParam.transparency;

                            waterMarkContent.SetGState(state);
                            waterMarkContent.AddImage(watermarkImage);
                        }
                    }
                    // Read only after the stamper is disposed, since disposing it writes out the
                    // finished PDF.
                    mainDocumentContent = stream.ToArray();
                }
                // The whole source was loaded into memory first, so the reader does not hold the
                // file while it is overwritten.
                File.WriteAllBytes(sourceFilePath, mainDocumentContent);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        
    }
}
