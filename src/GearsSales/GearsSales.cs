/*
 * Runs server-side workflow steps for sales documents. Each workflow method builds an EXECUTE
 * statement for a named stored procedure and returns the rows it produces as text. The path is
 * always the same: check the required inputs and return the collected error lines at once if any
 * check failed. Otherwise the method builds the statement from the inputs, passing string
 * arguments through SqlText. It runs the statement through RetriveData2 (RetriveData3 for
 * delivery-receipt submit) on gp._Connection and joins each result row's message with
 * Environment.NewLine. Each Submit method calls its matching Validate method first and runs its
 * submit procedure only when validation returns an empty string. An empty return means nothing was
 * reported; any other text is the list of messages.
 */
using GearsLibrary;
using System;
using System.Data;
using System.Data.Linq;
using System.Linq;
using static GearsLibrary.Gears;

namespace GearsSales
{
    /// <summary>
    /// Holds only static members, so callers use it without an instance; all per-call state travels
    /// in the GearsParameter argument.
    /// </summary>
    public class GSales
    {
        /// <summary>
        /// Static and public, so any caller can assign it and the value is shared process-wide; the
        /// stored-procedure calls in this class read gp._Connection rather than this field.
        /// </summary>
        public static string _connectionString;

        /// <summary>
        /// Returns whatever was last assigned to _connectionString, or null if nothing was
        /// assigned.
        /// </summary>
        public static string ConnectionString()
        {
            return _connectionString;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted T-SQL literal, e.g.
        /// O'Neil becomes O''Neil. A null input stays null; when concatenated into the statement, a
        /// C# null string adds nothing, so the literal becomes ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region Validation
        /// <summary>
        /// Checks that gp carries a document number and transaction type, then asks
        /// sp_validate_SalesQuotation for any blocking messages; SalesQuotation_Submit relies on an
        /// empty result meaning the quotation may go ahead.
        /// </summary>
        public static string SalesQuotation_Validate(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter DocNumber must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty! " + Environment.NewLine;
            }

            // Missing parameters are reported together, e.g. both DocNo and TransType empty gives
            // two lines, and the database is not called at all.
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }

            if (string.IsNullOrEmpty(msg))
            {
                // msg is always empty at this point because of the early return above. With DocNo
                // A1 and TransType SQ the statement is EXECUTE sp_validate_SalesQuotation
                // 'A1','SQ'.
                string _sp = "EXECUTE sp_validate_SalesQuotation '" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        // Each row must expose a column named Msg, otherwise the DataRow indexer
                        // throws. A row whose Msg is empty still adds Environment.NewLine, so msg
                        // becomes non-empty and a calling Submit method stops.
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            // Empty string when no parameter failed and the procedure returned no rows; otherwise
            // one line per message.
            return msg;
        }

        #endregion
        #region Submit
        /// <summary>
        /// Requires DocNo, UserId, TransType and a non-zero Factor, then reruns validation and only
        /// then calls sp_submit_SalesQuotation; the three stages short-circuit, so a failure at any
        /// stage returns that stage's messages and skips the rest.
        /// </summary>
        public static string SalesQuotation_Submit(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter Docno must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._UserId))
            {
                msg = msg + "Parameter UserID must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty!" + Environment.NewLine;
            }

            // Only zero is rejected here; any other value of Factor passes this check and is
            // forwarded to the procedure unchanged.
            if (gp._Factor == 0)
            {
                msg = msg + "Parameter Factor must be 1 or -1 " + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            if (string.IsNullOrEmpty(msg))
            {
                // DocNo and TransType are already known to be non-empty, so in practice this call
                // only runs the validation procedure; its messages replace msg and decide whether
                // the submit runs.
                msg = SalesQuotation_Validate(gp);

            }
            if (string.IsNullOrEmpty(msg))
            {
                // Factor is written inside quotes like the string arguments, e.g. DocNo A1, user
                // U1, Factor -1, TransType SQ gives EXECUTE sp_submit_SalesQuotation
                // 'A1','U1','-1','SQ'.
                string _sp = "EXECUTE sp_submit_SalesQuotation '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return msg;
        }
        #endregion
        #region Validation
        /// <summary>
        /// Same checks and message collection as SalesQuotation_Validate, but the messages come
        /// from sp_validate_SalesOrder; SalesOrder_Submit depends on this returning empty before it
        /// submits.
        /// </summary>
        public static string SalesOrder_Validate(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter DocNumber must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty! " + Environment.NewLine;
            }

            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }

