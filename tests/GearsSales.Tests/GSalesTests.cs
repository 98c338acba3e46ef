/*
 * Exercises the GSales submit, validate, post, approve and utility methods against a SQL server
 * process shared through the class fixture. Each fact seeds a Documents row with Insert, calls
 * GSales with a parameter from Param, reads the row back with Column, then repeats a call that
 * must now be refused. The server and its rows last for the whole class, so every fact that
 * inserts uses document numbers no other fact inserts. Returned messages are mostly compared
 * whole, including the procedure-name prefix and the trailing Environment.NewLine, and an empty
 * string means success.
 */
using System;
using System.Data;
using System.Linq;
using GearsLibrary;
using Xunit;

namespace GearsSales.Tests
{
    public class GSalesTests : IClassFixture<StandInServer>
    {
        /// <summary>
        /// Connection string taken from the shared server; Sql uses it directly and Param copies it
        /// into each parameter.
        /// </summary>
        private readonly string connection;

        public GSalesTests(StandInServer server)
        {
            connection = server.Connection;
        }

        /// <summary>
        /// Runs any statement through the library's query helper; for INSERTs the returned table is
        /// empty and is discarded.
        /// </summary>
        private DataTable Sql(string sql)
        {
            return Gears.RetriveData2(sql, connection);
        }

        /// <summary>
        /// Seeds one Documents row; when year is null, the Year, ItemCategory and Version columns
        /// are all written as NULL and itemCategory and version are ignored. Only docNo has its
        /// quotes doubled, so the other arguments must not contain an apostrophe. Example:
        /// Insert("SO-O'T4", "SLSORD", "N") sends VALUES ('SO-O''T4','SLSORD','N',NULL,NULL,NULL).
        /// </summary>
        private void Insert(string docNo, string transType, string status, string year = null, string itemCategory = null, string version = null)
        {
            Sql("INSERT INTO Documents (DocNumber, TransType, Status, Year, ItemCategory, Version) VALUES ('" + docNo.Replace("'", "''") + "','" + transType + "','" + status + "'," +
                (year == null ? "NULL,NULL,NULL" : "'" + year + "','" + itemCategory + "','" + version + "'") + ")");
        }

        /// <summary>
        /// Returns the first column of the first matching row as text, so a missing row makes
        /// Rows[0] throw and fails the fact; column goes into the SQL verbatim.
        /// </summary>
        private string Column(string docNo, string transType, string column)
        {
            return Sql("SELECT " + column + " FROM Documents WHERE DocNumber = '" + docNo.Replace("'", "''") + "' AND TransType = '" + transType + "'").Rows[0][0].ToString();
        }

        /// <summary>
        /// User tester lets the facts check LastEditedBy and PRJOUpdatedBy; table stays null unless
        /// a post fact passes one, and factor defaults to 1 because the parameter check accepts
        /// only 1 or -1.
        /// </summary>
        private Gears.GearsParameter Param(string docNo, string transType, int factor = 1, string table = null)
        {
            return new Gears.GearsParameter { _DocNo = docNo, _UserId = "tester", _TransType = transType, _Factor = factor, _Table = table, _Connection = connection };
        }

        [Fact]
        public void SalesQuotationSubmitSubmitsOnceThenReportsTheStandInsMessages()
        {
            Insert("SQ-T1", "SLSQUO", "N");
            // Success leaves the row in status S, stamped with the user from Param.
            Assert.Equal("", GSales.SalesQuotation_Submit(Param("SQ-T1", "SLSQUO")));
            Assert.Equal("S", Column("SQ-T1", "SLSQUO", "Status"));
            Assert.Equal("tester", Column("SQ-T1", "SLSQUO", "LastEditedBy"));

            // The same document submitted again is now refused as not open.
            string msg = GSales.SalesQuotation_Submit(Param("SQ-T1", "SLSQUO"));
            Assert.Equal("sp_submit_SalesQuotation: Document SQ-T1 is not open." + Environment.NewLine, msg);
        }

        [Fact]
        public void SalesOrderValidatesAndSubmits()
        {
            Insert("SO-T1", "SLSORD", "N");
            Assert.Equal("", GSales.SalesOrder_Validate(Param("SO-T1", "SLSORD")));
            Assert.Equal("", GSales.SalesOrder_Submit(Param("SO-T1", "SLSORD")));
            Assert.Equal("S", Column("SO-T1", "SLSORD", "Status"));
            Assert.Equal("sp_submit_SalesOrder: Document SO-T1 is not open." + Environment.NewLine, GSales.SalesOrder_Submit(Param("SO-T1", "SLSORD")));
        }

