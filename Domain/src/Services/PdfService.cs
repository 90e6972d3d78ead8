/*
 * Builds fit test PDFs with iTextSharp, either as letter-size reports with one page per fit test
 * or as a small standalone card page. The public async methods fetch what they need from the
 * injected services: the person, the organization logo and the signature images. They then pass
 * that data to static helpers, which lay out nested PdfPTables or draw at absolute coordinates,
 * and all output goes into a MemoryStream handed back to the caller. Static fields shared across
 * calls hold the lazily loaded Exo font and the value font, so exercise rows must be built after
 * the report builder has set that font. The fit factor formatter and the comfort enum converters
 * are public static and carry no state.
 */
using Domain.Models.FitTest;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Domain.Entities;
using Domain.Models.Person;
using Domain.Models.User;
using Domain.Services.FileService;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Serilog;
using Rectangle = iTextSharp.text.Rectangle;

namespace Domain.Services;

public class PdfService : BaseService
{
    /// <summary>
    /// PDF user space is 1/72 inch, so every size written as ppi times an inch count is in points;
    /// for example, 2.85f * 72 = 205.2.
    /// </summary>
    private static readonly int defaultPpi = 72;
    /// <summary>
    /// Margin in points applied on all four sides of the standalone card page; the letter reports
    /// set their own margins instead.
    /// </summary>
    private static readonly int defaultMargin = 8;

    /// <summary>
    /// Loaded lazily by whichever builder runs first and then reused by all later documents in the
    /// process; both the card and the report builder check it for null before use.
    /// </summary>
    private static BaseFont exoMediumFont = null;
    /// <summary>
    /// Reassigned on each report build and read by AddExerciseRow, so exercise rows must be added
    /// after the report content builder has set it.
    /// </summary>
    private static Font propertyValueFont = null;
    /// <summary>
    /// Width percentage given to the card's inner test table when the card is not in full-width
    /// mode.
    /// </summary>
    private static int fitTestCardWidth = 50;
    private static int spaceAfterReport = 3;

    private static readonly ILogger logger = Log.ForContext<PdfService>();

    // assuming that max fit factor recorded by this app is 99,999,999.5
    private static double Infinity = 9.99999995E+7;

    private readonly UserService _userService;
    private readonly IFileService _fileService;
    private readonly OrganizationService _organizationService;
    private readonly PersonService _personService;

    /// <summary>
    /// The services are kept for the async data lookups; the layout helpers are static and see only
    /// what those lookups pass to them.
    /// </summary>
    public PdfService(MelnelixBaseDbContext context, Mapper mapper, UserService userService, IFileService fileService, OrganizationService organizationService, PersonService personService ) : base(context, mapper)
    {
        _userService = userService;
        _fileService = fileService;
        _organizationService = organizationService;
        _personService = personService;
    }

    /// <summary>
    /// Looks up the person with the token, copies the fields into a ManagePersonModel and renders
    /// the standalone card page. Returns null, not an empty stream, when no person is found, so
    /// callers must check for null.
    /// </summary>
    public async Task<MemoryStream> CreateFitTestCard(List<FitTestReportModel> fitTests, int personID, CancellationToken ct)
    {
        var person = await _personService.GetByEntity(personID, ct);
        if (person != null)
        {
            var personModel = new ManagePersonModel()
            {
                Id = person.Id,
                FirstName = person.FirstName,
                LastName = person.LastName,
                MiddleName = person.MiddleName,
                DateOfBirth = person.DateOfBirth,
                IdNumber = person.IdNumber,
                Company = person.Company,
                MaskSize = person.MaskSize,
                MedicalClearance = person.MedicalClearance,
                ExternalId = person.ExternalId,
                Notes = person.Notes
            };
            return GenerateFitTestCardStream(fitTests, personModel);
        }
        return null;
    }

    /// <summary>
    /// A null fit test yields a zero-length stream instead of a PDF; otherwise the test is wrapped
    /// in a one-item list so that single and bulk reports share one layout path.
    /// </summary>
    public async Task<MemoryStream> CreateFitTestReport(FitTestReportModel fitTest, int orgId, CancellationToken ct)
    {
        if (fitTest == null)
        {
            return new MemoryStream();
        }

        return await CreateBulkFitTestReport(new List<FitTestReportModel>() { fitTest }, orgId, ct);
    }

    /// <summary>
    /// Wraps the model the same way as the single report, but goes through the combined path, which
    /// adds the wallet card when the model carries both a person and a list of tests.
    /// </summary>
    public async Task<MemoryStream> CreateCombinedFitTestReport(CombinedPdfModel model, int orgId, CancellationToken ct)
    {
        if (model == null)
        {
            return new MemoryStream();
        }
        return await CreateBulkCombinedFitTestReport(new List<CombinedPdfModel>() { model }, orgId, ct);
    }

    /// <summary>
    /// Writes one letter page per fit test into a single PDF. No card is drawn here because no
    /// person or test list is passed down. A null or empty list returns an empty stream rather than
    /// a PDF.
    /// </summary>
    public async Task<MemoryStream> CreateBulkFitTestReport(List<FitTestReportModel> fitTests, int orgId, CancellationToken ct)
    {
        MemoryStream ms = new MemoryStream();

        // fast exit in case of user error
        if (fitTests == null ||
            fitTests.Count == 0)
            return ms;

        int ppi = defaultPpi;

        Document pdfDoc = new Document(PageSize.Letter);
        // The writer must be attached to the document before Open so that everything added later
        // is written into ms.
        PdfWriter writer = PdfWriter.GetInstance(pdfDoc, ms);

        // open up al margins, we will do our own internal padding and alignment of all multi-column tables
        pdfDoc.SetMargins(16f, 16f, 0f, 0f);

        pdfDoc.Open();

        // create a page and print a report for each exam
        foreach (FitTestReportModel fitTest in fitTests)
        {
            // Pages are built one after another, and the logo and signatures are downloaded again
            // for each test, even when every test shares the same orgId.
            var pdfContent = await GenerateFitTestReportPage(ppi, pdfDoc, writer, fitTest, orgId);
            pdfDoc.Add(pdfContent);
            // Starts the next fit test on a fresh page so that each report keeps a page of its
            // own.
            pdfDoc.NewPage();
        }

        // Closing the document flushes the finished pages into ms; the stream is returned only
        // after both the document and the writer are closed.
        pdfDoc.Close();
        writer.Close();

        return ms;
    }