            if (string.IsNullOrEmpty(msg))
            {
                // The quote right after the procedure name opens the first literal, giving EXECUTE
                // sp_validate_SalesOrder'A1','SO' for DocNo A1 and TransType SO.
                string _sp = "EXECUTE sp_validate_SalesOrder'" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return msg;
        }

        #endregion
        #region Submit
        /// <summary>
        /// Sales-order counterpart of SalesQuotation_Submit: parameter checks, then
        /// SalesOrder_Validate, then sp_submit_SalesOrder, each stage running only if the previous
        /// one left msg empty.
        /// </summary>
        public static string SalesOrder_Submit(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter Docno must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._UserId))
            {
                msg = msg + "Parameter UserID must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty!" + Environment.NewLine;
            }

            if (gp._Factor == 0)
            {
                msg = msg + "Parameter Factor must be 1 or -1 " + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            if (string.IsNullOrEmpty(msg))
            {
                // Messages from validation become the return value as they are; a single returned
                // row is enough to block the submit below.
                msg = SalesOrder_Validate(gp);

            }
            if (string.IsNullOrEmpty(msg))
            {


                string _sp = "EXECUTE sp_submit_SalesOrder '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }

                }
            }
            return msg;
        }
        #endregion
        #region Validation
        /// <summary>
        /// Collects blocking messages for a delivery receipt from sp_validate_DeliveryReceipt after
        /// the same DocNo and TransType checks; DeliveryReceipt_Submit runs it before submitting.
        /// </summary>
        public static string DeliveryReceipt_Validate(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter DocNumber must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty! " + Environment.NewLine;
            }

            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }

            if (string.IsNullOrEmpty(msg))
            {
                string _sp = "EXECUTE sp_validate_DeliveryReceipt'" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return msg;
        }

        #endregion
        #region Submit
        /// <summary>
        /// Delivery-receipt submit with the same three stages as the other Submit methods; it
        /// differs only in the procedure name and in running the statement through RetriveData3.
        /// </summary>
        public static string DeliveryReceipt_Submit(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter Docno must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._UserId))
            {
                msg = msg + "Parameter UserID must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty!" + Environment.NewLine;
            }

            if (gp._Factor == 0)
            {
                msg = msg + "Parameter Factor must be 1 or -1 " + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            if (string.IsNullOrEmpty(msg))
            {
                msg = DeliveryReceipt_Validate(gp);

            }
            if (string.IsNullOrEmpty(msg))
            {


                string _sp = "EXECUTE sp_submit_DeliveryReceipt '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                // This is the only call in the class made through RetriveData3; the result is read
                // the same way, by the Msg column of each row.
                DataTable dt = RetriveData3(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }

                }
            }
            return msg;
        }
        #endregion
        #region Post

        /// <summary>
        /// Runs the general-ledger entry procedure for a delivery receipt. It has no validation
        /// stage, so only the parameter checks below stand between the caller and
        /// sp_GLEntryDeliveryReceipt.
        /// </summary>
        public static string DeliveryReceipt_Post(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter Docno must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._UserId))
            {
                msg = msg + "Parameter UserID must not be empty!" + Environment.NewLine;
            }
            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty!" + Environment.NewLine;
            }

            if (gp._Factor == 0)
            {
                msg = msg + "Parameter Factor must be 1 or -1 " + Environment.NewLine;
            }
            // Table is required here as well as by SalesReturn_Post; it is sent to the procedure
            // as a quoted string argument.
            if (string.IsNullOrEmpty(gp._Table))
            {
                msg = msg + "Parameter Table Name must not be empty! " + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            //post
            if (string.IsNullOrEmpty(msg))
            {
                // Unlike the Submit statements, Factor is appended without quotes, e.g. DocNo A1,
                // user U1, table T, TransType DR, Factor 1 gives EXECUTE sp_GLEntryDeliveryReceipt
                // 'A1','U1','T','DR',1.
                string _sp = "EXECUTE sp_GLEntryDeliveryReceipt '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + SqlText(gp._Table) + "','" + SqlText(gp._TransType) + "'," + gp._Factor;
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        // Reads the first column by position rather than by name, so the
                        // procedure's message column can have any name as long as it comes first.
                        msg = msg + xRow[0].ToString() + Environment.NewLine;
                    }
                }
            }
            return msg;
        }
        #endregion
        #region Validation
        /// <summary>
        /// Checks DocNo and TransType, then gathers messages from sp_validate_SalesInvoice; an
        /// empty result is what lets SalesInvoice_Submit proceed.
        /// </summary>
        public static string SalesInvoice_Validate(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter DocNumber must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty! " + Environment.NewLine;
            }

            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }

            if (string.IsNullOrEmpty(msg))
            {
                string _sp = "EXECUTE sp_validate_SalesInvoice'" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return msg;
        }

        #endregion
        #region Submit
        /// <summary>
        /// Sales-invoice submit: parameter checks, SalesInvoice_Validate, then
        /// sp_submit_SalesInvoice, stopping at the first stage that yields any text.
        /// </summary>
        public static string SalesInvoice_Submit(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter Docno must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._UserId))
            {
                msg = msg + "Parameter UserID must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty!" + Environment.NewLine;
            }

            if (gp._Factor == 0)
            {
                msg = msg + "Parameter Factor must be 1 or -1 " + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            if (string.IsNullOrEmpty(msg))
            {
                // Result of validation replaces msg as it is, so the caller sees the procedure's
                // own messages rather than a summary.
                msg = SalesInvoice_Validate(gp);

            }
            if (string.IsNullOrEmpty(msg))
            {
                string _sp = "EXECUTE sp_submit_SalesInvoice '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return msg;
        }
        #endregion
        #region Validation
        /// <summary>
        /// Checks DocNo and TransType, then gathers blocking messages from sp_validate_SalesReturn
        /// for use by SalesReturn_Submit.
        /// </summary>
        public static string SalesReturn_Validate(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter DocNumber must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty! " + Environment.NewLine;
            }

            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }

            if (string.IsNullOrEmpty(msg))
            {
                string _sp = "EXECUTE sp_validate_SalesReturn'" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return msg;
        }

        #endregion
        #region Submit
        /// <summary>
        /// Sales-return submit with the same short-circuiting stages as the other Submit methods,
        /// ending in sp_submit_SalesReturn.
        /// </summary>
        public static string SalesReturn_Submit(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter Docno must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._UserId))
            {
                msg = msg + "Parameter UserID must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty!" + Environment.NewLine;
            }

            if (gp._Factor == 0)
            {
                msg = msg + "Parameter Factor must be 1 or -1 " + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            if (string.IsNullOrEmpty(msg))
            {
                msg = SalesReturn_Validate(gp);

            }
            if (string.IsNullOrEmpty(msg))
            {


                // Factor is sent inside quotes here, while SalesReturn_Post sends it unquoted.
                string _sp = "EXECUTE sp_submit_SalesReturn '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }

                }
            }
            return msg;
        }
        #endregion

        #region Post

        /// <summary>
        /// Posts general-ledger entries for a sales return. It has the same inputs and statement
        /// layout as DeliveryReceipt_Post and has no validation stage.
        /// </summary>
        public static string SalesReturn_Post(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter Docno must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._UserId))
            {
                msg = msg + "Parameter UserID must not be empty!" + Environment.NewLine;
            }
            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty!" + Environment.NewLine;
            }

            if (gp._Factor == 0)
            {
                msg = msg + "Parameter Factor must be 1 or -1 " + Environment.NewLine;
            }
            if (string.IsNullOrEmpty(gp._Table))
            {
                msg = msg + "Parameter Table Name must not be empty! " + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            //post
            if (string.IsNullOrEmpty(msg))
            {
                // Argument order is DocNo, UserId, Table, TransType, then the unquoted Factor; the
                // procedure receives them positionally, so this order must match its parameter
                // list.
                string _sp = "EXECUTE sp_GLEntrySalesReturn '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + SqlText(gp._Table) + "','" + SqlText(gp._TransType) + "'," + gp._Factor;
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        // First column by position, as in DeliveryReceipt_Post; every other method
                        // reads the column named Msg.
                        msg = msg + xRow[0].ToString() + Environment.NewLine;
                    }
                }
            }
            return msg;
        }
        #endregion
        #region Validation
        /// <summary>
        /// Checks DocNo and TransType, then collects messages from sp_validate_SORevision;
        /// SORevision_Submit requires this to come back empty.
        /// </summary>
        public static string SORevision_Validate(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter DocNumber must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty! " + Environment.NewLine;
            }

            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }

            if (string.IsNullOrEmpty(msg))
            {
                string _sp = "EXECUTE sp_validate_SORevision'" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return msg;
        }

        #endregion
        #region Submit
        /// <summary>
        /// Revision submit: parameter checks, SORevision_Validate, then sp_submit_SORevision, each
        /// stage running only when the previous one produced no text.
        /// </summary>
        public static string SORevision_Submit(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter Docno must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._UserId))
            {
                msg = msg + "Parameter UserID must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty!" + Environment.NewLine;
            }

            if (gp._Factor == 0)
            {
                msg = msg + "Parameter Factor must be 1 or -1 " + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            if (string.IsNullOrEmpty(msg))
            {
                msg = SORevision_Validate(gp);

            }
            if (string.IsNullOrEmpty(msg))
            {
                // Same positional layout as the other submit statements: DocNo, UserId, quoted
                // Factor, TransType.
                string _sp = "EXECUTE sp_submit_SORevision'" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return msg;
        }
        #endregion

        #region Validation
        /// <summary>
        /// Checks DocNo and TransType, then collects messages from sp_validate_ChangeSODueDate for
        /// ChangeSODueDate_Submit to act on.
        /// </summary>
        public static string ChangeSODueDate_Validate(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter DocNumber must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty! " + Environment.NewLine;
            }

            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }

            if (string.IsNullOrEmpty(msg))
            {
                string _sp = "EXECUTE sp_validate_ChangeSODueDate'" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return msg;
        }

        #endregion
        #region Submit
        /// <summary>
        /// Due-date change submit with the same three stages, ending in sp_submit_ChangeSODueDate.
        /// </summary>
        public static string ChangeSODueDate_Submit(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter Docno must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._UserId))
            {
                msg = msg + "Parameter UserID must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty!" + Environment.NewLine;
            }

            if (gp._Factor == 0)
            {
                msg = msg + "Parameter Factor must be 1 or -1 " + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            if (string.IsNullOrEmpty(msg))
            {
                msg = ChangeSODueDate_Validate(gp);

            }
            if (string.IsNullOrEmpty(msg))
            {
                // Reached only when both the parameter checks and ChangeSODueDate_Validate
                // produced no text.
                string _sp = "EXECUTE sp_submit_ChangeSODueDate'" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return msg;
        }
        #endregion


        #region Validation
        /// <summary>
        /// Checks DocNo and TransType, then collects messages from sp_validate_SalesForecast;
        /// SalesForecast_Submit stops on any of them.
        /// </summary>
        public static string SalesForecast_Validate(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter DocNumber must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty! " + Environment.NewLine;
            }

            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }

            if (string.IsNullOrEmpty(msg))
            {
                string _sp = "EXECUTE sp_validate_SalesForecast'" + SqlText(gp._DocNo) + "','" + SqlText(gp._TransType) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return msg;
        }

        #endregion
        #region Submit
        /// <summary>
        /// Forecast submit: parameter checks, SalesForecast_Validate, then sp_submit_SalesForecast,
        /// with the same short-circuit on any non-empty text.
        /// </summary>
        public static string SalesForecast_Submit(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter Docno must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._UserId))
            {
                msg = msg + "Parameter UserID must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty!" + Environment.NewLine;
            }

            if (gp._Factor == 0)
            {
                msg = msg + "Parameter Factor must be 1 or -1 " + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            if (string.IsNullOrEmpty(msg))
            {
                msg = SalesForecast_Validate(gp);

            }
            if (string.IsNullOrEmpty(msg))
            {
                // Same argument order as the other submit statements, so the procedure receives
                // DocNo, UserId, Factor and TransType positionally.
                string _sp = "EXECUTE sp_submit_SalesForecast'" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return msg;
        }
        #endregion

        #region Approved
        /// <summary>
        /// Approves a forecast through sp_Approved_SalesForecast. It is selected by year, item
        /// category and version rather than by document, so gp supplies only the user, transaction
        /// type and connection.
        /// </summary>
        public static string SalesForecast_Approved(GearsParameter gp, string itemcategory, int ver, string year)
        {

            string msg = "";

            // DocNo is the only input checked, yet it is not passed to the procedure; year,
            // itemcategory, UserId and TransType may be empty and are then sent as ''.
            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter Docno must not be empty!" + Environment.NewLine;
            }

            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            //approved
            if (string.IsNullOrEmpty(msg))
            {
                // ver is written inside quotes as a string literal, e.g. year Y, user U1,
                // TransType SF, category C, ver 2 gives EXECUTE
                // [sp_Approved_SalesForecast]'Y','U1','SF','C','2'.
                string _sp = "EXECUTE [sp_Approved_SalesForecast]'" + SqlText(year) + "','" + SqlText(gp._UserId) + "','" + SqlText(gp._TransType) + "','" + SqlText(itemcategory) + "','" + ver + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return msg;
        }
        #endregion


        #region Update
        /// <summary>
        /// Calls sp_UpdateABPinfo for a year, item category and version; gp is used only for its
        /// connection, so none of its fields are checked.
        /// </summary>
        public static string SalesForecast_UpdateABP(GearsParameter gp, String year, String itemcategory, int version)
        {

            string msg = "";

            // Year is the only required input; an empty or null itemcategory passes and is sent as
            // ''.
            if (string.IsNullOrEmpty(year))
            {
                msg = msg + "Parameter Year must not be empty!" + Environment.NewLine;
            }

            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            if (string.IsNullOrEmpty(msg))
            {
                // Argument order is year, itemcategory, then version in quotes, e.g. exec
                // [sp_UpdateABPinfo] 'Y','C','3'.
                string _sp = "exec [sp_UpdateABPinfo] '" + SqlText(year) + "','" + SqlText(itemcategory) + "','" + version + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                // No row-count check here; with zero rows the loop does nothing and msg stays
                // empty, the same result the guarded methods produce.
                foreach (DataRow xRow in dt.Rows)
                {
                    msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                }
            }
            return msg;
        }
        #endregion

        #region Force Close
        /// <summary>
        /// Calls sp_ForceClose for one document. It requires DocNo, UserId and TransType but not
        /// Factor, and there is no validation stage.
        /// </summary>
        public static string ForceClose(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter Docno must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._UserId))
            {
                msg = msg + "Parameter UserID must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty!" + Environment.NewLine;
            }

            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }

            if (string.IsNullOrEmpty(msg))
            {
                // Statement arguments are DocNo, UserId and TransType in that order, each quoted.
                string _sp = "EXECUTE sp_ForceClose '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + SqlText(gp._TransType) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);

                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }
            }
            return msg;
        }

        #endregion

        #region Dispatch And Forward


        /// <summary>
        /// Calls sp_DispatchAndForward for one document with a caller-supplied date string; all
        /// five inputs must be present before the procedure runs.
        /// </summary>
        public static string DRDispatchForward(GearsParameter gp, string Date)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter Docno must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._UserId))
            {
                msg = msg + "Parameter UserID must not be empty!" + Environment.NewLine;
            }
            if (gp._Factor == 0)
            {
                msg = msg + "Parameter Factor must be 1 or -1 " + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._TransType))
            {
                msg = msg + "Parameter Transtype must not be empty" + Environment.NewLine;
            }
            // Date is only checked for being non-empty; its format is not checked here and it is
            // sent as the quoted text it arrives in.
            if (string.IsNullOrEmpty(Date))
            {
                msg = msg + "Parameter Date must not be empty!" + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }

            if (string.IsNullOrEmpty(msg))
            {
                // Positional order is DocNo, UserId, quoted Factor, TransType, Date, e.g. EXECUTE
                // sp_DispatchAndForward 'A1','U1','1','DR','D'.
                string _sp = "EXECUTE sp_DispatchAndForward '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "','" + gp._Factor + "','" + SqlText(gp._TransType) + "','" + SqlText(Date) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);

                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }


            }
            return msg;
        }
        #endregion

        #region Update Items from PRJO
        /// <summary>
        /// Calls sp_generate_PRJO with the document number and user. Both are required, TransType
        /// and Factor are neither checked nor sent, and there is no validation stage.
        /// </summary>
        public static string GeneratePRJO(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter Docno must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._UserId))
            {
                msg = msg + "Parameter UserID must not be empty!" + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            string _sp = "";


            if (string.IsNullOrEmpty(msg))
            {
                // msg is always empty here, so this statement runs whenever both required
                // parameters were present.
                _sp = "EXECUTE sp_generate_PRJO '" + SqlText(gp._DocNo) + "','" + SqlText(gp._UserId) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }

            }
            return msg;
        }
        #endregion

        #region Create Sales Invoice
        /// <summary>
        /// Calls sp_AutoSI for one document and returns its messages; UserId must be present even
        /// though only DocNo is sent to the procedure.
        /// </summary>
        public static string AutoCreateSI(GearsParameter gp)
        {

            string msg = "";

            if (string.IsNullOrEmpty(gp._DocNo))
            {
                msg = msg + "Parameter Docno must not be empty!" + Environment.NewLine;
            }

            if (string.IsNullOrEmpty(gp._UserId))
            {
                msg = msg + "Parameter UserID must not be empty!" + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            string _sp = "";
            if (string.IsNullOrEmpty(msg))
            {
                // The statement has a single argument, e.g. EXECUTE sp_AutoSI 'A1' for DocNo A1;
                // each returned row's Msg becomes one line of the result.
                _sp = "EXECUTE sp_AutoSI '" + SqlText(gp._DocNo) + "'";
                DataTable dt = RetriveData2(_sp, gp._Connection);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow xRow in dt.Rows)
                    {
                        msg = msg + xRow["Msg"].ToString() + Environment.NewLine;
                    }
                }

            }
            return msg;
        }
        #endregion


    }
}
