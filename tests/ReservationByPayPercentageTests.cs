/*
 * Checks the pay-percentage report against rows inserted straight into the database for the range
 * from Start to End. The constructor resets the tables, sets a dollar venue and adds one contact.
 * It also adds a room product type with one product and a conference product type with one
 * product. Each test then adds reservations and transactions through the two helpers and builds
 * the single report section. Some tests build it twice, with the conference-resources flag set
 * each way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SdlReports.Reservations;
using SdlUtils;
using SdlUtils.Structs;
using Xunit;

namespace SdlReports.Tests
{
    public class ReservationByPayPercentageTests
    {
        private static readonly DateTime Start = new DateTime(2026, 3, 1);
        private static readonly DateTime End = new DateTime(2026, 3, 5);

        public ReservationByPayPercentageTests()
        {
            Db.Reset();
            SdlCache.ActiveVenue = new Venue { CurrencySymbol = "$" };
            Db.Insert("SdContacts", new { ContactID = 1, FirstName = "Ann", LastName = "Smith" });
            Db.Insert("SdlProductTypes", new { ProductTypeID = 1, ProductTypeType = 0, Description = "Double" });
            Db.Insert("SdlProductTypes", new { ProductTypeID = 2, ProductTypeType = 2, Description = "Conference" });
            Db.Insert("SdlProducts", new { ProductID = 10, ProductTypeID = 1, Name = "Room 12" });
            Db.Insert("SdlProducts", new { ProductID = 20, ProductTypeID = 2, Name = "Projector" });
        }

        /// <summary>
        /// Optional ids default to null and are stored as DBNull, so a reservation without a
        /// product or group has NULL there; every reservation shares contact 1, account 5, the same
        /// group name and the same remarks.
        /// </summary>
        private static void AddReservation(int pId, DateTime pArrival, DateTime pDepart, object pProductId = null,
            int pIsConference = 0, object pGroupId = null, int pChargeMaster = 0, int pAdults = 2)
        {
            Db.Insert("SdReservations", new
            {
                ReservationID = pId, ContactID = 1, ProductID = pProductId ?? DBNull.Value, Other_AccountID = 5, GroupName = "Summit",
                Group_ReservationID = pGroupId ?? DBNull.Value, DateCreated = new DateTime(2026, 2, 1), DateArrival = pArrival, DateDepart = pDepart,
                Adults = pAdults, Child1 = 1, Child2 = 0, Child3 = 0, IsActive = 1, IsConference = pIsConference, IsConfRoom = 0,
                ChargeMaster = pChargeMaster, Remarks = "Sea view"
            });
        }

        private static void AddTransaction(int pReservationId, decimal pAmount, object pProductId, object pPaymentTypeId = null,
            object pExpenseTypeId = null, object pLevyId = null, object pCancelId = null)
        {
            // The payment, expense, levy and cancel columns are NULL unless given, so a call with
            // none of them makes a plain charge.
            Db.Insert("SdTransactions", new
            {
                ReservationID = pReservationId, Amount = pAmount, ProductID = pProductId ?? DBNull.Value, PaymentTypeID = pPaymentTypeId ?? DBNull.Value,
                ExpenseTypeID = pExpenseTypeId ?? DBNull.Value, LevyID = pLevyId ?? DBNull.Value, Cancel_TransactionID = pCancelId ?? DBNull.Value
            });
        }

        private static List<Report.Row> Build(bool pInclConfRes, out Report.Section pSection)
        {
            // Single throws unless the report has exactly one section, which makes the section
            // count part of every test.
            pSection = new ReservationByPayPercentage().ReservationByPayPercentageReport(Start, End, pInclConfRes).Sections.Single();
            return pSection.Rows;
        }

        private static string[] Texts(Report.Row pRow)
        {
            return pRow.Cells.Select(c => c.Text).ToArray();
        }

        [Fact]
        public void ShowsTheRoomChargesAndPaymentPercentageOfAReservationAndTheTotals()
        {
            Db.Insert("SdAccounts", new { AccountID = 5, Name = "Acme" });
            AddReservation(1, new DateTime(2026, 3, 2), new DateTime(2026, 3, 4), pProductId: 10);
            AddTransaction(1, 1000, 10);
            AddTransaction(1, 200, 20);
            AddTransaction(1, -600, null, pPaymentTypeId: 1);

            // With conference resources, charges are 1,000 for the room plus 200 for the
            // conference product, and 600 paid over 1,200 charged gives 0.5.
            List<Report.Row> rows = Build(true, out Report.Section section);

            Assert.Equal("Conference Charge", section.Columns[13].Header);
            Assert.Equal(new[] { "1", "Room 12", "Double", "Acme", "< Guest >", "Ann Smith", "Summit", "1", new DateTime(2026, 2, 1).ToString(), "02/03/2026",
                "04/03/2026", "3", "$ 1,000.00", "$ 200.00", "-$ 600.00", "0.5", "Sea view" }, Texts(rows[0]));
            // The second row is the totals row; from the thirteenth cell on it repeats the single
            // reservation's figures.
            Assert.Equal(new[] { "$ 1,000.00", "$ 200.00", "-$ 600.00", "0.5" }, Texts(rows[1]).Skip(12));

            // Without conference resources, the 200 conference charge and its column drop out, so
            // 600 over 1,000 gives 0.6.
            rows = Build(false, out section);

            Assert.DoesNotContain(section.Columns, c => c.Header == "Conference Charge");
            Assert.Equal(new[] { "$ 1,000.00", "-$ 600.00", "0.6", "Sea view" }, Texts(rows[0]).Skip(12));
            Assert.Equal(new[] { "$ 1,000.00", "-$ 600.00", "0.6" }, Texts(rows[1]).Skip(12));
        }

        [Fact]
        public void ListsStaysInsideTheDatesAndConferenceReservationsOnlyWithConferenceResources()
        {
            AddReservation(1, new DateTime(2026, 3, 2), new DateTime(2026, 3, 4));
            // These two overlap the range at one end only, and the expectations below show the
            // report leaves them out; the trailing blank first cell is the totals row.
            AddReservation(2, new DateTime(2026, 2, 28), new DateTime(2026, 3, 2), pProductId: 10);
            AddReservation(3, new DateTime(2026, 3, 4), new DateTime(2026, 3, 6), pProductId: 10);
            AddReservation(4, Start, End, pIsConference: 1);

            List<Report.Row> rows = Build(false, out _);
            Assert.Equal(new[] { "1", "" }, rows.Select(r => r.Cells[0].Text));
            // No room, and no charges: a blank room and a percentage of 0.
            Assert.Equal("", rows[0].Cells[1].Text);
            Assert.Equal("0", rows[0].Cells[14].Text);

            rows = Build(true, out _);
            Assert.Equal(new[] { "1", "4", "" }, rows.Select(r => r.Cells[0].Text));
            // A conference reservation shows its group name as its room type.
            Assert.Equal("Summit", rows[1].Cells[2].Text);
        }

        [Fact]
        public void LeavesOutCancelledTransactionsAndExpensesAndCountsALevyAsAccommodation()
        {
            AddReservation(1, new DateTime(2026, 3, 2), new DateTime(2026, 3, 4), pProductId: 10);
            AddTransaction(1, 1000, 10);
            AddTransaction(1, 500, 10, pCancelId: 99);
            AddTransaction(1, 300, 10, pExpenseTypeId: 1);
            AddTransaction(1, 50, null, pLevyId: 1);
            AddTransaction(1, -525, null, pPaymentTypeId: 1);
            AddTransaction(1, -100, null, pPaymentTypeId: 1, pCancelId: 98);

            // Counted charges are 1,000 for the room plus the 50 levy; the cancelled 500 and the
            // 300 expense are ignored. Of the payments, the cancelled 100 is ignored, so 525 over
            // 1,050 gives 0.5.
            List<Report.Row> rows = Build(false, out _);

            Assert.Equal(new[] { "$ 1,050.00", "-$ 525.00", "0.5" }, Texts(rows[0]).Skip(12).Take(3));
        }

        [Fact]
        public void AChargeMasterGroupHeadShowsItsGroupsRoomsAndPax()
        {
            AddReservation(1, new DateTime(2026, 3, 2), new DateTime(2026, 3, 4), pGroupId: 1, pChargeMaster: 1);
            AddReservation(2, new DateTime(2026, 3, 2), new DateTime(2026, 3, 4), pGroupId: 1, pAdults: 1);

            // Cells 7 and 11 are rooms and pax. The charge-master head shows both rooms of its
            // group and 3+2=5 pax, counting two adults plus a child for itself and one adult plus
            // a child for the member. The member shows only its own 1 room and 2 pax.
            List<Report.Row> rows = Build(false, out _);

            Assert.Equal(new[] { "2", "5" }, new[] { rows[0].Cells[7].Text, rows[0].Cells[11].Text });
            Assert.Equal(new[] { "1", "2" }, new[] { rows[1].Cells[7].Text, rows[1].Cells[11].Text });
        }
    }
}
