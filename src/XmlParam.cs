/*
 * Holds the watermark settings read from the XML: paths, position, rotation and opacity.
 */
namespace TallyWatermark
{
    class XmlParam
    {
        internal string logoFilepath { get; set; }
        internal string pdfPath { get; set; }
        internal float marginLeft { get; set; }
        internal float marginTop { get; set; }
        internal float rotationDegree { get; set; }
        internal float transparency { get; set; }
    }
}