        [Fact]
        public void DeliveryReceiptSubmitsThenPosts()
        {
            Insert("DR-T1", "SLSDRC", "N");
            Assert.Equal("", GSales.DeliveryReceipt_Submit(Param("DR-T1", "SLSDRC")));
            Assert.Equal("S", Column("DR-T1", "SLSDRC", "Status"));
            // Post also needs the table name; without it the parameter check rejects the call.
            Assert.Equal("", GSales.DeliveryReceipt_Post(Param("DR-T1", "SLSDRC", 1, "DeliveryReceipt")));
            Assert.Equal("P", Column("DR-T1", "SLSDRC", "Status"));
            // A posted document is not open either, so submit is refused after P just as after S.
            Assert.Equal("sp_submit_DeliveryReceipt: Document DR-T1 is not open." + Environment.NewLine, GSales.DeliveryReceipt_Submit(Param("DR-T1", "SLSDRC")));
        }

        [Fact]
        public void SalesInvoiceValidatesAndSubmits()
        {
            Insert("SI-T1", "SLSINV", "N");
            Assert.Equal("", GSales.SalesInvoice_Validate(Param("SI-T1", "SLSINV")));
            Assert.Equal("", GSales.SalesInvoice_Submit(Param("SI-T1", "SLSINV")));
            Assert.Equal("S", Column("SI-T1", "SLSINV", "Status"));
            Assert.Equal("sp_submit_SalesInvoice: Document SI-T1 is not open." + Environment.NewLine, GSales.SalesInvoice_Submit(Param("SI-T1", "SLSINV")));
        }

        [Fact]
        public void SalesReturnSubmitsThenPosts()
        {
            Insert("SR-T1", "SLSRTN", "N");
            Assert.Equal("", GSales.SalesReturn_Submit(Param("SR-T1", "SLSRTN")));
            Assert.Equal("", GSales.SalesReturn_Post(Param("SR-T1", "SLSRTN", 1, "SalesReturn")));
            Assert.Equal("P", Column("SR-T1", "SLSRTN", "Status"));
            Assert.Equal("sp_submit_SalesReturn: Document SR-T1 is not open." + Environment.NewLine, GSales.SalesReturn_Submit(Param("SR-T1", "SLSRTN")));
        }

        [Fact]
        public void SORevisionSubmits()
        {
            Insert("SOR-T1", "SLSREV", "N");
            Assert.Equal("", GSales.SORevision_Submit(Param("SOR-T1", "SLSREV")));
            Assert.Equal("S", Column("SOR-T1", "SLSREV", "Status"));
            Assert.Equal("sp_submit_SORevision: Document SOR-T1 is not open." + Environment.NewLine, GSales.SORevision_Submit(Param("SOR-T1", "SLSREV")));
        }

        [Fact]
        public void ChangeSODueDateSubmits()
        {
            Insert("CDD-T1", "SLSCDD", "N");
            Assert.Equal("", GSales.ChangeSODueDate_Submit(Param("CDD-T1", "SLSCDD")));
            Assert.Equal("S", Column("CDD-T1", "SLSCDD", "Status"));
            Assert.Equal("sp_submit_ChangeSODueDate: Document CDD-T1 is not open." + Environment.NewLine, GSales.ChangeSODueDate_Submit(Param("CDD-T1", "SLSCDD")));
        }

        [Fact]
        public void SalesForecastSubmitsIsApprovedAndTakenIntoTheABP()
        {
            // Forecast rows carry year, item category and version, which the approval and ABP
            // calls pass back.
            Insert("SF-T1", "SLSFCT", "N", "2027", "GEARS", "2");
            Assert.Equal("", GSales.SalesForecast_Submit(Param("SF-T1", "SLSFCT")));
            // Approved takes category, version, year in that order, while SalesForecast_UpdateABP
            // below takes year, category, version.
            Assert.Equal("", GSales.SalesForecast_Approved(Param("SF-T1", "SLSFCT"), "GEARS", 2, "2027"));
            Assert.Equal("A", Column("SF-T1", "SLSFCT", "Status"));
            Assert.Equal("sp_submit_SalesForecast: Document SF-T1 is not open." + Environment.NewLine, GSales.SalesForecast_Submit(Param("SF-T1", "SLSFCT")));
            // After approval the forecast is no longer submitted, so a second approval finds
            // nothing to approve.
            Assert.Equal("sp_Approved_SalesForecast: There is no submitted forecast to approve." + Environment.NewLine, GSales.SalesForecast_Approved(Param("SF-T1", "SLSFCT"), "GEARS", 2, "2027"));
            Assert.Equal("", GSales.SalesForecast_UpdateABP(Param("SF-T1", "SLSFCT"), "2027", "GEARS", 2));
            // The flag is read back as text, hence the comparison with "1".
            Assert.Equal("1", Column("SF-T1", "SLSFCT", "InABP"));
        }

        [Fact]
        public void ForceCloseClosesASubmittedDocument()
        {
            // Seeded directly as S; the second call shows that a closed document is refused as not
            // submitted.
            Insert("SO-T2", "SLSORD", "S");
            Assert.Equal("", GSales.ForceClose(Param("SO-T2", "SLSORD")));
            Assert.Equal("C", Column("SO-T2", "SLSORD", "Status"));
            Assert.Equal("sp_ForceClose: Document SO-T2 is not submitted." + Environment.NewLine, GSales.ForceClose(Param("SO-T2", "SLSORD")));
        }