    /// <summary>
    /// Mirrors CreateBulkFitTestReport but also passes each model's Person and FitTests, so every
    /// page that has both also gets the wallet card drawn over its lower part.
    /// </summary>
    public async Task<MemoryStream> CreateBulkCombinedFitTestReport(List<CombinedPdfModel> models, int orgId, CancellationToken ct)
    {
        MemoryStream ms = new MemoryStream();

        // fast exit in case of user error
        if (models == null ||
            models.Count == 0)
            return ms;

        int ppi = defaultPpi;

        Document pdfDoc = new Document(PageSize.Letter);
        PdfWriter writer = PdfWriter.GetInstance(pdfDoc, ms);
       

        // open up al margins, we will do our own internal padding and alignment of all multi-column tables
        pdfDoc.SetMargins(16f, 16f, 0f, 0f);

        pdfDoc.Open();

        // create a page and print a report for each exam and a test card
        foreach (var combinedModel in models)
        {
            // Person and FitTests may be null, in which case GenerateFitTestReportPage leaves the
            // card off that page.
            var pdfContent = await GenerateFitTestReportPage(ppi, pdfDoc, writer, combinedModel.FitTest, orgId, combinedModel.Person, combinedModel.FitTests);
            pdfDoc.Add(pdfContent);
            pdfDoc.NewPage();
        }

        pdfDoc.Close();
        writer.Close();

        return ms;
    }

    /// <summary>
    /// Gathers the images the page needs through the services and passes everything to the static
    /// layout builder. The returned table is not yet on the page because the caller adds it, but
    /// the card, if any, is drawn straight onto the writer's current page during this call.
    /// </summary>
    private async Task<PdfPTable> GenerateFitTestReportPage(int ppi, Document pdfDoc, PdfWriter writer, FitTestReportModel fitTest, int orgId, ManagePersonModel person = null, List<FitTestReportModel> fittests = null)
    {
        MemoryStream operatorSignatureImage = null;
        MemoryStream OrgLogoImage = null;
        MemoryStream personSignatureImage = null;

        // Logo needs handled before doc is opened for writing.

        int orgLogoFileId = -1;

        // A result of -1 means the organization has no logo, so no download is attempted.
        orgLogoFileId = await _organizationService.GetLogoFileIdFromOrg(orgId);

        FileDownloadModel orgLogoDownload = null;

        if (orgLogoFileId != -1)
        {
            orgLogoDownload = await _fileService.DownloadFile(orgLogoFileId);
        }

        // A missing download leaves OrgLogoImage null, and the logo row then stays empty.
        if (orgLogoDownload != null)
        {
            OrgLogoImage = orgLogoDownload.FileStream;
        }

        // The operator signature is fetched only when the test asks for it, names an operator, and
        // that operator has a stored signature record. If any of these is missing the stream stays
        // null and the footer prints an underscore line instead.
        if (fitTest.ShowOperatorSignature)
        {
            if (fitTest.OperatorId.HasValue)
            {
                var sig = await _userService.GetUserSignature(fitTest.OperatorId.Value);

                if (sig != null)
                {
                    int sigFileId = sig.SignatureImageId;

                    FileDownloadModel sigDownload = await _fileService.DownloadFile(sigFileId);

                    if (sigDownload != null)
                    {
                        operatorSignatureImage = sigDownload.FileStream;
                    }
                }
            }
        }

        // The employee signature is downloaded straight from the file id on the test, with no user
        // lookup in between.
        if (fitTest.ShowEmployeeSignature)
        {
            if (fitTest.PersonSignatureFileId.HasValue)
            {
                var sigDownload = await _fileService.DownloadFile(fitTest.PersonSignatureFileId.Value);

                if (sigDownload != null)
                {
                    personSignatureImage = sigDownload.FileStream;
                }
            }
        }

        // The card is drawn only when both the person and the test list are supplied, which
        // happens only on the combined path.
        bool includeFitTestCard = person != null && fittests != null;
            return  AddFitTestReportContent(ppi, pdfDoc, writer, fitTest, OrgLogoImage, operatorSignatureImage, personSignatureImage, includeFitTestCard, person, fittests);

    }

    /// <summary>
    /// Builds the page as a one-column table with two fixed-height rows: a 72-point logo row and a
    /// 684-point content row. Every height here is derived from ppi, so changing ppi rescales the
    /// whole layout.
    /// </summary>
    private static PdfPTable AddFitTestReportContent(int ppi, Document pdfDoc, PdfWriter writer, FitTestReportModel fitTest, MemoryStream OrgLogoImage, MemoryStream operatorSignatureImage, MemoryStream personSignatureImage, bool includeFitTestCard, ManagePersonModel person, List<FitTestReportModel> fittests)
    {
        PdfPTable table = new PdfPTable(1)
        {
            WidthPercentage = 100,
            SpacingAfter = 0,
            SpacingBefore = 0
        };

        float pageHeight = pdfDoc.PageSize.Height;
        float topMargin = pdfDoc.TopMargin;
        float bottomMargin = pdfDoc.BottomMargin;

        // Define column heights and alignments using parallel arrays
        float[] columnHeights = { ppi * 1, ppi * 9.5f };
        // Entry i of each array describes row i: the logo row is centered vertically and the
        // content row is aligned to the top.
        int[] columnAlignments = { Element.ALIGN_MIDDLE, Element.ALIGN_TOP };

        bool showBoundingColumn = false; // use to enable layout debug

        // Create cells with specified heights and alignments
        for (int i = 0; i < columnHeights.Length; i++)
        {
            float columnHeight = columnHeights[i];
            int columnAlignment = columnAlignments[i];

            var cell = new PdfPCell
            {
                FixedHeight = columnHeight,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = columnAlignment
            };
            if (showBoundingColumn)
            {
                cell.Border = Rectangle.BOX;
            }
            else
            {
                cell.Border = Rectangle.NO_BORDER;
            }

            // In a one-column table each AddCell completes a row, so after this loop Rows[0] and
            // Rows[1] exist and can be filled by index below.
            table.AddCell(cell);

        }

        if (OrgLogoImage != null)
        {
            // Image.GetInstance reads the logo bytes from the stream, so any image format
            // iTextSharp recognizes is accepted here.
            Image jpg = Image.GetInstance(OrgLogoImage);

            // Bounds in points for the logo. ScaleToFit keeps the aspect ratio, so a 600 x 100
            // image is scaled by min(300/600, 35/100) = 0.35 to 210 x 35.
            float maxHeight = 35;
            float maxWidth = 300;

            // resize image to some size that makes sense for the report and then align it top center
            jpg.ScaleToFit(maxWidth, maxHeight);
            jpg.Alignment = Element.ALIGN_CENTER;
            table.Rows[0].GetCells()[0].AddElement(jpg);
        }

        // add report content for this exam to the table
        AddFitTestReportContent(table.Rows[1].GetCells()[0], fitTest, operatorSignatureImage, OrgLogoImage, personSignatureImage, fitTest.ShowOperatorSignature, fitTest.ShowEmployeeSignature, PdfServiceLoc.EnglishLoc);

        // add Fit Test Card
        if (includeFitTestCard == true)
        {
            // Direct content is drawn at absolute coordinates on the page the writer currently has
            // open. That is the page this table will land on, because the caller adds the table
            // only after this method returns.
            PdfContentByte directContentTest = writer.DirectContent;
            directContentTest.SetLineWidth(1); // Cut lines, as on the stand-alone card
            directContentTest.SetColorStroke(BaseColor.Black);
            // The box starts at x = 2.3 * 72 + 0.35 * 72 = 190.8 and y = 0.8 * 72 = 57.6 from the
            // bottom and measures 234 x 136.8 points, so its top is at 194.4. The card text below
            // is written from y = 2.8 * 72 = 201.6 downward, at the same x.
            directContentTest.Rectangle(2.3f * ppi + ppi * .35f, 0.8f * ppi, 3.25f * ppi, 1.9f * ppi); // Example rectangle
            directContentTest.Stroke();

            // create additional content for a note after the table
            AddFitTestCardContent(directContentTest, fittests, person, 2.3f * ppi + ppi * .35f, 2.8f * ppi, false);
        }

        return table;
    }

