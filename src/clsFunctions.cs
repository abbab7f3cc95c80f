/*
 * Hides the console window and turns an XML string into an XmlParam. Each setting comes from a
 * named child of the first DATA element. Any parse error is shown to the user, and the method
 * returns null.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace TallyWatermark
{
    class clsFunctions
    {
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        private static extern Int32 ShowWindow(Int32 Handle, Int32 showState);

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern Int32 GetConsoleWindow();

        internal XmlParam parseXML(string xml)
        {
            // A show state of 0 hides the console window before any message box appears.
            ShowWindow(GetConsoleWindow(), 0);
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched.
                doc.XmlResolver = null;
                doc.LoadXml(xml);

                XmlParam param = new XmlParam();
                // If DATA or any child element is missing, a null reference is thrown, caught
                // below, and null is returned.
                XmlNode node = doc.GetElementsByTagName("DATA")[0];

                param.logoFilepath = node.SelectSingleNode("LOGOFILEPATH").InnerText;
                param.pdfPath = node.SelectSingleNode("PDFPATH").InnerText;
                // float.Parse uses the current culture's decimal separator.
                param.marginLeft = float.Parse(node.SelectSingleNode("MARGINLEFT").InnerText);
                param.marginTop =float.Parse(node.SelectSingleNode("MARGINTOP").InnerText);
                param.rotationDegree = float.Parse(node.SelectSingleNode("ROTATIONDEGREE").InnerText);
                param.transparency =float.Parse(node.SelectSingleNode("TRANSPARENCY").InnerText);

                return param;
            
            }
            catch (Exception exc)
            {
                // Addimage then receives null and shows "XML Error" as well.
                MessageBox.Show(exc.Message);
            }
                return null;
        }

    }
}
