/*
 * Builds a landscape PDF summary of temperature-logger reports with MigraDoc and saves it to disk.
 * CreatePdfReport calls CreateDocument, which first turns the parsed per-logger data into sorted
 * rows through Get30DtrReportDataAsList. It then lays out a footer, a logo, a date-range table and
 * a totals and percentages table on the first page. After page breaks it adds the 30 DTR table and
 * then the manual-report table; for each, a Create method fixes the columns and an Add header
 * method adds the heading row, and one row is appended per report. The AddDataRow overloads fill
 * the two-cell and three-cell rows of the summary tables, and nothing is kept between calls.
 */
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PogoLITE.Models;
using PogoLITE.Models.Processing.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MigraDocCore.Rendering;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;
using PogoLITE.Models.Processing.Common.Report.Normalized;
using PogoLT.Models.App;

namespace PogoLITE.Helpers
{
    class PdfHelper
    {
        /// <summary>
        /// Builds the document, renders it and writes it to reportFileName with ".pdf" appended, so
        /// passing "weekly" writes "weekly.pdf", resolved against the current directory unless the
        /// name carries a folder. The half-second delay is the only awaited step, and building,
        /// rendering and saving run synchronously after it. The returned task therefore completes
        /// only once the file is written.
        /// </summary>
        public static async Task CreatePdfReport(string reportFileName, SummaryReportStats srd, Models.Parsing.ParsedReportsData prd, ProductInfo productInfo)
        {
          await Task.Delay(500);

            Document document = CreateDocument(srd, prd,productInfo);
            // Colours in the rendered output are written as CMYK rather than RGB.
            document.UseCmykColor = true;
            const bool unicode = false;
            // The false argument selects the renderer's non-Unicode text encoding.
            PdfDocumentRenderer pdfRenderer = new PdfDocumentRenderer(unicode) { Document = document };
            reportFileName += ".pdf";
            // The pages are produced by this call, so it has to run before PdfDocument is saved.
            pdfRenderer.RenderDocument();

            pdfRenderer.PdfDocument.Save(reportFileName);
        }

        /// <summary>
        /// Turns each parsed report into one flat row. The alarm count comes from the overall
        /// stats, keyed by logical serial number; the percentages are rounded and the facility and
        /// refrigerator details are copied, with null text replaced by an empty string. Rows are
        /// sorted by alarm count descending, then by safe-time percent descending. For example, (2
        /// alarms, 80), (5, 90) and (2, 95) come out as (5, 90), (2, 95), (2, 80).
        /// </summary>
        private static List<FinalReportData30Dtr> Get30DtrReportDataAsList(Models.Parsing.ParsedReportsData prd)
        {
            List<FinalReportData30Dtr> fr = new List<FinalReportData30Dtr>();

            foreach (var row in prd.ReportData)
            {
                
                FinalReportData30Dtr reportRow = new FinalReportData30Dtr();
                // The logical serial defaults to an empty string because it is used as a
                // dictionary key below, and looking up a null key in a Dictionary throws.
                var serial = row.Value.Serial ?? "";
                var logicalSerialNumber = row.Value.LogicalSerialNumber ?? "";

                // A logger with no entry in LoggersWithAlarms leaves alarmcount at 0 instead of
                // failing, so loggers without alarms still get a row. The lookup uses the logical
                // serial, while the table later shows Serial.
                prd.OverallReportStats.LoggersWithAlarms.TryGetValue(logicalSerialNumber, out int alarmcount);

                reportRow.Serial = serial;
                reportRow.AlarmCount = alarmcount;
                
                // Math.Round to two decimals uses the default round-to-even rule at exact
                // midpoints.
                reportRow.AlarmTimePercent = Math.Round(row.Value.Processed.AlarmStats.Percentages.Alarm, 2);
                reportRow.ExcursionTimePercent = Math.Round(row.Value.Processed.AlarmStats.Percentages.OutOfSpecButNotAlarming, 2);
                reportRow.SafeTimePercent = Math.Round(row.Value.Processed.AlarmStats.Percentages.InSpec, 2);
                reportRow.DataErrorPercent = Math.Round(row.Value.Processed.AlarmStats.Percentages.DataError, 2);
                reportRow.Facility = row.Value.ReportMetaData.Facility.Name ?? "";
                reportRow.LgaSubcountry = row.Value.ReportMetaData.Facility.District ?? "";
                reportRow.State = row.Value.ReportMetaData.Facility.State ?? "";
                reportRow.CceMfg = row.Value.ReportMetaData.Refrigerator.Manufacturer ?? "";
                reportRow.CceModel = row.Value.ReportMetaData.Refrigerator.Model ?? "";
                reportRow.GpsLocation = row.Value.ReportMetaData.getGpsCoordinates();
                reportRow.Contact = row.Value.ReportMetaData.Facility.ManagerName ?? "";
                reportRow.PhoneEmail = row.Value.ReportMetaData.Facility.ManagerPhone ?? "";
                reportRow.Notes = row.Value.ReportMetaData.Notes ?? "";

                fr.Add(reportRow);
            }
            return fr
            .OrderByDescending(o => o.AlarmCount)
            .ThenByDescending(o => o.SafeTimePercent)
            .ToList();
         

        }

