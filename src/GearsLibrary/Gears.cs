/*
 * Holds the parameter object passed to the GSales methods and a helper that runs one SQL statement
 * against a connection string and returns its rows as a DataTable.
 */
using System.Data;
using System.Data.SqlClient;

namespace GearsLibrary
{
    public class Gears
    {
        public class GearsParameter
        {
            public string _DocNo;
            public string _UserId;
            public string _TransType;
            public string _Table;
            public string _Connection;
            public int _Factor;
        }

        public static DataTable RetriveData2(string sql, string connection)
        {
            DataTable dt = new DataTable();
            using (SqlConnection conn = new SqlConnection(connection))
            using (SqlDataAdapter da = new SqlDataAdapter(sql, conn))
            {
                // Fill opens the closed connection itself and closes it afterwards; a statement
                // that returns no rows leaves dt empty.
                da.Fill(dt);
            }
            return dt;
        }

        public static DataTable RetriveData3(string sql, string connection)
        {
            return RetriveData2(sql, connection);
        }
    }
}
