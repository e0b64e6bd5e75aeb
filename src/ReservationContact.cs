/*
 * Builds a report of active reservations whose stay overlaps a date range, together with the main
 * contact's details. ReservationContactReport sets up fourteen columns and fills them with rows
 * from ResContactReport, which runs one parameterised SQL query and turns each result row into
 * cells. Each row's cell order must match the column order, but it does not follow the SELECT
 * order, so cells are read from result positions by index. Query or mapping failures are logged,
 * not thrown, so the report may come back with fewer rows than expected or none.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using SdlUtils;
using SdlUtils.Structs;
using SBase;
using DatabaseHandlers;

namespace SdlReports.Reservations
{
    public class ReservationContact
    {
        /// <summary>
        /// Used by both methods to create the section, columns, rows and cells.
        /// </summary>
        private ReportBuilder mBuilder;
        
        /// <summary>
        /// Init class
        /// </summary>
        public ReservationContact()
        {
            mBuilder = new ReportBuilder();
        }

        /// <summary>
        /// This will create a Reservation Contact Report
        /// </summary>
        /// <param name="pStartDate"></param>
        /// <param name="pEndDate"></param>
        /// <returns></returns>
        public Report ReservationContactReport(DateTime pStartDate, DateTime pEndDate)
        {
            // Add report lines
            List<string> reportLines = new List<string>();
            reportLines.Add("Reservation Contact");
            reportLines.Add("This report lists all reservations with the main contact details for the dates specified by the user.");
            
            // Create report
            Report report = new Report("Reservation Contact", reportLines);

            // Create section
            Report.Section section = mBuilder.NewSection();
            // The column order here sets the display order. ResContactReport adds cells to each
            // row in this same order, so adding, removing or moving a column needs the matching
            // change there. All fourteen columns use identical NewColumn arguments apart from the
            // header.
            section.Columns.Add(mBuilder.NewColumn("Folio", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Arrival", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Departure", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Guest Name", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Guest Surname", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Mobile Number", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Email Address", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("City/Town", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("ContactText1", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("ContactText2", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("ReservationText1", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("ReservationText2", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("ReservationText3", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("ReservationText4", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            // If the query fails, the section is still added with its headers but with no rows.
            section.Rows.AddRange(ResContactReport(pStartDate, pEndDate));

            // add section to report
            report.AddSection(section);

            // return report
            return report;
        }

        /// <summary>
        /// returns all the reservations with Contact data
        /// </summary>
        /// <param name="pStartDate"></param>
        /// <param name="pEndDate"></param>
        /// <returns>List of Rows</returns>
        private List<Report.Row> ResContactReport(DateTime pStartDate, DateTime pEndDate)
        {
            // create a blank row list
            List<Report.Row> rowList = new List<Report.Row>();

            // sql
            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            
            // Rows are read below by position. The indexes are 0 ID, 1–4 contact fields, 5 city, 6
            // contact text 1, 7 market category, 8 UserField1, 9 reservation text 3, 10
            // UserField3, 11 arrival, 12 departure and 13 contact text 2. Inserting a column here
            // shifts every later index.
            sql.Append("SELECT R.ReservationID");
            sql.Append(",C.FirstName");
            sql.Append(",C.LastName");
            sql.Append(",C.TelNumberCell");
            sql.Append(",C.EmailAddress");
            // Uses the postal city unless it is NULL, and then the home city. An empty postal city
            // is not NULL, so it is kept.
            sql.Append(",ISNULL(C.AddressPostalCity, C.AddressHomeCity)");
            // Each correlated subquery returns the lookup name, or NULL when no lookup row
            // matches. The shared table names come from SdlCache, while SdlReservationText3s and
            // SdReservations are named directly.
            sql.Append(",(SELECT T.Name FROM " + SdlCache.GetSharedTableName("SdlContactText1s") + " T (NOLOCK) WHERE T.ContactText1ID=C.ContactText1ID)");
            // The market category name ends up in the "ReservationText1" column. UserField1, the
            // reservation text 3 name and UserField3 fill ReservationText2, 3 and 4 in turn.
            sql.Append(",(SELECT M.Name FROM " + SdlCache.GetSharedTableName("SdlMarketCategories") + " M (NOLOCK) WHERE M.MarketCategoryID=R.MarketCategoryID)");
            sql.Append(",R.UserField1");
            sql.Append(",(SELECT T.Name FROM SdlReservationText3s T (NOLOCK) WHERE T.ReservationText3ID=R.ReservationText3ID)");
            sql.Append(",R.UserField3");
            sql.Append(",R.DateArrival");
            sql.Append(",R.DateDepart");
            sql.Append(",(SELECT T.Name FROM " + SdlCache.GetSharedTableName("SdlContactText2s") + " T (NOLOCK) WHERE T.ContactText2ID=C.ContactText2ID)");
            sql.Append(" FROM SdReservations R (NOLOCK)");
            // The inner join leaves out reservations that have no matching contact.
            sql.Append(" INNER JOIN " + SdlCache.GetSharedTableName("SdContacts") + " C ON C.ContactID = R.ContactID");
            // Strict overlap test. With a range of 1 Mar to 5 Mar, a stay departing exactly at 1
            // Mar 00:00 is excluded, and so is a stay arriving at any time on 5 Mar.
            sql.Append(" WHERE R.DateDepart > @StartDate AND R.DateArrival < @EndDate");
            // The active flag goes in as a literal built by DatabaseHandler.SQLBoolean, not as a
            // parameter.
            sql.Append(" AND R.IsActive = " + DatabaseHandler.SQLBoolean(true));
            // A contact with a NULL last name is also filtered out here, because comparing NULL
            // gives no true result.
            sql.Append(" AND C.Lastname != 'Out of Service'");
            sql.Append(" ORDER BY R.ReservationID");

            // try & catch
            try
            {
                List<DBParam> param = new List<DBParam>();
                // .Date drops the time, so both bounds become midnight. That is why stays arriving
                // on the end date itself fail the "DateArrival < @EndDate" test.
                param.Add(new DBParam { Name = "@StartDate", DBType = DbType.DateTime, Value = pStartDate.Date });
                param.Add(new DBParam { Name = "@EndDate", DBType = DbType.DateTime, Value = pEndDate.Date });
                DataSet ds = HelperClass.GetDataSet2(sql.ToString(), param);

                foreach (DataRow dr in HelperClass.GetDataSetTable(ds).Rows)
                {
                    // create blank row and add to rowset
                    Report.Row row = mBuilder.NewRow();

                    // add row from database to rowset
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(dr[0]).ToString()));
                    // Arrival and departure come from positions 11 and 12 but are placed second
                    // and third, matching the column headers.
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(dr[11]).ToString("dd/MM/yyyy")));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetDateTime(dr[12]).ToString("dd/MM/yyyy")));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[1])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[2])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[3])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[4])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[5])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[6])));
                    // Contact text 2 sits at position 13 in the query but goes into the tenth
                    // column.
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[13])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[7])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[8])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[9])));
                    row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetString(dr[10])));

                    // add row to rowlist
                    rowList.Add(row);
                }
            }
            catch (Exception exc)
            {
                // The exception is only logged. The caller gets whatever rows were built before
                // the failure and cannot tell that the list is incomplete.
                Utils.WriteLog(exc, Utils.LogType.Error);
            }
            return rowList;
        }     
    }
}