        /// <summary>
        /// Assembles the whole document in reading order: footer, logo, summary tables and a
        /// closing line on the first page, then the 30 DTR table and the manual-report table, each
        /// after a page break. Everything goes into one section, so the landscape setting and the
        /// footer apply to every page.
        /// </summary>
        private static Document CreateDocument(SummaryReportStats srd, Models.Parsing.ParsedReportsData prd, ProductInfo productInfo)
        {
            // Rows are built and sorted before any layout, so the 30 DTR table later only has to
            // walk this list.
            var reportData = Get30DtrReportDataAsList(prd);


            // Create a new MigraDoc document
            Document document = new Document();
            // Changing the Normal style sets the default font for all text that does not override
            // it.
            document.Styles["Normal"].Font.Name = "DejaVu Sans";
          


            Section section = document.AddSection();
            section.PageSetup.Orientation = Orientation.Landscape;
            // The logo is loaded from an Assets folder under the application's base directory, not
            // from the current working directory.
            var imagePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "pogoLT-desktop-red.png");



            // The same creation-date text appears both in the footer and in the header lines
            // below.
            var dt = srd.ReportDisplayFriendly.ReportCreationDate;



            #region Footer
            ////////////////////footer
            Paragraph paragraph2 = new Paragraph();
            // The page and page-count fields are filled in at render time, so each footer reads
            // like "3 of 7 | ...".
            paragraph2.AddPageField();
            paragraph2.AddText(" of ");
            paragraph2.AddNumPagesField();
            paragraph2.AddText(" | ");
            paragraph2.AddText(prd.SearchCriteria.EmailAddress);
            paragraph2.AddText(" | ");
            paragraph2.AddText("Created: " + dt);

            paragraph2.AddText(" | ");

            paragraph2.AddText( productInfo.DisplayVersion);


            section.Footers.Primary.Add(paragraph2);
            // A clone is added because a MigraDoc object belongs to a single parent, so the
            // even-page footer needs its own copy of the paragraph.
            section.Footers.EvenPage.Add(paragraph2.Clone());
            ////////////////////endfooter
            #endregion
           ///////////////////////////////image///////////////////////
            Paragraph paragraph = section.AddParagraph();
            paragraph.Format.SpaceBefore = ".5cm";
            var img = paragraph.AddImage(imagePath);
            img.LockAspectRatio = true;
            // The image is placed relative to the current line vertically and to the page margin
            // horizontally, then pinned top and right, so it sits at the right edge. Through
            // wrapping lets the following text flow over its area instead of being pushed aside.
            img.RelativeVertical = RelativeVertical.Line;
            img.RelativeHorizontal = RelativeHorizontal.Margin;
            img.Top = ShapePosition.Top;
            img.Left = ShapePosition.Right;
            img.WrapFormat.Style = WrapStyle.Through;
            paragraph.Format.Alignment = ParagraphAlignment.Right;
            //////////////////////////////endimage/////////////////////

            paragraph.AddLineBreak();
            // Two line breaks leave vertical space after the logo before the header lines.
            paragraph.AddLineBreak();


            // Add a paragraph with some text and a line break
            Paragraph paragraph3 = section.AddParagraph();
            paragraph3.AddText("Date created: " + dt);
            paragraph3.AddLineBreak();
            paragraph3.AddText("Source: " + prd.SearchCriteria.EmailAddress);
            paragraph3.AddLineBreak();
            paragraph3.AddLineBreak();
          