        [Fact]
        public void DRDispatchForwardSetsTheDispatchDate()
        {
            Insert("DR-T2", "SLSDRC", "S");
            Assert.Equal("", GSales.DRDispatchForward(Param("DR-T2", "SLSDRC"), "2026-12-11"));
            // The date goes in as a string and is compared as text after ToString.
            Assert.Equal("2026-12-11", Column("DR-T2", "SLSDRC", "DispatchDate"));
            Assert.Equal("sp_DispatchAndForward: Document DR-NONE of type SLSDRC does not exist." + Environment.NewLine, GSales.DRDispatchForward(Param("DR-NONE", "SLSDRC"), "2026-12-11"));
        }

        [Fact]
        public void GeneratePRJORecordsWhoUpdatedTheItems()
        {
            Insert("SO-T3", "SLSORD", "N");
            Assert.Equal("", GSales.GeneratePRJO(Param("SO-T3", "SLSORD")));
            Assert.Equal("tester", Column("SO-T3", "SLSORD", "PRJOUpdatedBy"));
            // A document number that was never inserted returns a message rather than throwing.
            Assert.Equal("sp_generate_PRJO: There is no open document SO-NONE." + Environment.NewLine, GSales.GeneratePRJO(Param("SO-NONE", "SLSORD")));
        }

        [Fact]
        public void AutoCreateSICreatesTheInvoiceOfASubmittedDeliveryReceipt()
        {
            Insert("DR-T3", "SLSDRC", "S");
            Assert.Equal("", GSales.AutoCreateSI(Param("DR-T3", "SLSDRC")));
            // Invoices are found by SourceDocNumber, and Assert.Single requires exactly one, so
            // the first call must create just one invoice.
            DataTable invoices = Sql("SELECT Status FROM Documents WHERE TransType = 'SLSINV' AND SourceDocNumber = 'DR-T3'");
            Assert.Equal("N", Assert.Single(invoices.Rows.Cast<DataRow>())[0]);
            Assert.Equal("sp_AutoSI: Delivery receipt DR-T3 already has a sales invoice." + Environment.NewLine, GSales.AutoCreateSI(Param("DR-T3", "SLSDRC")));
        }

        [Fact]
        public void ParameterChecksListEachMissingParameter()
        {
            // A default GearsParameter has null strings and _Factor 0, so each check fails and the
            // messages come in the order DocNo, UserID, TransType, Factor; the null connection is
            // not reported.
            string submit = GSales.SalesOrder_Submit(new Gears.GearsParameter());
            // The Factor message has a space before its newline, and the exact match depends on
            // it.
            Assert.Equal("Parameter Docno must not be empty!" + Environment.NewLine + "Parameter UserID must not be empty!" + Environment.NewLine +
                "Parameter Transtype must not be empty!" + Environment.NewLine + "Parameter Factor must be 1 or -1 " + Environment.NewLine, submit);
            // Only the table check fails here, since Param fills everything else; this message
            // also ends with a space.
            Assert.Equal("Parameter Table Name must not be empty! " + Environment.NewLine, GSales.SalesReturn_Post(Param("SR-T9", "SLSRTN")));
            Assert.Equal("Parameter Date must not be empty!" + Environment.NewLine, GSales.DRDispatchForward(Param("DR-T9", "SLSDRC"), ""));
            // An empty date and a null year are each reported as missing.
            Assert.Equal("Parameter Year must not be empty!" + Environment.NewLine, GSales.SalesForecast_UpdateABP(Param("SF-T9", "SLSFCT"), null, "GEARS", 1));
        }

        [Fact]
        public void ValidatingAMissingDocumentReturnsTheStandInsMessages()
        {
            string msg = GSales.DeliveryReceipt_Validate(Param("DR-NONE", "SLSDRC"));
            Assert.Equal("sp_validate_DeliveryReceipt: Document DR-NONE of type SLSDRC does not exist." + Environment.NewLine, msg);
            // Every other validator gets the delivery-receipt type; EndsWith skips the prefix,
            // which names a different procedure for each.
            foreach (var validate in new Func<Gears.GearsParameter, string>[] { GSales.SalesQuotation_Validate, GSales.SalesOrder_Validate,
                GSales.SalesInvoice_Validate, GSales.SalesReturn_Validate, GSales.SORevision_Validate, GSales.ChangeSODueDate_Validate, GSales.SalesForecast_Validate })
                Assert.EndsWith(": Document DR-NONE of type SLSDRC does not exist." + Environment.NewLine, validate(Param("DR-NONE", "SLSDRC")));
        }

        [Fact]
        public void ADocumentNumberWithAQuoteReachesTheDatabaseIntact()
        {
            // The apostrophe is quoted by Insert and Column, and submit must still find the same
            // row.
            Insert("SO-O'T4", "SLSORD", "N");
            Assert.Equal("", GSales.SalesOrder_Submit(Param("SO-O'T4", "SLSORD")));
            Assert.Equal("S", Column("SO-O'T4", "SLSORD", "Status"));
        }
    }
}
