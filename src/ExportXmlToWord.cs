/*
 * Converts an XML string into an MHTML file that Word can open. After a HASP licence check, it
 * applies an XSLT to the XML, requires an html root in the result, and adds Office and Word
 * namespace declarations to that root. Each img data URI is moved into its own base64 MIME part,
 * and the img src is pointed at that part's Content-Location. The HTML itself is then
 * base64-encoded with a UTF-8 byte order mark and added as the final part, and the MIME text
 * replaces any file at the given path.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using Aladdin.HASP;

namespace ExportToWord {
    public static class ExportXmlToWord {
        public static void GenerateWordDocument(string xslString, string xmlString, string wordDocPath) {
            Licensing lic = new Licensing();
            // If the licence check fails, the method returns silently and writes no file.
            if (!lic.IsLicenced()) return;

            var xml = XDocument.Parse(xmlString);
            var myXslTrans = new XslCompiledTransform();
            var outputXml = new XDocument();
            // The writer is disposed before outputXml is read, so the transform's output has been
            // flushed into the document.
            using (var writer = outputXml.CreateWriter()) {
                myXslTrans.Load(XmlReader.Create(new StringReader(xslString)));
                myXslTrans.Transform(xml.CreateReader(), writer);
            }
            // Only the root element is checked, so an html element nested under some other root
            // counts as a failed transform.
            if (outputXml.Element("html") == null) {
                MessageBox.Show("XML Generation Failed.");
                return;
            }

            outputXml.Element("html").SetAttributeValue(XNamespace.Xmlns + "o", "urn:schemas-microsoft-com:office:office");
            outputXml.Element("html").SetAttributeValue(XNamespace.Xmlns + "w", "urn:schemas-microsoft-com:office:word");

            var sbMhtml = new StringBuilder("From: \"Saved by ZenbeRel Template Configurator\"\r\n" +
                                            "Subject: ZenbeRel Custom Pricing Output\r\n" +
                                            "Date: " + DateTime.Now.ToString("ddd, d MMM yyyy HH:mm:ss zzz") + "\r\n" +
                                            "MIME-Version: 1.0\r\n" +
                                            "Content-Type: multipart/related;\r\n" +
                                            "    type=\"text/html\";\r\n" +
                                            "    boundary=\"----=_NextPart_ZROIIZO.ZCZYUACXV.ZARTUI\"\r\n" +
                                            "\r\n" +
                                            "This is a multi-part message in MIME format.\r\n");
            // Each src is expected to be a data URI. For example, "data:image/png;base64,iVBOR..."
            // splits at the comma into a header and a payload, and the header yields "image/png"
            // by cutting at ';' and then taking the text after ':'. The payload is copied
            // unchanged as the part body.
            foreach (var item in outputXml.Descendants("img")) {
                var imgSnippet = item.Attribute("src").Value;
                var imgPieces = imgSnippet.Split(new[] {','});
                var imgflImgBinary = imgPieces[1];
                // A fresh GUID per image keeps Content-Locations distinct, even when the same
                // image appears twice.
                var imgflRootname = Guid.NewGuid().ToString();
                var imgflType = imgPieces[0].Split(new[] {';'})[0].Split(new[] {':'})[1];
                sbMhtml.Append("\r\n------=_NextPart_ZROIIZO.ZCZYUACXV.ZARTUI\r\n" +
                               "Content-Type: " + imgflType + ";\r\n" +
                               "\tcharset=\"utf-8\"\r\n" +
                               "Content-Transfer-Encoding: base64\r\n" +
                               "Content-Location: file://null/ZenbeRel_" + imgflRootname + "\r\n" +
                               "\r\n" + imgflImgBinary);
                // Only the attribute value changes, not the tree, so the Descendants enumeration
                // continues normally.
                item.Attribute("src").Value = "file://null/ZenbeRel_" + imgflRootname;
            }
            sbMhtml.Append("\r\n------=_NextPart_ZROIIZO.ZCZYUACXV.ZARTUI\r\n" +
                           "Content-Type: text/html;\r\n" +
                           "    charset=\"utf-8\"\r\n" +
                           "Content-Transfer-Encoding: base64\r\n" +
                           "Content-Location: file://null/zenberel.html\r\n" +
                           "\r\n");
            string originalHtml = outputXml.ToString(SaveOptions.None);
            // Only text before </head> has &gt; and &lt; unescaped, which turns markup stored as
            // escaped text in the head into literal markup while the body keeps its escaping.
            var offsetPos = originalHtml.IndexOf("</head>", StringComparison.Ordinal);
            var strFirstPiece = originalHtml.Substring(0, offsetPos);
            var strSecondPiece = originalHtml.Substring(offsetPos);
            strFirstPiece = strFirstPiece.Replace("&gt;", ">");
            strFirstPiece = strFirstPiece.Replace("&lt;", "<");
            var strHtml = strFirstPiece + strSecondPiece;

            // The byte order mark is prepended before base64 encoding, so the decoded HTML part
            // begins with a UTF-8 marker.
            var utf8Bom = new byte[] {0xEF, 0xBB, 0xBF};
            var buff = Encoding.UTF8.GetBytes(strHtml);
            var utf8buff = new byte[utf8Bom.Length + buff.Length];
            Buffer.BlockCopy(utf8Bom, 0, utf8buff, 0, utf8Bom.Length);
            Buffer.BlockCopy(buff, 0, utf8buff, utf8Bom.Length, buff.Length);
            string base64Html = Convert.ToBase64String(utf8buff);
            sbMhtml.Append(base64Html);

            // The trailing "--" after the boundary closes the multipart body.
            sbMhtml.Append("\n\n------=_NextPart_ZROIIZO.ZCZYUACXV.ZARTUI--");
            try {
                // A failed delete, such as when the file is open elsewhere, stops the method with
                // a message. The write that follows is outside this guard.
                if (File.Exists(wordDocPath)) File.Delete(wordDocPath);
            } catch (Exception) {
                MessageBox.Show("Word file could not be created. Please ensure the document you are overwriting is not currently open and try again.");
                return;
            }
            File.WriteAllText(wordDocPath, sbMhtml.ToString(), Encoding.UTF8);
        }
    }

    /// <summary>
    /// Logs into a HASP feature when constructed and keeps that session for the object's lifetime.
    /// IsLicenced then reports whether that login succeeded.
    /// </summary>
    internal class Licensing {
        readonly Hasp _hasp;
        public Licensing() {
            _hasp = new Aladdin.HASP.Hasp(new HaspFeature(27));
            _hasp.Login("YOUR_HASP_VENDOR_CODE", "<haspscope> <product id=\"70\"/></haspscope>");
        }

        public bool IsLicenced() {
            return _hasp.IsLoggedIn();
        }
    }
}