            // The date-range table has three columns totalling 16 cm: label, From and To.
            Table table = section.AddTable();
            table.Style = "Table";
            table.Borders.Color = Colors.Black;
            table.Borders.Width = 0.25;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Rows.LeftIndent = 0;

            Column column = table.AddColumn("6cm");
            column.Format.Alignment = ParagraphAlignment.Left;

            column = table.AddColumn("5cm");
            column.Format.Alignment = ParagraphAlignment.Right;

            column = table.AddColumn("5cm");
            column.Format.Alignment = ParagraphAlignment.Right;



            Row row = table.AddRow();
            // HeadingFormat makes MigraDoc repeat this row at the top of the table if the table
            // continues onto another page.
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Left;
            row.Format.Font.Bold = true;
            row.Shading.Color = Colors.Gray;
            row.Cells[0].AddParagraph("Date Ranges");
            row.Cells[1].AddParagraph("From");
            row.Cells[2].AddParagraph("To");
            AddDataRow(table, "Requested", srd.ReportDisplayFriendly.StartDateRangeRequested,srd.ReportDisplayFriendly.EndDateRangeRequested);
            // When no reports were received, the Received row is still added with empty cells, so
            // the table always has both rows.
            if (srd.TotalNumberReportsReceived > 0)
            {
                AddDataRow(table, "Received", srd.ReportDisplayFriendly.StartDateRangeReceived, srd.ReportDisplayFriendly.EndDateRangeReceived);
                
            }
            else
            {
                AddDataRow(table, "Received", "", "");

            }

            // A borderless empty row adds spacing between this table and the next.
            Row row2 = table.AddRow();
            row2.Borders.Visible = false;



            Table table2 = section.AddTable();
            table2.Style = "Table";
            table2.Borders.Color = Colors.Black;
            table2.Borders.Width = 0.25;
            table2.Borders.Left.Width = 0.5;
            table2.Borders.Right.Width = 0.5;
            table2.Rows.LeftIndent = 0;

            // The columns total 16 cm, the same width as the date-range table above, so the two
            // tables line up.
            column = table2.AddColumn("12cm");
            column.Format.Alignment = ParagraphAlignment.Left;

            column = table2.AddColumn("4cm");
            column.Format.Alignment = ParagraphAlignment.Right;



            Row row3 = table2.AddRow();
            row3.HeadingFormat = true;
            row3.Format.Alignment = ParagraphAlignment.Left;
            row3.Format.Font.Bold = true;
            row3.Shading.Color = Colors.Gray;
            row3.Cells[0].AddParagraph("Reporting Performance");
            row3.Cells[1].AddParagraph("Totals");
            // The received and manual report counts are enumerated from the parsed data's UID
            // collections, while the other totals come precomputed from the summary stats.
            AddDataRow(table2, "Number of reports received", prd.OverallReportStats.TotalReportUids.Count().ToString());
            AddDataRow(table2, "Number of reports with 30DTR data", srd.TotalNumberReports30DTR.ToString());
            AddDataRow(table2, "Number of unique loggers", srd.TotalNumberUniqueLoggers.ToString());
            AddDataRow(table2, "Number of unique loggers with alarms", srd.TotalNumberUniqueLoggersWithAlarms.ToString());

            AddDataRow(table2, "Number of manual reports (no 30DTR data)", prd.OverallReportStats.ManualReportUids.Count().ToString());



            // Another borderless empty row separates the totals block from the percentages block
            // inside the same table.
            Row row4 = table2.AddRow();
            row4.Borders.Visible = false;

            Row row5 = table2.AddRow();
            row5.HeadingFormat = true;
            row5.Format.Alignment = ParagraphAlignment.Left;
            row5.Format.Font.Bold = true;
            row5.Shading.Color = Colors.Gray;
            row5.Cells[0].AddParagraph("Temperature Performance");
            row5.Cells[1].AddParagraph("Percentages");
            // The % custom format multiplies by 100 before appending the sign, so a value of 0.953
            // prints as "95.3%".
            AddDataRow(table2, "Safe time", (srd.InSpecTimePercentRounded * 100d / 100d).ToString("##0.0%"));
            AddDataRow(table2, "Excursion (Alarm State)", (srd.AlarmPercentRounded * 100d / 100d).ToString("##0.0%"));
            AddDataRow(table2, "Excursion (No Alarms)", (srd.OutOfSpecButNotAlarmingPercentRounded * 100d / 100d).ToString("##0.0%"));
            AddDataRow(table2, "Data error", (srd.DataErrorPercentRounded * 100d / 100d).ToString("##0.0%"));

