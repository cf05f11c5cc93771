/*
 * Tests for the text conversions in core_class and DataManipulation, comparing exact strings with
 * "\n" line ends. The table helper builds two-column tables named A and B, adding one row per
 * argument array.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace EVTANEX.Tests
{
    public class csv_tests
    {
        static DataTable table(string name, params object[][] rows)
        {
            var dt = new DataTable(name);
            dt.Columns.Add("A");
            // column B is typed object so that a cell can hold a double[] for the array test.
            dt.Columns.Add("B", typeof(object));
            foreach (object[] r in rows)
            {
                dt.Rows.Add(r);
            }
            return dt;
        }

        [Fact]
        public void core_class_writes_tables_and_datasets_as_csv()
        {
            var ds = new DataSet();
            ds.Tables.Add(table("one", new object[] { "x", "1" }));
            ds.Tables.Add(table("two", new object[] { "y", "2" }, new object[] { "z", "3" }));
            Assert.Equal("A,B\nx,1\n", new core_class().datatable_to_CSV(ds.Tables[0]));
            // each table in the set is written with its own header line and no separator between
            // tables.
            Assert.Equal("A,B\nx,1\nA,B\ny,2\nz,3\n", new core_class().dataset_to_CSV(ds));
        }

        [Fact]
        public void data_manipulation_writes_quoted_csv_ssv_and_array_cells()
        {
            var dm = new DataManipulation();
            DataTable dt = table("t", new object[] { "x,y", "1" });
            // CSV output quotes every header and cell, while SSV uses unquoted semicolons, so the
            // comma inside "x,y" survives in both.
            Assert.Equal("\"A\",\"B\"\n\"x,y\",\"1\"\n", dm.datatable_to_CSV(dt));
            Assert.Equal("A;B\nx,y;1\n", dm.datatable_to_SSV(dt));
            // an array cell is written as its items joined by semicolons.
            Assert.Equal("A,B\nx,1;2;3\n", dm.datatable_to_string(table("t", new object[] { "x", new double[] { 1, 2, 3 } })));
        }

        [Fact]
        public void list_to_csv_joins_and_gives_null_for_an_empty_list()
        {
            var dm = new DataManipulation();
            Assert.Equal("a,b,c", dm.list_to_csv(new List<string> { "a", "b", "c" }));
            // an empty list gives null rather than an empty string.
            Assert.Null(dm.list_to_csv(new List<string>()));
        }

        [Fact]
        public void adjust_for_utc_offset_shifts_the_date_column_only_when_there_is_a_date()
        {
            var dm = new DataManipulation();
            DataTable dt = table("t", new object[] { "2026-01-05 23:30:00", "7" });
            // 23:30 on the 5th plus one hour crosses midnight to 00:30 on the 6th, and the result
            // keeps the same text format; the non-date cell is left alone.
            dm.adjust_for_utc_offset(dt, TimeSpan.FromHours(1));
            Assert.Equal("2026-01-06 00:30:00", dt.Rows[0][0]);
            Assert.Equal("7", dt.Rows[0][1]);

            // the date is found in either column position.
            DataTable event_first = table("t", new object[] { "7", "2026-01-05 23:30:00" });
            dm.adjust_for_utc_offset(event_first, TimeSpan.FromHours(1));
            Assert.Equal("7", event_first.Rows[0][0]);
            Assert.Equal("2026-01-06 00:30:00", event_first.Rows[0][1]);

            DataTable no_date = table("t", new object[] { "x", "y" });
            // with no date cell the table comes back unchanged and can be passed straight on.
            Assert.Equal("A;B\nx;y\n", dm.datatable_to_SSV(dm.adjust_for_utc_offset(no_date, TimeSpan.FromHours(1))));
        }

        [Fact]
        public void csv_string_to_datatable_reads_columns_and_rows()
        {
            DataTable dt = new DataManipulation().csv_string_to_datatable("A,B\nx,1\ny,2\n");
            // the header line becomes the column names, and the trailing newline adds no empty
            // row.
            Assert.Equal("A;B\nx;1\ny;2\n", new DataManipulation().datatable_to_SSV(dt));
        }
    }
}