    /// <summary>
    /// Renders the card alone on a page of 3.3 x 2.04 inches, which is 237.6 x 146.88 points, with
    /// an 8-point margin on each side, and returns the stream.
    /// </summary>
    private static MemoryStream GenerateFitTestCardStream(List<FitTestReportModel> fitTests, ManagePersonModel person)
    {
        int ppi = defaultPpi;
        float tcHeight = 2.04f;

        Document pdfDoc = new Document(new Rectangle(3.3f * ppi, tcHeight * ppi), defaultMargin, defaultMargin, defaultMargin, defaultMargin);
        MemoryStream ms = new MemoryStream();
        PdfWriter writer = PdfWriter.GetInstance(pdfDoc, ms);

        pdfDoc.Open();

        // create a one column tables to serve as the main container for content
        PdfPTable table = new PdfPTable(1);
        table.TotalWidth = pdfDoc.PageSize.Width - pdfDoc.LeftMargin - pdfDoc.RightMargin;
        table.SpacingAfter = 0;
        table.SpacingBefore = 0;

        // Create cells with specified heights and alignments
        // the height here needs to match the rectangle height defined below
        var cell = new PdfPCell
        {
            FixedHeight = ppi * 2.85f,
            HorizontalAlignment = Element.ALIGN_CENTER,
            VerticalAlignment = Element.ALIGN_MIDDLE
        };
        table.AddCell(cell);

        // As on the report page, the cut-line box and the card text are drawn at absolute
        // coordinates rather than flowed through the document.
        PdfContentByte directContent = writer.DirectContent;

        directContent.SetLineWidth(1); // Cut lines
        directContent.SetColorStroke(BaseColor.Black);
        // The box starts at 0.027 * 72 = 1.944 and 0.075 * 72 = 5.4 and measures 234 x 136.8
        // points, so its top is at 142.2. The text is then written from 2.05 * 72 = 147.6
        // downward.
        directContent.Rectangle(.027f * ppi, .075f * ppi, 3.25f * ppi, 1.9f * ppi); // Example rectangle, the height here needs to match the cell height defined above
        directContent.Stroke();

        //add data to the blank canvas above
        AddFitTestCardContent(directContent, fitTests, person, 0.0275f * ppi, 2.05f * ppi);

        // Closing the document writes the single finished page into ms.
        pdfDoc.Close();
        writer.Close();

        return ms;
    }

