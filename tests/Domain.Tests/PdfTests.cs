/*
 * Creates a fit test report PDF for the test made by CreateTestAsync and checks only its framing:
 * the header at the start and the end marker at the end.
 */
using Domain.Services;

namespace Domain.Tests;

public class PdfTests
{
    [Fact]
    public async Task FitTestReportPdfIsWritten()
    {
        using var db = new TestDatabase().Start();
        var (_, test) = await FitTestTests.CreateTestAsync(db);
        var report = await db.Get<FitTestService>().GetReportWithOrgInfo(1, test.Id, "", "", false, false, CancellationToken.None);

        using var pdf = await db.Get<PdfService>().CreateFitTestReport(report!, 1, CancellationToken.None);
        // Latin1 turns each byte into one character, so binary streams cannot upset the text
        // checks.
        string text = System.Text.Encoding.Latin1.GetString(pdf.ToArray());
        Assert.StartsWith("%PDF-", text);
        // The %%EOF marker must sit within the last 8 characters, leaving room for a trailing line
        // end.
        Assert.Contains("%%EOF", text[^8..]);
    }
}
