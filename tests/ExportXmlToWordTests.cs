/*
 * Exports a minimal stylesheet and document into a temporary file that already holds text, asserts
 * that the text is untouched, and then deletes the file.
 */
using System.IO;
using Xunit;

namespace ExportToWord.Tests {
    public class ExportXmlToWordTests {
        [Fact]
        public void WithoutLicenceKeyLeavesExistingFileAsItWas() {
            // The stylesheet wraps the text of the root a element in an HTML body.
            const string xsl = "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">" +
                               "<xsl:template match=\"/\"><html><head/><body><xsl:value-of select=\"/a\"/></body></html></xsl:template>" +
                               "</xsl:stylesheet>";
            var path = Path.GetTempFileName();
            // Known content lets the assertion detect any write by the export.
            File.WriteAllText(path, "old");
            try {
                ExportXmlToWord.GenerateWordDocument(xsl, "<a>text</a>", path);
                Assert.Equal("old", File.ReadAllText(path));
            } finally {
                File.Delete(path);
            }
        }
    }
}
