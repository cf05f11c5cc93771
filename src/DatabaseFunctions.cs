/*
 * Checks that a SQL Server table can be read and stores JSON records in a table, using one
 * connection built from the "FIELD-SQL-Database" connection string in the application config. Each
 * method opens that shared connection, runs one command, closes it again and reports the outcome
 * as an integer code, with 0 meaning success. Because the connection is a field, calls must not
 * overlap: opening an already open connection throws and is reported as code 1.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Threading;


namespace EVTANEX
{
    public class DatabaseFunctions
    {
        SqlConnection sc;
        /// <summary>
        /// Appended to every table name in queries; the constructor sets it empty.
        /// </summary>
        string table_suffix;
        public DatabaseFunctions(string signed_in_user)
        {
            string connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["FIELD-SQL-Database"].ConnectionString;
            sc = new SqlConnection(connectionString);
            table_suffix = "";
        } 
        public int test_table_access(string table_name, string col_name, bool add_suffix)
        {
            try
            {
                sc.Open();
            }
            catch
            {
                return 1; //no internet connection available
            }
            Thread.Sleep(100);  //wait for open connection
            // Doubling ']' keeps the name inside its bracket-quoted identifier, so "a]b" is sent
            // as [a]]b].
            string safe_table_name = (table_name ?? "").Replace("]", "]]");
            string safe_col_name = (col_name ?? "").Replace("]", "]]");
            string query_string = null;
            if (add_suffix)
            {
                query_string = "SELECT TOP 1 [" + safe_col_name + "] FROM [dbo].[" + safe_table_name + table_suffix + "]";
            }
            else
            {
                query_string = "SELECT TOP 1 [" + safe_col_name + "] FROM [dbo].[" + safe_table_name + "]";
            }
            try
            {
                SqlDataAdapter adapter = new SqlDataAdapter(query_string, sc);
                DataSet ds = new DataSet("sample");
                // Any failure reading the schema or the single row closes the connection and
                // returns 2.
                adapter.FillSchema(ds, SchemaType.Source, "result_table1"); 
                adapter.Fill(ds, "result_table1");
            }
            catch
            {
                sc.Close();
                return 2;  //error accessing table
            }

            sc.Close();

            return 0;
        }

        public int insert_into_meter_field_data_table(string json_record)
        {
            try
            {
                sc.Open();
            }
            catch
            {
                return 1;   //no connection
            }

            // Codes: 1 open failed, 3 insert failed, 2 insert and close both failed, 4 close after
            // a successful insert failed.
            string query_string = "INSERT INTO [dbo].[MeterFieldData" + table_suffix + "] VALUES( \n" +
                "@json_record\n" +
                ")";
            var cmd = new SqlCommand(query_string, sc);
            cmd.Parameters.AddWithValue("@json_record", json_record ?? "");

            try
            {
                // Zero removes the command time limit.
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();
            }
            catch
            {
                try
                {
                    sc.Close();
                }
                catch
                {
                    return 2;
                }
                return 3;
            }

            try
            {
                sc.Close();
            }
            catch
            {
                return 4;
            }
            return 0;

        }
    }
}