            Paragraph paragraph5 = section.AddParagraph();
            paragraph5.AddLineBreak();
            paragraph5.AddText("Report generated by " + productInfo.DisplayVersion + ". Find out more at www.coldchain-reports.example ");


            //new page
            section.AddPageBreak();


            #region 30DtrReports

            // Add a paragraph with some text and a line break
            Paragraph paragraph4 = section.AddParagraph();
            paragraph4.AddText("30 DTR Reports");
            paragraph4.Format.SpaceBefore = ".5cm";
            paragraph4.Format.SpaceAfter = ".5cm";
            paragraph4.AddLineBreak();


            ////////////////////////// begin tabledatacontent//////////////////////
            var tableData = CreateNew30DtrReportTable(section);


            // The header is added before the data loop so it is the first row and, through
            // HeadingFormat, repeats on each page of the table.
            Add30DtrReportDataHeader(tableData);



            // Adds one row per logger in the sorted order. Cell indexes 0 to 10 must match the
            // eleven columns and the headings, in the same order.
            foreach (var reportRow in reportData)
            {



                Row dataRow = tableData.AddRow(); ;
                dataRow.Borders.Visible = true;

                dataRow.Format.Font.Bold = false;
                dataRow.Borders.Visible = true;



                dataRow.Cells[0].VerticalAlignment = VerticalAlignment.Top;

                dataRow.Cells[0].AddParagraph(reportRow.AlarmCount.ToString());
                // The percentages are printed with plain ToString, so they carry no % sign and use
                // the current culture's decimal separator.
                dataRow.Cells[1].AddParagraph(reportRow.AlarmTimePercent.ToString());
                dataRow.Cells[2].AddParagraph(reportRow.ExcursionTimePercent.ToString());
                dataRow.Cells[3].AddParagraph(reportRow.SafeTimePercent.ToString());
                dataRow.Cells[4].AddParagraph(reportRow.DataErrorPercent.ToString());
                dataRow.Cells[5].AddParagraph(reportRow.CceModel.ToString());
                dataRow.Cells[6].AddParagraph(reportRow.Facility.ToString());
                dataRow.Cells[7].AddParagraph(reportRow.Contact.ToString());
                dataRow.Cells[8].AddParagraph(reportRow.PhoneEmail.ToString());
                dataRow.Cells[9].AddParagraph(reportRow.Serial);
                dataRow.Cells[10].AddParagraph(reportRow.Notes.ToString());


            }
            //////////////////////////// endtabledatacontent//////////////////////

            #endregion

            //new page
            section.AddPageBreak();


            #region manual reports

            // Add a paragraph with some text and a line break
             paragraph4 = section.AddParagraph();
            paragraph4.Format.SpaceBefore = ".5cm";
            paragraph4.Format.SpaceAfter = ".5cm";
            paragraph4.AddText("Manual Reports");
            paragraph4.AddLineBreak();


            //////////////////////////// begin tabledatacontent manual reports//////////////////////
            var tableDataManual = CreateManualReportTable(section);
            AddManualReportDataHeader(tableDataManual);


            var reportDataManual = prd.ManualReportData;



