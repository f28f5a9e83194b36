/*
 * Reads the XSL template and XML data files named by the first two arguments and exports them to
 * the path in the third.
 */
using System.IO;

namespace ExportToWord {
    /// <summary>
    /// Example.exe TEMPLATE.xsl DATA.xml OUTPUT.doc
    /// </summary>
    internal static class Program {
        private static void Main(string[] args) {
            ExportXmlToWord.GenerateWordDocument(File.ReadAllText(args[0]), File.ReadAllText(args[1]), args[2]);
        }
    }
}