    /// <summary>
    /// Builds the card as a 6-column table and writes its first rows with their top-left corner at
    /// (rowXPos, rowYPos) in page coordinates. fullWidth switches to a larger header, smaller body
    /// fonts and different inner column widths, but both callers pass false, so the normal layout
    /// is the one in use.
    /// </summary>
    private static void AddFitTestCardContent(PdfContentByte canvas, List<FitTestReportModel> tests, ManagePersonModel person, float rowXPos, float rowYPos, bool fullWidth = false)
    {
        // create a 6 column table to hold two columns of data in two adjacent two-column tables
        PdfPTable table = new PdfPTable(6);
        // this is used when writing the table to the calling context using WriteSelectedRows
        table.TotalWidth = (3.25f) * defaultPpi;
        // LockedWidth makes TotalWidth the real width, 3.25 * 72 = 234 points, which is the same
        // width as the cut-line box. WriteSelectedRows relies on this because no Document ever
        // lays out this table.
        table.LockedWidth = true;
        // Six equal columns of 39 points each; label and value cells combine them through Colspan.
        table.SetWidths(new float[] { 1f, 1f, 1f, 1f, 1f, 1f });

        int border = PdfPCell.NO_BORDER;

        // Shares the lazy font load with the report builder, so whichever of the two runs first
        // loads the file.
        if (exoMediumFont == null)
        {
            exoMediumFont = getFont("Exo-Medium.ttf");
        }

        Font headerFont;
        if (fullWidth == false)
        {
            headerFont = new Font(exoMediumFont, 10, Font.BOLD, BaseColor.Black);
        }
        else
        {
            headerFont = new Font(exoMediumFont, 14, Font.BOLD, BaseColor.Black);
        }

        // The header spans all six columns at a fixed height of 0.25 * 72 = 18 points.
        PdfPCell headerCell = new PdfPCell() { FixedHeight = .25f * defaultPpi };
        headerCell.Colspan = 6;
        headerCell.Border = Rectangle.NO_BORDER;
        Paragraph headerParagraph = new Paragraph("Respirator Fit Test Card", headerFont);
        headerParagraph.Alignment = Element.ALIGN_CENTER;
        headerCell.AddElement(headerParagraph);
        table.AddCell(headerCell);

//Name

        Font dataFont;
        // In full-width mode the data font shrinks from 8 to 6 while the header grows from 10 to
        // 14.
        if (fullWidth == true)
        {
            dataFont = new Font(exoMediumFont, 6, Font.NORMAL, BaseColor.Black);
        }
        else
        {
            dataFont = new Font(exoMediumFont, 8, Font.NORMAL, BaseColor.Black);
        }

        PdfPCell nameLabel = new PdfPCell(new Phrase("Name: ", dataFont))
        {
            Border = border
        };
        table.AddCell(nameLabel);

        // The name row fills exactly six columns: label 1, name 2, label 1, ID 2.
        PdfPCell nameCell = new PdfPCell(new Phrase(person.FirstName + " " + person.LastName, dataFont))
        {
            Border = border,
            Colspan = 2
        };
        table.AddCell(nameCell);

        PdfPCell idLabel = new PdfPCell(new Phrase("ID: ", dataFont))
        {
            Border = border
        };
        table.AddCell(idLabel);

        // The null-conditional passes null instead of throwing when IdNumber is missing.
        PdfPCell idCell = new PdfPCell(new Phrase(person.IdNumber?.ToString(), dataFont))
        {
            Border = border,
            Colspan = 2
        };
        table.AddCell(idCell);

        // create other container tables for additional space control
        // this is more control of widths for a wider respirator fit test card... otherwise this is not neeed
        int numberColumns = 6;
        PdfPTable innerTable1 = new PdfPTable(numberColumns);

        float[] widths;
        if (fullWidth == false)
        {
            // These widths are relative. They total 610, so PROTOCOL gets 180/610, about 30
            // percent of the inner table, and each other column gets about 13 to 16 percent.
            widths = new float[] { 80f, 80f, 90f, 80f, 180f, 100f };
        }
        else
        {
            widths = new float[] { 110f, 60f, 90f, 80f, 220f, 100f };
        }

        if (fullWidth == true)
        {
            innerTable1.WidthPercentage = 100;
        }
        else
        {
            // A percentage of the enclosing cell's width, 50 by default, rather than an absolute
            // size.
            innerTable1.WidthPercentage = fitTestCardWidth;
        }

        innerTable1.SetWidths(widths);

        Font innerTable1HeaderFont;
        if (fullWidth == true)
        {
            innerTable1HeaderFont = new Font(exoMediumFont, 5, Font.BOLD | Font.UNDERLINE, BaseColor.Black);
        }
        else
        {
            innerTable1HeaderFont = new Font(exoMediumFont, 9, Font.BOLD | Font.UNDERLINE, BaseColor.Black);
        }


        // These underlined headers must stay in the same order as the six data cells added for
        // each test below.
        innerTable1.AddCell(new PdfPCell(new Phrase("EXP", innerTable1HeaderFont)) { Border = border });
        innerTable1.AddCell(new PdfPCell(new Phrase("MFG", innerTable1HeaderFont)) { Border = border });
        innerTable1.AddCell(new PdfPCell(new Phrase("MODEL", innerTable1HeaderFont)) { Border = border });
        innerTable1.AddCell(new PdfPCell(new Phrase("SIZE", innerTable1HeaderFont)) { Border = border });
        innerTable1.AddCell(new PdfPCell(new Phrase("PROTOCOL", innerTable1HeaderFont)) { Border = border });
        innerTable1.AddCell(new PdfPCell(new Phrase("FF", innerTable1HeaderFont)) { Border = border });

        // add fit tests to inner table

        if (tests != null && tests.Count > 0)
        {
            Font innerTable1DataFont;
            if (fullWidth == true)
            {
                innerTable1DataFont = new Font(exoMediumFont, 5, Font.NORMAL, BaseColor.Black);
            }
            else
            {
                innerTable1DataFont = new Font(exoMediumFont, 9, Font.NORMAL, BaseColor.Black);
            }

            // Always emits exactly three rows: the first three tests in list order, then one blank
            // full-width row for each missing test. For example, one test gives one data row and
            // two blank rows. Tests after the third are not shown.
            for (int i = 0; i < 3; i++)
            {
                if (i < tests.Count)
                {
                    FitTestReportModel test = tests[i];

                    // The EXP column shows the test's due date as month/day/year without leading
                    // zeros.
                    innerTable1.AddCell(new PdfPCell(new Phrase(test.DueDate.ToString("M/d/yyyy"), innerTable1DataFont)) { Border = border });
                    innerTable1.AddCell(new PdfPCell(new Phrase(test.RespiratorManufacturerName, innerTable1DataFont)) { Border = border });
                    innerTable1.AddCell(new PdfPCell(new Phrase(test.RespiratorModel, innerTable1DataFont)) { Border = border });
                    innerTable1.AddCell(new PdfPCell(new Phrase(test.MaskSize, innerTable1DataFont)) { Border = border });
                    innerTable1.AddCell(new PdfPCell(new Phrase(test.ProtocolName, innerTable1DataFont)) { Border = border });
                    // Uses the same normalization as the report, so an encoded infinite value
                    // shows 999999 and an N95 value over 200 shows >200.
                    innerTable1.AddCell(new PdfPCell(new Phrase(FitFactorToNormalizedString(test.OverallFitFactor, test.N95Enabled), innerTable1DataFont)) { Border = border });
                }
                else
                {
                    innerTable1.AddCell(new PdfPCell(new Phrase(" ", innerTable1DataFont)) { Border = border, Colspan = numberColumns });
                }
            }

            innerTable1.SpacingAfter = 6;

            // The inner table sits in one full-width cell fixed at 1.25 * 72 = 90 points. It is
            // added only in the non-empty branch, so a card with no tests loses the whole table,
            // headers included.
            PdfPCell innerTable1Cell = new PdfPCell(innerTable1) { Colspan = 6, FixedHeight = 1.25f * defaultPpi };
            table.AddCell(innerTable1Cell);
        }

        // Every row above is already full, so this only pads a row left short if the cells above
        // change, keeping Method and Company on their own row.
        table.CompleteRow();

        table.AddCell(new PdfPCell(new Phrase("Method: QNFT", dataFont))
        {
            Colspan = 3,
            Border = border,
            HorizontalAlignment = Element.ALIGN_LEFT
        }
       );
        // A null company just leaves the label, since C# concatenation treats null as empty.
        // WriteSelectedRows then writes rows 0 to 3: header, name, inner table and this row. With
        // no tests this row is index 2.
        table.AddCell(new PdfPCell(new Phrase("Company: " + person.Company, dataFont))
        {
            Colspan = 3,
            Border = border,
            HorizontalAlignment = Element.ALIGN_RIGHT
        }
       );

        // partially write the table:
        // select rows 0 through 3
        table.WriteSelectedRows(0, 4, rowXPos, rowYPos, canvas);
    }

