using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;


namespace EVTANEX
{
    public class DataManipulation
    {
        public DataManipulation()
        {
        }

        /// <summary>
        /// Every header and cell is wrapped in double quotes so commas survive; quotes inside
        /// values are not doubled.
        /// </summary>
        public string datatable_to_CSV(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                sb.Append("\"" + dt.Columns[i].ColumnName + "\"");
                sb.Append((i == dt.Columns.Count - 1) ? "\n" : ",");
            }

            foreach (DataRow dr in dt.Rows)
            {
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    sb.Append("\"" + dr[i].ToString() + "\"");
                    sb.Append((i == dt.Columns.Count - 1) ? "\n" : ",");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same layout with ';' separators and no quoting, so a value containing ';' shifts the
        /// columns.
        /// </summary>
        public string datatable_to_SSV(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                sb.Append(dt.Columns[i].ColumnName);
                sb.Append((i == dt.Columns.Count - 1) ? "\n" : ";");
            }

            foreach (DataRow dr in dt.Rows)
            {
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    sb.Append(dr[i].ToString());
                    sb.Append((i == dt.Columns.Count - 1) ? "\n" : ";");
                }
            }
            return sb.ToString();
        }

        public List<List<string>> datatable_to_2D_list_of_strings(DataTable dt)
        {
            List<List<string>> return_list = new List<List<string>>(dt.Rows.Count);
            for (int r = 0; r<dt.Rows.Count; r++)  //readings
            {
                string[] temp_array = dt.Rows[r].ItemArray.Select(x => x.ToString()).ToArray();
                return_list.Add(temp_array.ToList());
            }
            return return_list;
        }

        /// <summary>
        /// Array cells are written as ';'-joined numbers so they fit in one comma-separated field;
        /// only double[] arrays are handled.
        /// </summary>
        public string datatable_to_string(DataTable dt)
        {
            string dt_return = null;
            //First we will loop for the table heading
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                if (i != dt.Columns.Count - 1)
                {
                    dt_return += dt.Columns[i].ColumnName + ",";
                }
                else
                {
                    dt_return += dt.Columns[i].ColumnName + "\n";
                }
            }
            //Now to add all the records in the table
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 0; j < dt.Rows[i].ItemArray.Length; j++)
                {
                    var temp = dt.Rows[i].ItemArray[j];
                    //Check for the double [] array in the new database
                    if (temp.GetType().IsArray)
                    {
                        // An empty array adds no ';' to remove, so its field is left empty.
                        foreach (var x in (double[])temp)
                        {
                            dt_return = dt_return + x + ";";
                        }
                        if (((double[])temp).Length > 0)
                            dt_return = dt_return.Remove(dt_return.Length - 1);
                    }
                    else
                    {
                        dt_return += temp;
                    }

                    if (j != dt.Rows[i].ItemArray.Length - 1)
                        dt_return += ",";
                    else
                        dt_return += "\n";
                }
            }
            return dt_return;
        }

        public string dataset_to_CSV(DataSet ds)
        {
            string csv = null;
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                csv += datatable_to_CSV(ds.Tables[i]);
            }
            return csv;
        }

        /// <summary>
        /// Returns null for an empty list: indexing Count - 1 throws and the catch swallows it.
        /// </summary>
        public string list_to_csv(List<string> list_of_strings)
        {
            string s_return = null;
            try
            {
                for (int i = 0; i < list_of_strings.Count - 1; i++)
                {
                    s_return = s_return + list_of_strings[i] + ",";
                }
                s_return = s_return + list_of_strings[list_of_strings.Count - 1];
            }
            catch
            {

            }
            return s_return;
        }
        /// <summary>
        /// Shifts the first date/time column of every row by utc_offset, writing it back in
        /// "yyyy-MM-dd HH:mm:ss" form. The input table is changed in place and returned.
        /// </summary>
        public DataTable adjust_for_utc_offset(DataTable dt, TimeSpan utc_offset) //shift back/forward rawdata time by utc offset amount
        {
            try
            {

                // Only the first row is checked for a date column; an empty table throws here and
                // is returned unchanged.
                string[] temp_array = dt.Rows[0].ItemArray.Select(x => x.ToString()).ToArray();

                //rawzsp or rawzrp
                int idx = -1;
                DateTime dt_val;
                for (int i = 0; i < temp_array.Length; i++)      //24 readings per row for rawzsp, 48 for rawzrp, minus the event number column 
                {
                    if (DateTime.TryParse(temp_array[i], out dt_val))   //this column is a date/time
                    {
                        idx = i;
                        break;
                    }
                }
                if (idx == -1)
                {
                    return dt;      //no date/time column in the table -- this shouldn't happen, but include to prevent program crash
                }

                else
                {
                    foreach (DataRow x_row in dt.Rows)
                    {
                        DateTime dt_1;
                        // A row whose date column is not a date stops the loop, leaving earlier
                        // rows already shifted.
                        if (!DateTime.TryParse(x_row[idx].ToString(), out dt_1))       //check to make sure the date/time column in each row is a date/time, else abort conversion
                            return dt;
                        x_row.SetField<string>(idx, dt_1.Add(utc_offset).ToString("yyyy-MM-dd HH:mm:ss"));   //shift the time by the utc offset -- this keeps the time in utc time
                    }
                    return dt;
                }
            }
            catch
            {
                return dt;
            }
        }

        /// <summary>
        /// The first line gives the column names; the last split piece is skipped since text ending
        /// in '\n' leaves an empty tail. Fields are split on bare commas, so quoted commas are not
        /// handled.
        /// </summary>
        public DataTable csv_string_to_datatable(string csv_string) //take a string in CSV format and return a data table 
        {
            var datatable_return = new DataTable();

            var lines = csv_string.Split('\n');

            foreach (string h in lines[0].Split(','))
            {
                var col = new DataColumn(h);
                col.AllowDBNull = true;
                datatable_return.Columns.Add(col);
            }
            for (int i = 1; i < lines.Length - 1; i++)
            {
                var col_values = lines[i].Split(',');
                // A row with more fields than there are columns throws; fewer fields leave the
                // remaining columns null.
                datatable_return.Rows.Add(col_values);
            }
            return datatable_return;
        }
    }
}