            // Manual reports are listed unsorted, in ManualReportData's own enumeration order.
            // They get only facility and refrigerator details because they have no 30 DTR
            // percentages.
            foreach (var item in reportDataManual)
            {



                Row dataRowManual = tableDataManual.AddRow();
                dataRowManual.Borders.Visible = true;




                dataRowManual.Format.Font.Bold = false;
                dataRowManual.Borders.Visible = true;



                String working = null;
                // Working is upper-cased only when present, so "yes" shows as "YES", while null
                // leaves the cell empty.
                if (item.Value.ReportMetaData.Refrigerator.Working != null)
                {
                    working = item.Value.ReportMetaData.Refrigerator.Working.ToUpper();
                }
                dataRowManual.Cells[0].AddParagraph(working ?? "");
                dataRowManual.Cells[1].AddParagraph(item.Value.ReportMetaData.Refrigerator.Temperature ?? "");
                dataRowManual.Cells[2].AddParagraph(item.Value.ReportMetaData.Facility.District ?? "");
                dataRowManual.Cells[3].AddParagraph(item.Value.ReportMetaData.Facility.Name ?? "");
                dataRowManual.Cells[4].AddParagraph(item.Value.ReportMetaData.Facility.ManagerName ?? "");
                dataRowManual.Cells[5].AddParagraph(item.Value.ReportMetaData.Facility.ManagerPhone ?? "");
                dataRowManual.Cells[6].AddParagraph(item.Value.ReportMetaData.getGpsCoordinates());
                dataRowManual.Cells[7].AddParagraph(item.Value.ReportMetaData.Notes ?? "");


            }
            ////////////////////////// end tabledatacontent manual reports//////////////////////


            #endregion
            return document;
        }

        /// <summary>
        /// Creates the eleven-column 30 DTR table, with widths adding up to 25.5 cm. Each row added
        /// later gets one cell per column, so a column added or removed here must be matched in the
        /// header and in the data loop.
        /// </summary>
        private static Table CreateNew30DtrReportTable( Section section)
        {
            Table tableData = section.AddTable();
            tableData.Style = "Table";
            tableData.Borders.Color = Colors.Black;
            tableData.Borders.Width = 0.25;
            tableData.Borders.Left.Width = 0.5;
            tableData.Borders.Right.Width = 0.5;
            tableData.Rows.LeftIndent = 0;

            Column dataColumn = tableData.AddColumn("1.5cm");
            dataColumn.Format.Alignment = ParagraphAlignment.Left;

            dataColumn = tableData.AddColumn("1.5cm");
            dataColumn.Format.Alignment = ParagraphAlignment.Right;

            dataColumn = tableData.AddColumn("1.9cm");
            dataColumn.Format.Alignment = ParagraphAlignment.Left;

            dataColumn = tableData.AddColumn("1.5cm");
            dataColumn.Format.Alignment = ParagraphAlignment.Right;

            dataColumn = tableData.AddColumn("1.5cm");
            dataColumn.Format.Alignment = ParagraphAlignment.Left;

            dataColumn = tableData.AddColumn("2.5cm");
            dataColumn.Format.Alignment = ParagraphAlignment.Right;

            dataColumn = tableData.AddColumn("3.0cm");
            dataColumn.Format.Alignment = ParagraphAlignment.Left;


            dataColumn = tableData.AddColumn("3.8cm");
            dataColumn.Format.Alignment = ParagraphAlignment.Right;


            dataColumn = tableData.AddColumn("2.8cm");
            dataColumn.Format.Alignment = ParagraphAlignment.Right;

            dataColumn = tableData.AddColumn("3.0cm");
            dataColumn.Format.Alignment = ParagraphAlignment.Right;

            dataColumn = tableData.AddColumn("2.5cm");
            dataColumn.Format.Alignment = ParagraphAlignment.Right;

            return tableData;
        }

        /// <summary>
        /// Creates the eight-column manual-report table, also 25.5 cm wide in total, so it matches
        /// the 30 DTR table. The header and the data loop fill cells 0 to 7.
        /// </summary>
        private static Table CreateManualReportTable(Section section)
        {
            Table tableDataManual = section.AddTable();
            tableDataManual.Style = "Table";
            tableDataManual.Borders.Color = Colors.Black;
            tableDataManual.Borders.Width = 0.25;
            tableDataManual.Borders.Left.Width = 0.5;
            tableDataManual.Borders.Right.Width = 0.5;
            tableDataManual.Rows.LeftIndent = 0;

            Column dataColumnManual = tableDataManual.AddColumn("2cm");
            dataColumnManual.Format.Alignment = ParagraphAlignment.Left;

            dataColumnManual = tableDataManual.AddColumn("2.5cm");
            dataColumnManual.Format.Alignment = ParagraphAlignment.Right;

            dataColumnManual = tableDataManual.AddColumn("3cm");
            dataColumnManual.Format.Alignment = ParagraphAlignment.Right;

            dataColumnManual = tableDataManual.AddColumn("3.5cm");
            dataColumnManual.Format.Alignment = ParagraphAlignment.Right;





            dataColumnManual = tableDataManual.AddColumn("3.5cm");
            dataColumnManual.Format.Alignment = ParagraphAlignment.Right;

            dataColumnManual = tableDataManual.AddColumn("3.0cm");
            dataColumnManual.Format.Alignment = ParagraphAlignment.Left;


            dataColumnManual = tableDataManual.AddColumn("4.0cm");
            dataColumnManual.Format.Alignment = ParagraphAlignment.Right;


            dataColumnManual = tableDataManual.AddColumn("4cm");
            dataColumnManual.Format.Alignment = ParagraphAlignment.Left;

            return tableDataManual;
        }