    /// <summary>
    /// Fills the report's content cell from top to bottom with a title, the print date and five
    /// stacked tables: person, test, respirator, results and footer. Most labels are looked up in
    /// Loc, so each key used must exist or the dictionary indexer throws KeyNotFoundException.
    /// Returns the same cell it was given.
    /// </summary>
    private static PdfPCell AddFitTestReportContent(PdfPCell doc, FitTestReportModel fitTest, MemoryStream operatorSignature, MemoryStream OrgLogo, MemoryStream personSignature, bool showOperatorSignature, bool showEmployeeSignature, Dictionary<string, string> Loc)
    {
        float headerFontSize = 12;
        float dateFontSize = 10;
        float propertyLabelFontSize = 8;
        float propertyValueFontSize = 8;

        // The same lazy load as the card; whichever builder runs first loads the font file.
        if (exoMediumFont == null)
        {
            exoMediumFont = getFont("Exo-Medium.ttf");
        }

        Font headerFont = new Font(exoMediumFont, headerFontSize, Font.BOLD | Font.UNDERLINE, BaseColor.Black);
        Paragraph header = new Paragraph(Loc["FIT TEST REPORT"], headerFont);
        header.Alignment = Element.ALIGN_CENTER;
        doc.AddElement(header);

        Font dateFont = new Font(exoMediumFont, dateFontSize, Font.NORMAL, BaseColor.Black);
        // The date under the title is the day the PDF is generated; the exam date appears later in
        // the test table.
        Paragraph date = new Paragraph(DateTime.Today.ToString("MMM dd, yyyy"), dateFont);
        date.Alignment = Element.ALIGN_CENTER;
        doc.AddElement(date);

        //
        // Demographic table (person, company)
        //
        
        // create generic label and property fonts
        Font propertyLabelFont = new Font(exoMediumFont, propertyLabelFontSize, Font.BOLD, BaseColor.Black);
        // Stored in the static field rather than a local because AddExerciseRow reads it when the
        // results rows are built.
        propertyValueFont = new Font(exoMediumFont, propertyValueFontSize, Font.NORMAL, BaseColor.Black);

        // Two columns, left aligned at 60 percent of the cell width, with blank spacer rows
        // spanning both columns above and below the four label and value pairs.
        PdfPTable personTable = new PdfPTable(2);
        personTable.HorizontalAlignment = Element.ALIGN_LEFT;

        PdfPCell personCell = new PdfPCell(new Phrase(" ")) { Border = Rectangle.NO_BORDER, Colspan = 2 };
        personTable.AddCell(personCell);

        // set the width percentage for the entire table
        personTable.WidthPercentage = 60;

        personTable.AddCell(new PdfPCell(new Phrase(Loc["EMP ID"], propertyLabelFont)) { Border = Rectangle.NO_BORDER });
        personTable.AddCell(new PdfPCell(new Phrase(fitTest.PersonIdNumber, propertyValueFont)) { Border = Rectangle.NO_BORDER });

        personTable.AddCell(new PdfPCell(new Phrase(Loc["LAST NAME"], propertyLabelFont)) { Border = Rectangle.NO_BORDER });
        personTable.AddCell(new PdfPCell(new Phrase(fitTest.PersonLastName, propertyValueFont)) { Border = Rectangle.NO_BORDER });

        personTable.AddCell(new PdfPCell(new Phrase(Loc["FIRST NAME"], propertyLabelFont)) { Border = Rectangle.NO_BORDER });
        personTable.AddCell(new PdfPCell(new Phrase(fitTest.PersonFirstName, propertyValueFont)) { Border = Rectangle.NO_BORDER });

        personTable.AddCell(new PdfPCell(new Phrase(Loc["COMPANY"], propertyLabelFont)) { Border = Rectangle.NO_BORDER });
        personTable.AddCell(new PdfPCell(new Phrase(fitTest.CompanyName, propertyValueFont)) { Border = Rectangle.NO_BORDER });

        personCell = new PdfPCell(new Phrase(" ")) { Border = Rectangle.NO_BORDER, Colspan = 2 };
        personTable.AddCell(personCell);

        doc.AddElement(personTable);

        //
        // test table (result dates, device info
        //

        PdfPTable testTable = new PdfPTable(4);
        // Each row holds two label and value pairs, so TEST DATE sits beside DEVICE S/N and DUE
        // DATE starts the next row.
        testTable.WidthPercentage = 100;

        testTable.AddCell(new PdfPCell(new Phrase(Loc["TEST DATE"], propertyLabelFont)) { Border = Rectangle.NO_BORDER });
        testTable.AddCell(new PdfPCell(new Phrase(fitTest.ExamDate.ToString("MMM dd, yyyy HH:mm tt"), propertyValueFont))  { Border = Rectangle.NO_BORDER });

        testTable.AddCell(new PdfPCell(new Phrase(Loc["DEVICE S/N"], propertyLabelFont))  { Border = Rectangle.NO_BORDER });
        testTable.AddCell(new PdfPCell(new Phrase(fitTest.DeviceSerialNumber, propertyValueFont)) { Border = Rectangle.NO_BORDER });

        testTable.AddCell(new PdfPCell(new Phrase(Loc["DUE DATE"], propertyLabelFont)) { Border = Rectangle.NO_BORDER });
        testTable.AddCell(new PdfPCell(new Phrase(fitTest.DueDate.ToString("MMM dd, yyyy"), propertyValueFont)) { Border = Rectangle.NO_BORDER });

        testTable.AddCell(new PdfPCell(new Phrase(" ")) { Border = Rectangle.NO_BORDER, Colspan = 4 });

        testTable.AddCell(new PdfPCell(new Phrase(" ")) { Border = Rectangle.NO_BORDER, Colspan = 4 });

        doc.AddElement(testTable);

        //
        // respirator and settings table
        //

        PdfPTable respiratorTable = new PdfPTable(4);
        respiratorTable.WidthPercentage = 100;

        // Pairs read across: RESPIRATOR beside PROTOCOL and MANUFACTURER beside PASS LEVEL. The
        // blank two-column spacers take the right half of a row where no second pair follows.
        respiratorTable.AddCell(new PdfPCell(new Phrase(Loc["RESPIRATOR"], propertyLabelFont)) { Border = Rectangle.NO_BORDER });
        respiratorTable.AddCell(new PdfPCell(new Phrase(fitTest.RespiratorManufacturerName + " " + fitTest.RespiratorModel, propertyValueFont)) { Border = Rectangle.NO_BORDER });

        respiratorTable.AddCell(new PdfPCell(new Phrase("PROTOCOL", propertyLabelFont)) { Border = Rectangle.NO_BORDER });
        respiratorTable.AddCell(new PdfPCell(new Phrase(fitTest.ProtocolName, propertyValueFont)) { Border = Rectangle.NO_BORDER });

        respiratorTable.AddCell(new PdfPCell(new Phrase(Loc["MANUFACTURER"], propertyLabelFont)) { Border = Rectangle.NO_BORDER, HorizontalAlignment = Element.ALIGN_LEFT });
        respiratorTable.AddCell(new PdfPCell(new Phrase(fitTest.RespiratorManufacturerName, propertyValueFont)) { Border = Rectangle.NO_BORDER });

        respiratorTable.AddCell(new PdfPCell(new Phrase(Loc["PASS LEVEL"], propertyLabelFont)) { Border = Rectangle.NO_BORDER });
        respiratorTable.AddCell(new PdfPCell(new Phrase(fitTest.RespiratorFitFactorPassLevel.ToString(), propertyValueFont)) { Border = Rectangle.NO_BORDER });

        respiratorTable.AddCell(new PdfPCell(new Phrase(Loc["MODEL"], propertyLabelFont)) { Border = Rectangle.NO_BORDER });
        respiratorTable.AddCell(new PdfPCell(new Phrase(fitTest.RespiratorModel, propertyValueFont)) { Border = Rectangle.NO_BORDER });

        respiratorTable.AddCell(new PdfPCell(new Phrase(" ")) { Border = Rectangle.NO_BORDER, Colspan = 2 });

        respiratorTable.AddCell(new PdfPCell(new Phrase(Loc["MASK STYLE"], propertyLabelFont)) { Border = Rectangle.NO_BORDER });
        respiratorTable.AddCell(new PdfPCell(new Phrase(fitTest.RespiratorStyle, propertyValueFont)) { Border = Rectangle.NO_BORDER });

        respiratorTable.AddCell(new PdfPCell(new Phrase(Loc["APPROVAL"], propertyLabelFont)) { Border = Rectangle.NO_BORDER });
        respiratorTable.AddCell(new PdfPCell(new Phrase(fitTest.RespiratorApprovalNIOSH, propertyValueFont)) { Border = Rectangle.NO_BORDER });

        respiratorTable.AddCell(new PdfPCell(new Phrase(Loc["MASK SIZE"], propertyLabelFont)) { Border = Rectangle.NO_BORDER });
        respiratorTable.AddCell(new PdfPCell(new Phrase(fitTest.MaskSize, propertyValueFont)) { Border = Rectangle.NO_BORDER });

        respiratorTable.AddCell(new PdfPCell(new Phrase(" ")) { Border = Rectangle.NO_BORDER, Colspan = 2 });

        // Each optional comfort pair is added only when its value is present and takes half a row,
        // so the positions of every cell after it depend on how many of the three pairs appear.
        if (fitTest.ComfortScore != null)
        {
            respiratorTable.AddCell(new PdfPCell(new Phrase(Loc["COMFORT SCORE"], propertyLabelFont)) { Border = Rectangle.NO_BORDER });
            respiratorTable.AddCell(new PdfPCell(new Phrase(ComfortScoreToString(fitTest.ComfortScore), propertyValueFont)) { Border = Rectangle.NO_BORDER });
        }

        if (fitTest.ComfortCompetency != null)
        {
            respiratorTable.AddCell(new PdfPCell(new Phrase(Loc["USER COMPETENCY"], propertyLabelFont)) { Border = Rectangle.NO_BORDER });
            respiratorTable.AddCell(new PdfPCell(new Phrase(ComfortCompetencyToString(fitTest.ComfortCompetency), propertyValueFont)) { Border = Rectangle.NO_BORDER });
        }

        if (fitTest.ComfortValidation != null)
        {
            respiratorTable.AddCell(new PdfPCell(new Phrase(Loc["COMFORT VALIDATION"], propertyLabelFont)) { Border = Rectangle.NO_BORDER });
            respiratorTable.AddCell(new PdfPCell(new Phrase(ComfortValidationToString(fitTest.ComfortValidation), propertyValueFont)) { Border = Rectangle.NO_BORDER });
        }

        respiratorTable.AddCell(new PdfPCell(new Phrase(" ")) { Border = Rectangle.NO_BORDER, Colspan = 2 });

        respiratorTable.AddCell(new PdfPCell(new Phrase(Loc["NOTES"], propertyLabelFont)) { Border = Rectangle.NO_BORDER });
        respiratorTable.AddCell(new PdfPCell(new Phrase(fitTest.Notes, propertyValueFont)) { Border = Rectangle.NO_BORDER, Colspan = 3 });

        respiratorTable.AddCell(new PdfPCell(new Phrase(" ")) { Border = Rectangle.NO_BORDER, Colspan = 4});

        doc.AddElement(respiratorTable);

        //
        // test results
        //

        PdfPTable resultsTable = new PdfPTable(4);
        // A four-column table: exercise name, duration, fit factor and pass flag, under one row of
        // underlined headers.
        resultsTable.HorizontalAlignment = Element.ALIGN_CENTER;
        resultsTable.HeaderRows = 2;
        resultsTable.WidthPercentage = 100;

        Font resultsHeaderFont = new Font(exoMediumFont, 8, Font.BOLD | Font.UNDERLINE, BaseColor.Black);

        resultsTable.AddCell(new PdfPCell(new Phrase(Loc["EXERCISE"], resultsHeaderFont)) { Border = Rectangle.NO_BORDER });
        resultsTable.AddCell(new PdfPCell(new Phrase(Loc["DURATION"], resultsHeaderFont)) { Border = Rectangle.NO_BORDER });
        resultsTable.AddCell(new PdfPCell(new Phrase(Loc["FIT FACTOR"], resultsHeaderFont)) { Border = Rectangle.NO_BORDER });
        resultsTable.AddCell(new PdfPCell(new Phrase(Loc["PASS"], resultsHeaderFont)) { Border = Rectangle.NO_BORDER });

        // Exercises print in protocol order whatever their order in the list, and a null entry
        // adds no cells.
        foreach (FitTestReportExercise exercise in fitTest.Exercises.OrderBy(x => x.ProtocolExerciseOrder))
        {
            AddExerciseRow(resultsTable, fitTest, exercise);
        }

        // create overall protocol result row
        PdfPCell overallLabelCell = new PdfPCell(new Phrase(" "));
        overallLabelCell.Colspan = 4;
        overallLabelCell.Border = Rectangle.NO_BORDER;
        resultsTable.AddCell(overallLabelCell);

        PdfPCell overallResultLabelCell = new PdfPCell(new Phrase(Loc["OVERALL FF"], propertyValueFont));
        overallResultLabelCell.Colspan = 2;
        overallResultLabelCell.Border = Rectangle.NO_BORDER;
        overallResultLabelCell.HorizontalAlignment = Element.ALIGN_LEFT;
        resultsTable.AddCell(overallResultLabelCell);

        resultsTable.AddCell(new PdfPCell(new Phrase(FitFactorToNormalizedString(fitTest.OverallFitFactor, fitTest.N95Enabled), propertyValueFont)) { Border = Rectangle.NO_BORDER });
        // The pass check needs the value to be strictly greater, so an overall 100 against a pass
        // level of 100 prints N. It compares the raw value, not the normalized text.
        resultsTable.AddCell(new PdfPCell(new Phrase(fitTest.OverallFitFactor > fitTest.RespiratorFitFactorPassLevel ? "Y" : "N", propertyValueFont)) { Border = Rectangle.NO_BORDER });

        doc.AddElement(resultsTable);

        //
        // footer 
        //

        PdfPTable footerTable = new PdfPTable(4);
        footerTable.WidthPercentage = 100;

        // create operator signature and date lines
        if (showOperatorSignature == true)
        {
            // A blank row across all four columns separates the signature block from the results
            // above.
            footerTable.AddCell(new PdfPCell(new Phrase("  ")) { Border = Rectangle.NO_BORDER, Colspan = 4});

            footerTable.AddCell(new PdfPCell(new Phrase(Loc["FIT TEST OPERATOR"], propertyValueFont)) { Border = Rectangle.NO_BORDER, HorizontalAlignment = Element.ALIGN_RIGHT });
            if (operatorSignature != null)
            {
                Image jpg = Image.GetInstance(operatorSignature);

                // The true flag scales the signature image to fit the cell, so a large image
                // shrinks to the column width instead of being drawn at its own size.
                footerTable.AddCell(new PdfPCell(jpg, true) { Border = Rectangle.NO_BORDER, VerticalAlignment = Element.ALIGN_TOP, HorizontalAlignment = Element.ALIGN_RIGHT });
            }
            else
            {
                footerTable.AddCell(new PdfPCell(new Phrase("__________________")) { Border = Rectangle.NO_BORDER });
            }
            footerTable.AddCell(new PdfPCell(new Phrase(Loc["DATE"], propertyValueFont)) { Border = Rectangle.NO_BORDER, HorizontalAlignment = Element.ALIGN_RIGHT });
            footerTable.AddCell(new PdfPCell(new Phrase("__________________")) { Border = Rectangle.NO_BORDER });

            footerTable.AddCell(new PdfPCell(new Phrase("  ")) { Border = Rectangle.NO_BORDER });
            // The second row puts the operator name under the signature column, and the two
            // trailing blanks fill the row out to four cells.
            footerTable.AddCell(new PdfPCell(new Phrase(fitTest.OperatorName, propertyValueFont)) { Border = Rectangle.NO_BORDER, VerticalAlignment = Element.ALIGN_TOP, HorizontalAlignment = Element.ALIGN_CENTER });
            footerTable.AddCell(new PdfPCell(new Phrase(" ")) { Border = Rectangle.NO_BORDER });
            footerTable.AddCell(new PdfPCell(new Phrase(" ")) { Border = Rectangle.NO_BORDER });
        }

        // create person signature and date lines
        if (showEmployeeSignature == true)
        {
            // Uses the same layout as the operator block, with the person's name from the fit test
            // printed under the signature.
            footerTable.AddCell(new PdfPCell(new Phrase("  ")) { Border = Rectangle.NO_BORDER, Colspan = 4 });

            footerTable.AddCell(new PdfPCell(new Phrase(Loc["NAME"], propertyValueFont)) { Border = Rectangle.NO_BORDER, HorizontalAlignment = Element.ALIGN_RIGHT });
            if (personSignature != null)
            {
                Image jpg = Image.GetInstance(personSignature);

                footerTable.AddCell(new PdfPCell(jpg, true) { Border = Rectangle.NO_BORDER, VerticalAlignment = Element.ALIGN_TOP, HorizontalAlignment = Element.ALIGN_RIGHT });

            }
            else
            {
                footerTable.AddCell(new PdfPCell(new Phrase("__________________")) { Border = Rectangle.NO_BORDER });
            }
            footerTable.AddCell(new PdfPCell(new Phrase(Loc["DATE"], propertyValueFont)) { Border = Rectangle.NO_BORDER, HorizontalAlignment = Element.ALIGN_RIGHT });
            footerTable.AddCell(new PdfPCell(new Phrase("__________________")) { Border = Rectangle.NO_BORDER });

            footerTable.AddCell(new PdfPCell(new Phrase("  ")) { Border = Rectangle.NO_BORDER });
            footerTable.AddCell(new PdfPCell(new Phrase(fitTest.PersonFirstName + " " + fitTest.PersonLastName, propertyValueFont)) { Border = Rectangle.NO_BORDER, VerticalAlignment = Element.ALIGN_TOP, HorizontalAlignment = Element.ALIGN_CENTER });
            footerTable.AddCell(new PdfPCell(new Phrase("  ")) { Border = Rectangle.NO_BORDER });
            footerTable.AddCell(new PdfPCell(new Phrase("  ")) { Border = Rectangle.NO_BORDER });
        }

        doc.AddElement(footerTable);

        return doc;
    }

