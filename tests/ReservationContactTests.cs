/*
 * Checks the reservation-contact report against rows inserted straight into the database, for the
 * same range bounds as the pay-percentage tests. The constructor only resets the tables. Each test
 * adds its own contacts, lookup rows and reservations, then builds the report and takes its single
 * section. The tests cover a full row with its headers, which stays are kept, and what the report
 * does when its query fails.
 */
using System;
using System.IO;
using System.Linq;
using SdlReports.Reservations;
using SdlUtils.Structs;
using Xunit;

namespace SdlReports.Tests
{
    public class ReservationContactTests
    {
        private static readonly DateTime Start = new DateTime(2026, 3, 1);
        private static readonly DateTime End = new DateTime(2026, 3, 5);

        public ReservationContactTests()
        {
            Db.Reset();
        }

        private static void AddReservation(int pId, int pContactId, DateTime pArrival, DateTime pDepart, int pIsActive = 1)
        {
            // Only the columns these tests filter on are set; every other reservation column gets
            // the database's default.
            Db.Insert("SdReservations", new { ReservationID = pId, ContactID = pContactId, DateArrival = pArrival, DateDepart = pDepart, IsActive = pIsActive });
        }

        private static Report.Section Build()
        {
            return new ReservationContact().ReservationContactReport(Start, End).Sections.Single();
        }

        [Fact]
        public void ListsAReservationWithItsContactDetailsUnderTheirHeaders()
        {
            Db.Insert("SdlContactText1s", new { ContactText1ID = 1, Name = "Walk-in" });
            Db.Insert("SdlContactText2s", new { ContactText2ID = 2, Name = "Returning" });
            Db.Insert("SdlMarketCategories", new { MarketCategoryID = 3, Name = "Leisure" });
            Db.Insert("SdlReservationText3s", new { ReservationText3ID = 4, Name = "Late arrival" });
            Db.Insert("SdContacts", new
            {
                ContactID = 1, FirstName = "Ann", LastName = "Smith", TelNumberCell = "0821234567", EmailAddress = "ann@example.com",
                AddressPostalCity = "Durban", AddressHomeCity = "Cape Town", ContactText1ID = 1, ContactText2ID = 2
            });
            Db.Insert("SdReservations", new
            {
                ReservationID = 7, ContactID = 1, DateArrival = new DateTime(2026, 3, 2), DateDepart = new DateTime(2026, 3, 4), IsActive = 1,
                MarketCategoryID = 3, UserField1 = "Quiet room", ReservationText3ID = 4, UserField3 = "Vegetarian"
            });

            Report.Section section = Build();

            // Cells follow the column order: id, arrival, departure, first and last names, cell
            // number, email, city, the two contact lookups, market category, first user field,
            // reservation text lookup and third user field. Dates are written day first, and
            // lookups show names rather than ids.
            Assert.Equal(new[] { "7", "02/03/2026", "04/03/2026", "Ann", "Smith", "0821234567", "ann@example.com", "Durban",
                "Walk-in", "Returning", "Leisure", "Quiet room", "Late arrival", "Vegetarian" }, section.Rows.Single().Cells.Select(c => c.Text));
            // The second contact lookup column is headed by the bare field name.
            Assert.Equal("ContactText2", section.Columns[9].Header);
        }

        [Fact]
        public void LeavesOutStaysTouchingTheBoundsInactiveReservationsAndOutOfServiceContacts()
        {
            Db.Insert("SdContacts", new { ContactID = 1, LastName = "Smith", AddressHomeCity = "Cape Town" });
            Db.Insert("SdContacts", new { ContactID = 2, LastName = "Out of Service" });
            // Reservations 1 and 2 only touch a bound, 3 and 4 overlap one end, 5 is inactive, and
            // 6 belongs to the contact whose last name marks it out of service. Only 3 and 4 are
            // expected, unlike the pay-percentage report, which leaves out partial overlaps.
            AddReservation(1, 1, new DateTime(2026, 2, 28), Start);
            AddReservation(2, 1, End, new DateTime(2026, 3, 7));
            AddReservation(3, 1, new DateTime(2026, 2, 28), new DateTime(2026, 3, 2));
            AddReservation(4, 1, new DateTime(2026, 3, 4), new DateTime(2026, 3, 9));
            AddReservation(5, 1, new DateTime(2026, 3, 2), new DateTime(2026, 3, 3), pIsActive: 0);
            AddReservation(6, 2, new DateTime(2026, 3, 2), new DateTime(2026, 3, 3));

            Report.Section section = Build();

            Assert.Equal(new[] { "3", "4" }, section.Rows.Select(r => r.Cells[0].Text));
            // No postal city: the home city stands in its place.
            Assert.Equal("Cape Town", section.Rows[0].Cells[7].Text);
        }

        [Fact]
        public void AFailingQueryIsLoggedAndTheReportComesBackWithoutRows()
        {
            // Two names under one ID make a lookup subquery return two rows, so the query fails.
            Db.Insert("SdlContactText1s", new { ContactText1ID = 1, Name = "Walk-in" });
            Db.Insert("SdlContactText1s", new { ContactText1ID = 1, Name = "Phone" });
            Db.Insert("SdContacts", new { ContactID = 1, LastName = "Smith", ContactText1ID = 1 });
            AddReservation(1, 1, new DateTime(2026, 3, 2), new DateTime(2026, 3, 3));
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SdlReports.log");
            // The log is deleted first, so the Error entry read afterwards can only come from this
            // build.
            File.Delete(log);

            Report.Section section = Build();

            Assert.Empty(section.Rows);
            // The test expects the failure to show only as a logged Error entry and an empty
            // section, with no exception reaching the caller.
            Assert.Contains("Error", File.ReadAllText(log));
        }
    }
}