        /// <summary>
        /// Adds the bold, grey, repeating heading row, with labels in the same cell order the data
        /// loop fills.
        /// </summary>
        private static void Add30DtrReportDataHeader(Table t)
        {
            Row tableDataRowHeader = t.AddRow();
            tableDataRowHeader.HeadingFormat = true;
            tableDataRowHeader.Format.Alignment = ParagraphAlignment.Left;
            tableDataRowHeader.Format.Font.Bold = true;
            tableDataRowHeader.Shading.Color = Colors.Gray;
            tableDataRowHeader.Cells[0].AddParagraph("Alarm Count");
            tableDataRowHeader.Cells[1].AddParagraph("Alarm Time %");
            tableDataRowHeader.Cells[2].AddParagraph("Excursion Time %");
            tableDataRowHeader.Cells[3].AddParagraph("Safe Time %");
            tableDataRowHeader.Cells[4].AddParagraph("Data Error %");
            tableDataRowHeader.Cells[5].AddParagraph("CCE Model");
            tableDataRowHeader.Cells[6].AddParagraph("Facility");
            tableDataRowHeader.Cells[7].AddParagraph("Health Facility Contact");
            tableDataRowHeader.Cells[8].AddParagraph("HFC Phone");
            tableDataRowHeader.Cells[9].AddParagraph("Logger Serial");
            tableDataRowHeader.Cells[10].AddParagraph("Notes");
        }


        /// <summary>
        /// Adds the heading row for the manual table. The first column shows the upper-cased
        /// Working value and the second the Temperature text.
        /// </summary>
        private static void AddManualReportDataHeader(Table t)
        {
            Row tableDataRowHeader = t.AddRow();
            tableDataRowHeader.HeadingFormat = true;
            tableDataRowHeader.Format.Alignment = ParagraphAlignment.Left;
            tableDataRowHeader.Format.Font.Bold = true;
            tableDataRowHeader.Shading.Color = Colors.Gray;
            tableDataRowHeader.Cells[0].AddParagraph("VX Chamber Cold");
            tableDataRowHeader.Cells[1].AddParagraph("Temperature");
            tableDataRowHeader.Cells[2].AddParagraph("LGA/Subcounty");
            tableDataRowHeader.Cells[3].AddParagraph("Facility");
            tableDataRowHeader.Cells[4].AddParagraph("Health Facility Contact");
            tableDataRowHeader.Cells[5].AddParagraph("HFC Phone");
            tableDataRowHeader.Cells[6].AddParagraph("GPS Location");
            tableDataRowHeader.Cells[7].AddParagraph("Notes");
        }

        /// <summary>
        /// Adds a plain bordered label and value row. It writes cells 0 and 1, so the table needs
        /// at least two columns.
        /// </summary>
        static void AddDataRow(Table t, String category, String value)
        {
            Row row = t.AddRow();
            row.Borders.Visible = true;
            row.Format.Font.Bold = false;
            row.Borders.Visible = true;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Top;
            row.Cells[0].AddParagraph(category);
            row.Cells[1].AddParagraph(value);
        }

        /// <summary>
        /// This three-cell variant is used by the date-range table, which therefore needs at least
        /// three columns. Empty strings produce blank cells rather than missing ones.
        /// </summary>
        static void AddDataRow(Table t, String category, String value1, String value2)
        {
            Row row = t.AddRow();
            row.Borders.Visible = true;
            row.Format.Font.Bold = false;
            row.Borders.Visible = true;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Top;

            row.Cells[0].AddParagraph(category);
            row.Cells[1].AddParagraph(value1);
            row.Cells[2].AddParagraph(value2);
        }
    }
}