    /// <summary>
    /// Adds one four-cell row: the title-cased exercise name, the duration with an s suffix (30
    /// becomes 30s), the normalized fit factor and the stored Pass flag as Y or N. It reads the
    /// static propertyValueFont, so it must run after the report builder has set that font.
    /// </summary>
    private static void AddExerciseRow(PdfPTable table, FitTestReportModel fitTest, FitTestReportExercise Exercise)
    {
        // Uses en-US casing so the result does not depend on the server culture. ToTitleCase turns
        // normal breathing into Normal Breathing but leaves words already written in all capitals
        // unchanged.
        TextInfo textInfo = new System.Globalization.CultureInfo("en-US", false).TextInfo;

        if (Exercise != null)
        {
            table.AddCell(new PdfPCell(new Phrase(textInfo.ToTitleCase(Exercise.ProtocolExerciseName), propertyValueFont)) { Border = Rectangle.NO_BORDER });
            table.AddCell(new PdfPCell(new Phrase($"{Exercise.DurationSeconds}s", propertyValueFont)) { Border = Rectangle.NO_BORDER });
            table.AddCell(new PdfPCell(new Phrase(FitFactorToNormalizedString(Exercise.FitFactor, fitTest.N95Enabled), propertyValueFont)) { Border = Rectangle.NO_BORDER });
            table.AddCell(new PdfPCell(new Phrase(Exercise.Pass ? "Y" : "N", propertyValueFont)) { Border = Rectangle.NO_BORDER });
        }
    }

