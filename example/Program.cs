/*
 * Reads a start date, an end date and a conference-resources flag from the command line, sets the
 * active venue's currency symbol, builds the contact report and the pay-percentage report, and
 * prints each as plain text. Each printout is the title, then for every section one line of column
 * headers and one line of cell texts per row, with the values joined by a vertical bar.
 */
using System;
using System.Linq;
using SdlReports.Reservations;
using SdlUtils;
using SdlUtils.Structs;

namespace Example
{
    /// <summary>
    /// Builds both reports for the dates given and prints them as text.
    /// Usage: Example.exe START END INCLUDE_CONFERENCE_RESOURCES, e.g. 2026-03-01 2026-03-31 true
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // Parse uses the current culture, and args must hold at least three entries; a missing
            // or malformed argument throws before any report is built.
            DateTime startDate = DateTime.Parse(args[0]);
            DateTime endDate = DateTime.Parse(args[1]);
            bool includeConferenceResources = bool.Parse(args[2]);
            // The venue is set before either report is built; the pay-percentage tests set the
            // same symbol and expect amounts written with it.
            SdlCache.ActiveVenue = new Venue { CurrencySymbol = "$" };

            Print(new ReservationContact().ReservationContactReport(startDate, endDate));
            Print(new ReservationByPayPercentage().ReservationByPayPercentageReport(startDate, endDate, includeConferenceResources));
        }

        private static void Print(Report report)
        {
            Console.WriteLine("== " + report.Title);
            foreach (Report.Section section in report.Sections)
            {
                // Visible is not consulted here, so hidden columns are printed too.
                Console.WriteLine(string.Join(" | ", section.Columns.Select(column => column.Header)));
                foreach (Report.Row row in section.Rows)
                {
                    Console.WriteLine(string.Join(" | ", row.Cells.Select(cell => cell.Text)));
                }
            }
            Console.WriteLine();
        }
    }
}
