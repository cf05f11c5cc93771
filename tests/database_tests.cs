/*
 * Tests run against the live SQL database named by the FIELD-SQL-Database connection string. They
 * use a DatabaseFunctions object created with "user".
 */
using System.Configuration;
using System.Data.SqlClient;
using Xunit;

namespace EVTANEX.Tests
{
    public class database_tests
    {
        [Fact]
        public void test_table_access_returns_2_for_a_missing_table_or_column()
        {
            var db = new DatabaseFunctions("user");
            // an existing table and column give 0 whichever way the flag is set.
            Assert.Equal(0, db.test_table_access("MeterFieldData", "json_record", true));
            Assert.Equal(0, db.test_table_access("MeterFieldData", "json_record", false));
            Assert.Equal(2, db.test_table_access("NoSuchTable", "json_record", false));
            Assert.Equal(2, db.test_table_access("MeterFieldData", "no_such_column", false));
        }

        [Fact]
        public void an_inserted_record_reads_back()
        {
            // the insert returns 0 on success, and the stored json_record text reads back
            // unchanged.
            Assert.Equal(0, new DatabaseFunctions("user").insert_into_meter_field_data_table("{\"irr\":0.5}"));
            using (var sc = new SqlConnection(ConfigurationManager.ConnectionStrings["FIELD-SQL-Database"].ConnectionString))
            {
                sc.Open();
                Assert.Equal("{\"irr\":0.5}", new SqlCommand("SELECT TOP 1 [json_record] FROM [dbo].[MeterFieldData]", sc).ExecuteScalar());
            }
        }
    }
}
