/*
 * Builds a payment-percentage report of active reservations whose stay falls inside a date range.
 * ReservationByPayPercentageReport sets up the column headers, then calls
 * ResByPayPercentageReport. That method runs one SQL query, turns each result row into a report
 * row of cells, and appends a totals row. Both methods add the optional conference charge column
 * under the same flag, which keeps header positions and cell positions aligned. The one
 * ReportBuilder created in the constructor makes every section, column, row and cell.
 */
using SdlUtils;

namespace SdlReports.Reservations
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using DatabaseHandlers;
    using SdlUtils.Structs;

    /// <summary>
    /// Holds a single ReportBuilder, so one instance can produce several reports with the same
    /// builder.
    /// </summary>
    public class ReservationByPayPercentage
    {
        /// <summary>
        /// Creating the builder here means mBuilder is set before either report method can run.
        /// </summary>
        public ReservationByPayPercentage()
        {
            mBuilder = new ReportBuilder();
        }

        /// <summary>
        ///     Gets a report showing list of reservations with their payment percentage for the given date range
        /// </summary>
        /// <param name="pStartDate">Start date</param>
        /// <param name="pEndDate">End Date</param>
        /// <param name="mInclConfRes">Include Conference Resource</param>
        /// <returns></returns>
        public Report ReservationByPayPercentageReport(DateTime pStartDate, DateTime pEndDate, bool mInclConfRes)
        {
            List<string> notes = new List<string>();
            notes.Add("Payment Percentage");
            notes.Add("This report lists all reservations with payment percentage dates specified by the user.");
            Report report = new Report("Payment Percentage", notes);
            Report.Section section = mBuilder.NewSection();

            // Headers are positional: each NewColumn here must match, in the same order, the cell
            // that ResByPayPercentageReport adds for each row.
            section.Columns.Add(mBuilder.NewColumn("Folio", true, false, "", "", 0, 0, 0,
                ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Room", true, false, "", "", 0, 0, 0,
                ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Room Type", true, false, "", "", 0, 0, 0,
                ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Booked By", true, false, "", "", 0, 0, 0,
                ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Pay Responsibility", true, false, "", "", 0, 0, 0,
              ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Guest", true, false, "", "", 0, 0, 0,
              ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Group", true, false, "", "", 0, 0, 0,
                ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Number Of Rooms", true, false, "", "", 0, 0, 0,
                ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Created", true, false, "", "", 0, 0, 0,
               ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Arrival", true, false, "", "", 0, 0, 0,
               ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Departure", true, false, "", "", 0, 0, 0,
               ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Pax", true, false, "", "", 0, 0, 0,
               ReportBuilder.HorizontalAlignment.Left));
            section.Columns.Add(mBuilder.NewColumn("Accom Charge", true, false, "", "", 0, 0, 0,
                ReportBuilder.HorizontalAlignment.Right));
            // With the flag set there are seventeen columns, and without it sixteen; the
            // row-building code checks the same flag so the cell counts agree.
            if (mInclConfRes)
            {
                section.Columns.Add(mBuilder.NewColumn("Conference Charge", true, false, "", "", 0, 0, 0,
                    ReportBuilder.HorizontalAlignment.Right));
            }
            section.Columns.Add(mBuilder.NewColumn("Payment", true, false, "", "", 0, 0, 0,
                ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Payment %", true, false, "", "", 0, 0, 0,
               ReportBuilder.HorizontalAlignment.Right));
            section.Columns.Add(mBuilder.NewColumn("Remarks", true, false, "", "", 0, 0, 0,
                ReportBuilder.HorizontalAlignment.Left));
            
            // Fill the rows with records
            section.Rows.AddRange(ResByPayPercentageReport(pStartDate, pEndDate, mInclConfRes));

            // The rows are attached before the section is added, so the returned report already
            // holds every data row and the totals row.
            report.AddSection(section);

            return report;
        }

       /// <summary>
        /// Fetch the Reservations according to a specifiec date range
        /// </summary>       
        /// <param name="pStartdate">Start Date</param>
        /// <param name="pEndDate">End Date</param>
        /// <param name="mInclConfRes">Include Conference Resource</param>
        /// <returns>List of Report Rows</returns>
       private List<Report.Row> ResByPayPercentageReport(DateTime pStartdate, DateTime pEndDate, bool mInclConfRes)
        {
           // These running totals are locals, so each call starts from zero and two reports never
           // share sums.
           Decimal mSubtotalAccom = 0;
           Decimal mSubtotalConf = 0;
           Decimal mSubtotalPayment = 0;
           Decimal mSubtotalPercentage = 0;
           // mCurrAccomCharge is overwritten from column 12 on each row before use, so its value
           // never carries over between rows.
           Decimal mCurrAccomCharge = 0;
           Decimal mInclConfCharge = 0;

           List<Report.Row> ret = new List<Report.Row>();

            StringBuilder sb = new StringBuilder();
            // The order of the SELECT expressions fixes the indexes mRow[0] to mRow[15] read
            // below. Inserting or reordering an expression shifts every later index and the header
            // it lands under.
            sb.Append(" SELECT SdReservations.ReservationID");
            sb.Append(",SdlProducts.Name");
            sb.Append(",case when SdReservations.IsConference = 1 then SdReservations.GroupName else SdlProductTypes.Description end");
            // When the scalar subquery finds no account, including when Other_AccountID is null,
            // ISNULL returns the literal '< Guest >' in its place.
            sb.Append(",ISNULL((SELECT " + SdlUtils.SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlUtils.SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + SdlUtils.SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdReservations.Other_AccountID), '< Guest >')");
            sb.Append(",ISNULL((SELECT " + SdlUtils.SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + SdlUtils.SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + SdlUtils.SdlCache.GetSharedTableName("SdAccounts") + ".AccountID = SdReservations.Agent_AccountID),  '< Guest >')");
            sb.Append(",C1.FirstName + ' ' + C1.LastName");
            sb.Append(",SdReservations.GroupName");
            // A reservation that is its own group head and has ChargeMaster set counts every
            // reservation pointing to it as group head, itself included. Any other row reports 1.
            sb.Append(",case when (SdReservations.Group_ReservationID = SdReservations.ReservationID AND SdReservations.ChargeMaster = " + DatabaseHandler.SQLBoolean(true) + ") then (SELECT COUNT (*) FROM SdReservations R (NOLOCK) WHERE R.Group_ReservationID = SdReservations.ReservationID) else 1 end ");
            sb.Append(",SdReservations.DateCreated");
            sb.Append(",SdReservations.DateArrival");
            sb.Append(",SdReservations.DateDepart");
            // A ChargeMaster row in a group sums adults and children across all reservations that
            // share its Group_ReservationID. Otherwise only its own guests are counted.
            sb.Append(",(CASE WHEN SdReservations.ChargeMaster = " + DatabaseHandler.SQLBoolean(true) + " AND SdReservations.Group_ReservationID IS NOT NULL THEN (SELECT SUM(X.Adults + X.Child1 + X.Child2 + X.Child3) FROM " + SdlUtils.SdlCache.GetSharedTableName("SdReservations") + " X WHERE X.Group_ReservationID = SdReservations.Group_ReservationID ) ELSE   (SdReservations.Adults + SdReservations.Child1 + SdReservations.Child2 + SdReservations.Child3) END)");
            // The accommodation charge sums uncancelled transactions that are neither payments nor
            // expenses and either have a product of product type type 0 or carry a LevyID. ISNULL
            // turns an empty set into 0.
            sb.Append(",isnull((SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID = SdReservations.ReservationID AND SdTransactions.PaymentTypeID IS NULL AND SdTransactions.ExpenseTypeID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL AND (((SELECT SdlProducts.ProductTypeID FROM SdlProducts(NOLOCK) WHERE SdlProducts.ProductID = SdTransactions.ProductID) IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes(NOLOCK) WHERE SdlProductTypes.ProductTypeType = " + 0 + ")) OR SdTransactions.LevyID IS NOT NULL)),0)");
            // This follows the same filters as the previous column, but only for product type type
            // 2 and without the levy branch. It is always selected, even when the conference
            // column is hidden.
            sb.Append(",isnull((SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID = SdReservations.ReservationID AND SdTransactions.PaymentTypeID IS NULL AND SdTransactions.ExpenseTypeID IS NULL AND SdTransactions.Cancel_TransactionID IS NULL AND((SELECT SdlProducts.ProductTypeID FROM SdlProducts(NOLOCK) WHERE SdlProducts.ProductID = SdTransactions.ProductID) IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes(NOLOCK) WHERE SdlProductTypes.ProductTypeType = 2))),0)");
            // Payments are all uncancelled transactions with a PaymentTypeID. Their sum is the
            // numerator of the percentage.
            sb.Append(", isnull((SELECT SUM(SdTransactions.Amount) FROM SdTransactions (NOLOCK) WHERE SdTransactions.ReservationID = SdReservations.ReservationID AND SdTransactions.PaymentTypeID IS NOT NULL AND SdTransactions.Cancel_TransactionID IS NULL),0)");
            sb.Append(",SdReservations.Remarks");
            sb.Append(" FROM SdReservations (NOLOCK)");
            // The inner join drops any reservation with no matching contact, while the two left
            // joins keep reservations that lack a product or product type.
            sb.Append(" INNER JOIN " + SdlUtils.SdlCache.GetSharedTableName("SdContacts") + " C1 (NOLOCK) ON C1.ContactID = SdReservations.ContactID");
            sb.Append(" LEFT JOIN SdlProducts (NOLOCK) ON SdReservations.ProductID = SdlProducts.ProductID");
            sb.Append(" LEFT JOIN SdlProductTypes (NOLOCK) ON SdlProducts.ProductTypeID = SdlProductTypes.ProductTypeID");
            // Only stays that lie entirely inside the range match: arrival on or after the start
            // and departure on or before the end. Because @EndDate is midnight, a DateDepart with
            // a later time on the end day falls outside.
            sb.Append(" WHERE SdReservations.DateArrival >= @StartDate AND SdReservations.DateDepart <= @EndDate AND SdReservations.IsActive = " + DatabaseHandler.SQLBoolean(true) + " AND SdReservations.IsConfRoom = "+DatabaseHandler.SQLBoolean(false)+" AND C1.Lastname != 'Out of Service' ");
            // The OR chain lets a row through when it has no group, when it is its own group head
            // with ChargeMaster set, or when it is in a group with ChargeMaster false. Group
            // members with ChargeMaster set that are not the head are left out.
            sb.Append(" AND ((SdReservations.Group_ReservationID IS NULL OR (SdReservations.ReservationID = SdReservations.Group_ReservationID AND SdReservations.ChargeMaster = " + DatabaseHandler.SQLBoolean(true) + ")) OR (SdReservations.Group_ReservationID IS NULL OR (SdReservations.Group_ReservationID IS NOT NULL AND SdReservations.ChargeMaster = " + DatabaseHandler.SQLBoolean(false) + ")))");
            // Rows linked to a conference reservation survive only if they have no group or are
            // their own group head.
            sb.Append(" AND (SdReservations.Conf_ReservationID IS NULL OR SdReservations.Group_ReservationID IS NULL OR SdReservations.ReservationID = SdReservations.Group_ReservationID)");

            // Without the flag, conference reservations are removed from the result set entirely,
            // not just their charge column.
            if (!mInclConfRes)
            {
                sb.Append(" AND SdReservations.IsConference = " + DatabaseHandler.SQLBoolean(false));
            }

            sb.Append(" ORDER BY SdReservations.ReservationID");

            try
            {
                var mDbParameters = new List<DBParam>();
                // Date strips the time of day, so both bounds compare against midnight of the
                // chosen days.
                mDbParameters.Add(new DBParam { Name = "@StartDate", DBType = DbType.DateTime, Value = pStartdate.Date});
                mDbParameters.Add(new DBParam { Name = "@EndDate", DBType = DbType.DateTime, Value = pEndDate.Date});

                // The parameter list binds the two dates by name to @StartDate and @EndDate in the
                // SQL text.
                DataTable mDataTable = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(sb.ToString(), mDbParameters));

                foreach (DataRow mRow in mDataTable.Rows)
                {
                    // Each data row is built with the same placeholder arguments; only the totals
                    // row differs in its third argument.
                    Report.Row row = mBuilder.NewRow(-1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0, 0);

                    // Column 0, the reservation ID, goes through SQLObjectGetId, and column 1, the
                    // room's name, is read as a string.
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetId(mRow[0]).ToString(), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                        ReportBuilder.HorizontalAlignment.Left));
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(mRow[1]), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                        ReportBuilder.HorizontalAlignment.Left));
                    // Columns 2 to 8 are copied as strings, so the room count and the creation
                    // date appear exactly as SQLObjectGetString renders them.
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(mRow[2]), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                        ReportBuilder.HorizontalAlignment.Left));
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(mRow[3]), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                        ReportBuilder.HorizontalAlignment.Left));
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(mRow[4]), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                       ReportBuilder.HorizontalAlignment.Left));
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(mRow[5]), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                      ReportBuilder.HorizontalAlignment.Left));
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(mRow[6]), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                        ReportBuilder.HorizontalAlignment.Left));                
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(mRow[7]), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                       ReportBuilder.HorizontalAlignment.Left));                
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(mRow[8]), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                       ReportBuilder.HorizontalAlignment.Left));                   
                    // Arrival and departure use a custom day-month-year pattern. In .NET the slash
                    // in a custom format is the current culture's date separator, not a literal
                    // slash.
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(mRow[9]).ToString("dd/MM/yyyy"), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                      ReportBuilder.HorizontalAlignment.Left));
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(mRow[10]).ToString("dd/MM/yyyy"), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                      ReportBuilder.HorizontalAlignment.Left));
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(mRow[11]), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                                          ReportBuilder.HorizontalAlignment.Left));
                    // The venue's currency symbol is prefixed to the numeric pattern, so 1234.5
                    // prints as the symbol, a space and 1,234.50.
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetDecimal(mRow[12]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                        ReportBuilder.HorizontalAlignment.Right));
                    if (mInclConfRes)
                    {
                        row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetDecimal(mRow[13]).ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                            ReportBuilder.HorizontalAlignment.Right));
                    }

                    decimal mPaymentAmount = SBase.Utils.SQLObjectGetDecimal(mRow[14]);                    
                    // A zero payment prints as a bare 0.00 without the currency symbol, while any
                    // other amount gets the same currency pattern as the charges.
                    row.Cells.Add(mBuilder.NewCell(mPaymentAmount.Equals(0) ? "0.00" : mPaymentAmount.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                        ReportBuilder.HorizontalAlignment.Right));

                    //CALCULATE PAYMENT PERCENTAGE
                    mCurrAccomCharge = SBase.Utils.SQLObjectGetDecimal(mRow[12]);
                    Decimal mCurrConfCharge = SBase.Utils.SQLObjectGetDecimal(mRow[13]);
                    if (mInclConfRes)
                    {
                        // When conference charges are included, they are added to the accommodation
                        // charge in the denominator through mInclConfCharge plus mCurrAccomCharge.
                        // Example: accom 1000, conference 200, payment -600 gives 600 / 1200, 0.5.
                        // mInclConfCharge is declared outside the loop, so when the flag is false it
                        // stays 0 for every row.
                        mInclConfCharge = mCurrConfCharge;
                    }
                  
                    // The result is a fraction, not multiplied by 100, and the payment sum is
                    // negated. Example: accommodation 800, no conference, payments -200 gives 200
                    // / 800 = 0.25. A zero denominator yields 0 instead of a division error.
                    decimal mPercentage = (mInclConfCharge + mCurrAccomCharge) == 0 ? 0 : (mPaymentAmount / (mInclConfCharge + mCurrAccomCharge)) * -1;

                    // decimal.ToString() uses no rounding pattern, so a third-paid booking shows a
                    // long run of digits such as 0.3333333333333333333333333333.
                    row.Cells.Add(mBuilder.NewCell(mPercentage.ToString(), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                                           ReportBuilder.HorizontalAlignment.Right));
                    row.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(mRow[15]), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                                               ReportBuilder.HorizontalAlignment.Left));                    

                    // The subtotals add raw column values, not the formatted cell text, so a zero
                    // payment still adds 0.
                    mSubtotalAccom += SBase.Utils.SQLObjectGetDecimal(mRow[12]);
                    // The conference subtotal accumulates only with mInclConfRes, as the rows count it.
                    mSubtotalConf += mInclConfRes ? SBase.Utils.SQLObjectGetDecimal(mRow[13]) : 0;
                    mSubtotalPayment += SBase.Utils.SQLObjectGetDecimal(mRow[14]);                    

                    ret.Add(row);
                }

                // The totals row passes true where data rows pass false. It is appended to ret
                // before its cells are filled, so it is already in the list while the cells are
                // added.
                Report.Row mTotalRow = mBuilder.NewRow(-1, (Report.EntityTypeEnum)(-1), true, false, "", "", 0, 0);
                ret.Add(mTotalRow);

                // The run of blank cells from here on covers the positions from Folio through Pax,
                // so the amounts below land under Accom Charge and the later money columns.
                mTotalRow.Cells.Add(mBuilder.NewCell("", -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                   ReportBuilder.HorizontalAlignment.Left));
                mTotalRow.Cells.Add(mBuilder.NewCell("", -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                        ReportBuilder.HorizontalAlignment.Left));
                mTotalRow.Cells.Add(mBuilder.NewCell("", -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                       ReportBuilder.HorizontalAlignment.Left));
                mTotalRow.Cells.Add(mBuilder.NewCell("", -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                     ReportBuilder.HorizontalAlignment.Left));
                mTotalRow.Cells.Add(mBuilder.NewCell("", -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                     ReportBuilder.HorizontalAlignment.Left));
                mTotalRow.Cells.Add(mBuilder.NewCell("", -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                     ReportBuilder.HorizontalAlignment.Left));
                mTotalRow.Cells.Add(mBuilder.NewCell("", -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                     ReportBuilder.HorizontalAlignment.Left));
                mTotalRow.Cells.Add(mBuilder.NewCell("", -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                    ReportBuilder.HorizontalAlignment.Left));
                mTotalRow.Cells.Add(mBuilder.NewCell("", -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                   ReportBuilder.HorizontalAlignment.Left));
                mTotalRow.Cells.Add(mBuilder.NewCell("", -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                   ReportBuilder.HorizontalAlignment.Left));
                mTotalRow.Cells.Add(mBuilder.NewCell("", -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                    ReportBuilder.HorizontalAlignment.Left));
                mTotalRow.Cells.Add(mBuilder.NewCell("", -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                   ReportBuilder.HorizontalAlignment.Left));                
                // The totals use the same currency pattern as the row cells, including for a zero
                // payment total.
                mTotalRow.Cells.Add(mBuilder.NewCell(mSubtotalAccom.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                    ReportBuilder.HorizontalAlignment.Right));
                if (mInclConfRes)
                {
                    mTotalRow.Cells.Add(mBuilder.NewCell(mSubtotalConf.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                        ReportBuilder.HorizontalAlignment.Right));
                }
                mTotalRow.Cells.Add(mBuilder.NewCell(mSubtotalPayment.ToString(SdlCache.ActiveVenue.CurrencySymbol + " #,##0.00"), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                    ReportBuilder.HorizontalAlignment.Right));               

                // The totals percentage divides by accommodation plus, with mInclConfRes, conference,
                // as the rows do. Example: accom 1000, conference 200, payments -600 give 0.5.
                mSubtotalPercentage = (mSubtotalConf + mSubtotalAccom) == 0 ? 0 : (mSubtotalPayment / (mSubtotalConf + mSubtotalAccom)) * -1;
                // The total percentage comes from the summed amounts, not an average of row
                // percentages. Example: one row with 1000 charged and -1000 paid, another with
                // 3000 charged and nothing paid, gives 1000 / 4000 = 0.25, not 0.5.
                mTotalRow.Cells.Add(mBuilder.NewCell(mSubtotalPercentage.ToString(), -1, (Report.EntityTypeEnum)(-1), false, false, "", "", 0,
                      ReportBuilder.HorizontalAlignment.Right));               
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller still gets a report. It
                // holds whatever rows were added before the failure, possibly without the totals
                // row.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.critical_error);
            }

            return ret;
        }
       /// <summary>
       /// This is the shared builder used by both methods and assigned once in the constructor.
       /// </summary>
       private ReportBuilder mBuilder;       
    }
}