    /// <summary>
    /// Loads an Exo font file as an embedded CP1252 font. The first path is relative to the process
    /// working directory. On an IOException the error is logged and the path under the application
    /// base directory is tried, and a failure there propagates to the caller.
    /// </summary>
    private static BaseFont getFont(string fontName)
    {
        string path = "Resources/exo/font/" + fontName;

        try
        {
            return BaseFont.CreateFont(path, BaseFont.CP1252, true);
        }
        catch (IOException e)
        {
            logger.Error(e, e.Message);
            path = @"wwwroot/_content/BlazorSharedUI/css/exo/font/"  + fontName;
            return BaseFont.CreateFont(AppDomain.CurrentDomain.BaseDirectory + path, BaseFont.CP1252, true);
        }
    }

    /// <summary>
    /// Converts a fit factor into report text. Values at or above Infinity carry an encoded excess:
    /// 100,000,149.5 has an excess of 150 and prints &gt;150. Values below the threshold round half
    /// away from zero, so 42.5 prints 43 and 42.4 prints 42. With n95 set, a value over 200 prints
    /// &gt;200 in either branch, while exactly 200 below the threshold prints 200.
    /// </summary>
    public static string FitFactorToNormalizedString(double fitFactor, bool n95)
    {
        string returnValue = "";

        if (fitFactor >= Infinity)
        {
            // support new value sent by the device when ff is infinite
            if (fitFactor == long.MaxValue)
            {
                returnValue = "999999";
            }
            // support local storage of infinity
            else if (fitFactor == Infinity)
            {
                returnValue = "999999";
            }
            // support old and new calculated infinite values
            else if (fitFactor - Infinity <= 0)
            {
                returnValue = "999999";
            }
            // support n95 flag and throw back normalized value in the reports
            else if (n95 == true && fitFactor - Infinity > 200)
            {
                // The excess is the part above Infinity; with n95 set, an excess of 250 prints
                // >200.
                returnValue = ">200";
            }
            // return normal calculated results back for ff modes or those n95 results less than 200
            else
            {
                // The "0" format rounds the excess to a whole number, so an excess of 150.4 prints
                // >150.
                returnValue = ">" + (fitFactor - Infinity).ToString("0");
            }
        }
        else
        {
            if (n95 == true && fitFactor > 200)
            {
                returnValue = ">200";
            }
            else
            {
                // The rounding happens before the cast to int. Positive values below the threshold
                // fit in an int because the threshold is under 100 million.
                returnValue = ((int)Math.Round(fitFactor, MidpointRounding.AwayFromZero)).ToString();
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Maps each comfort score to its numbered label. NotRecorded gets its own text, while null and
    /// any value outside the listed members give N/A.
    /// </summary>
    public static string ComfortScoreToString(ComfortScore? comfortScore)
    {
        if (comfortScore != null)
        {
            switch (comfortScore)
            {
                case ComfortScore.NoIssue:
                    return "0 - No Issue";

                case ComfortScore.SlightDiscomfort:
                    return "1 - Slight Discomfort";

                case ComfortScore.Discomfort:
                    return "2 - Discomfort";

                case ComfortScore.UnacceptableDiscomfort:
                    return "3 - Unacceptable Discomfort";

                  case ComfortScore.NotRecorded:
                    return "Not Recorded";

                  default:
                    return "N/A";
            }
        }

        return "N/A";
    }

    /// <summary>
    /// Maps user competency the same way: Yes, No and Not Recorded, with null and any unlisted
    /// value giving N/A.
    /// </summary>
    public static string ComfortCompetencyToString(ComfortCompetency? comfortCompetency)
    {
        if (comfortCompetency != null)
        {
            switch (comfortCompetency)
            {
                case ComfortCompetency.No:
                    return "No";

                case ComfortCompetency.Yes:
                    return "Yes";

                case ComfortCompetency.NotRecorded:
                    return "Not Recorded";

                default:
                    return "N/A";
            }
        }

        return "N/A";
    }

    /// <summary>
    /// Maps comfort validation the same way as competency, with null and any unlisted value giving
    /// N/A.
    /// </summary>
    public static string ComfortValidationToString(ComfortValidation? comfortValidation)
    {
        if (comfortValidation != null)
        {
            switch (comfortValidation)
            {
                case ComfortValidation.No:
                    return "No";

                case ComfortValidation.Yes:
                    return "Yes";

                case ComfortValidation.NotRecorded:
                    return "Not Recorded";

                default:
                    return "N/A";
            }
        }

        return "N/A";
    }
}
