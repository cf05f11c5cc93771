/*
 * Shared helpers for file paths, device address lists, CSV export and chart setup. get_file_name
 * builds every path under the user's Documents folder, and read_network_address_file uses it to
 * load IP and port pairs. datatable_to_CSV and dataset_to_CSV turn exported chart data into text,
 * which save_chart_to_CSV writes to a file; save_chart_to_clipboard copies the chart image
 * instead. configure_generic_chart gives a new chart the area, legend, title and optional series
 * that other code reaches at index 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Net.Sockets;
using System.Data;
using System.IO;

namespace EVTANEX
{
    //methods that are used throughout the whole program
    class core_class
    {
        public core_class()
        {
        }

        //returns a file path and name based on the subfolder and prefix.
        public string get_file_name(globals_class glb, string sub_folder, string prefix, string extension, bool auto_file_name)
        {
            try
            {
                // The path is Documents, then the home directory from globals_class, then
                // sub_folder; missing folders are created. Any exception returns the string
                // "Error" in place of a path.
                string folder = System.IO.Path.Combine(System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), glb.get_home_directory()), sub_folder);
                if (!System.IO.Directory.Exists(folder))
                {
                    System.IO.Directory.CreateDirectory(folder);
                }
                string file_name;
                if (auto_file_name)
                {
                    // Auto names add a timestamp in day-month-year and 24-hour hhmmss form, so
                    // saves at least a second apart get distinct names.
                    file_name = prefix + " " + DateTime.Now.ToString("dd-MMM-yyyy HHmmss") + "." + extension;
                }
                else
                {
                    file_name = prefix  + "." + extension;
                }
                return System.IO.Path.Combine(folder, file_name);
            }
            catch
            {
                return "Error";
            }
        }
        /// <summary>
        /// Each line is "IP,port"; extra fields are ignored. The ref lists are replaced only after
        /// the whole file reads, so on error (missing file, line without a comma) they keep their
        /// old contents and 1 is returned.
        /// </summary>
        public int read_network_address_file(globals_class g, ref List<string> IP_address, ref List<string> udp_port)
        {
            var IP_address_temp = new List<string>();
            var udp_port_temp = new List<string>();
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(get_file_name(g, "Inventory", "wireless device list", "csv", false));
                {
                    string dev_temp;
                    while ((dev_temp = sr.ReadLine()) != null)
                    {
                        string[] comma_split = dev_temp.Split(',');
                        IP_address_temp.Add(comma_split[0]);
                        udp_port_temp.Add(comma_split[1]);
                    }
                }
                sr.Close();
            }
            catch
            {
                sr?.Close();
                return 1; //error reading device IP list
            }

            IP_address = IP_address_temp;
            udp_port = udp_port_temp;
            return 0;
        }

        public void apply_device_settings(Multi_Device md, RTG_Interface rtg, globals_class g)
        {
           
        }

        /// <summary>
        /// Writes a header of column names, then one line per row, with fields joined by ',' and
        /// each line ended by '\n'; a table with no columns yields an empty string.
        /// </summary>
        public string datatable_to_CSV(System.Data.DataTable dt)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                sb.Append(dt.Columns[i].ColumnName);
                sb.Append((i == dt.Columns.Count - 1) ? "\n" : ",");
            }

            foreach (System.Data.DataRow dr in dt.Rows)
            {
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    sb.Append(dr[i].ToString());
                    sb.Append((i == dt.Columns.Count - 1) ? "\n" : ",");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Tables are appended back to back, each with its own header line; with no tables the
        /// result is null.
        /// </summary>
        public string dataset_to_CSV(System.Data.DataSet ds)
        {
            string csv = null;
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                csv += datatable_to_CSV(ds.Tables[i]);
            }
            return csv;
        }

        /// <summary>
        /// Same export as the baselines "Save to CSV" handler but without the metadata rows; the
        /// sender must be a MenuItem whose context menu was opened on a Chart, and each exported
        /// table needs at least two columns.
        /// </summary>
        public void save_chart_to_CSV(object sender, EventArgs e)
        {
            var saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog1.Filter = "CSV File|*.csv";
            saveFileDialog1.CheckFileExists = false;
            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    var ds = ((System.Windows.Forms.DataVisualization.Charting.Chart)((System.Windows.Forms.MenuItem)sender).GetContextMenu().SourceControl).DataManipulator.ExportSeriesValues();
                    for (int j = 0; j < ds.Tables.Count; j++)
                    {
                        ds.Tables[j].Columns[0].ColumnName = "Time(s)";
                        ds.Tables[j].Columns[1].ColumnName = "W/cm2";
                    }
                    string csv = dataset_to_CSV(ds);
                    File.WriteAllText(saveFileDialog1.FileName, csv);
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("Error saving to CSV");
                }
            }
        }

        public void save_chart_to_clipboard(object sender, EventArgs e)
        {
            // The chart is found as the source control of the menu the clicked item belongs to.
            var chart_sender = (System.Windows.Forms.DataVisualization.Charting.Chart)((System.Windows.Forms.MenuItem)sender).GetContextMenu().SourceControl;

            MemoryStream ms = new MemoryStream();
            // Renders the chart as a BMP into memory and places that bitmap on the clipboard.
            chart_sender.SaveImage(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            System.Windows.Forms.Clipboard.SetImage(new System.Drawing.Bitmap(ms));
        }
        /// <summary>
        /// Callers rely on the fixed order here: ChartAreas[0], Titles[0] and, when series_name is
        /// not null, Series[0]. The anchor lets the chart widen with its container while keeping
        /// its height.
        /// </summary>
        public void configure_generic_chart(System.Windows.Forms.DataVisualization.Charting.Chart c, string chart_title, string series_name)
        {
            var chartarea = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            var legend = new System.Windows.Forms.DataVisualization.Charting.Legend();
            if (series_name != null)
            {
                var series = new System.Windows.Forms.DataVisualization.Charting.Series();
                series.Name = series_name;
                c.Series.Add(series);
            }
            var title = new System.Windows.Forms.DataVisualization.Charting.Title();

            chartarea.Name = "ChartArea1";
            c.ChartAreas.Add(chartarea);
            c.Legends.Add(legend);
            legend.Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Bottom;
            c.Location = new System.Drawing.Point(0, 0);
            c.Name = "chart1";
            title.Name = "Title1";
            title.Text = chart_title;
            c.Titles.Add(title);
            c.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
        }
    }
}
