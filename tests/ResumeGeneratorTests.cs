/*
 * Generates a resume for one previewed identity into a uniquely named temporary file, reopens it
 * with PdfSharpCore to check for at least one page, and deletes the file even when an assertion
 * fails.
 */
using PdfSharpCore.Pdf.IO;
using RandomIdentityGenerator;
using Xunit;

public class ResumeGeneratorTests
{
    [Fact]
    public void GeneratePdf_WritesAPdfWithAPage()
    {
        var person = new IdentityEngine().GeneratePreview(1, "Acme", "acme.test", DateTime.Now.AddYears(-15))[0];
        string path = Path.Combine(Path.GetTempPath(), $"resume-{Guid.NewGuid()}.pdf");
        try
        {
            ResumeGenerator.GeneratePdf(person, path);

            using var pdf = PdfReader.Open(path, PdfDocumentOpenMode.Import);
            Assert.True(pdf.PageCount >= 1);
        }
        finally { File.Delete(path); }
    }
}
