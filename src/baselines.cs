/*
 * Loads a device's stored baselines through RTG_Interface, parses them into records and draws one
 * chart per record on a tab page, oldest first. The constructor does all of this in order: clear
 * old charts, fetch lines, parse them into bl_data, sort by date, then build and place each chart;
 * a failure shows a message and leaves the page without new charts. bl_data then stays as the
 * source for the "Save all to CSV" export, while "Save to CSV" reads one chart's title and points
 * back out of the chart itself. All charts share one context menu whose source control tells the
 * handlers which chart was clicked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms;

namespace EVTANEX
{
    class baselines
    {
        private TabPage tp;
        private int chart_type;
        private List<Chart> charts;
        private string core_root_dir;
        private string device_id;
        /// <summary>
        /// Parsed baselines, sorted by date after loading; index d matches charts[d].
        /// </summary>
        List<baseline_info> bl_data;
        /// <summary>
        /// One stored baseline: its header values plus 250 evenly timed irradiance samples.
        /// </summary>
        struct baseline_info
        {
            public DateTime baseline_date;
            public int add_on_num;
            public string add_on_name;
            public double dose;
            public double dose_time;
            public double peak_irradiance;
            public double device_temp;
            public List<double> x_values;
            public List<double> y_values;
        }
        /// <summary>
        /// chart_type_in 0 draws lines; any other value draws columns.
        /// </summary>
        public baselines(string core_root, TabPage tab_page, string dev_id, RTG_Interface rtg, int chart_type_in)
        {
            tp = tab_page;
            chart_type = chart_type_in;
            charts = new List<Chart>();
            core_root_dir = core_root;
            device_id = dev_id;
            bl_data = new List<baseline_info>();

            ContextMenu save_chart_context_menu = new ContextMenu();
            core_class core_c = new core_class();
            save_chart_context_menu.MenuItems.Add("Copy to Clipboard", new EventHandler(core_c.save_chart_to_clipboard));
            save_chart_context_menu.MenuItems.Add("Save to CSV", new EventHandler(save_metadata_and_chart_to_CSV));
            save_chart_context_menu.MenuItems.Add("Save all to CSV", new EventHandler(save_all_charts_to_CSV));


            //dispose of any charts before drawing new ones; disposing a chart removes it from the page
            while (tp.Controls.Count > 8)
            {
                tp.Controls[tp.Controls.Count - 1].Dispose();
            }
            Application.DoEvents();

            List<string> baseline_data = new List<string>();
            // A non-zero return from getbaselines or an empty result ends construction with no
            // charts drawn.
            if (rtg.getbaselines(device_id, ref baseline_data) != 0 || baseline_data.Count == 0)
            {
                MessageBox.Show("Error reading data or no baselines found for this device ID.");
                return;
            }
            // A record that fails to parse is skipped, not reported, so this check can pass with
            // nothing loaded; the count test below covers that case.
            if(move_baseline_data_to_structure(baseline_data) != 0)
            {
                MessageBox.Show("Error parsing data.");
                return;
            }
            if (bl_data.Count == 0)
            {
                MessageBox.Show("No baselines found for this device ID.");
                return;
            }

            // Sorting here sets the top-to-bottom order of the charts and the left-to-right order
            // of columns in the "Save all to CSV" file.
            bl_data.Sort(delegate (baseline_info s1, baseline_info s2) { return s1.baseline_date.CompareTo(s2.baseline_date); });

            for (int d = 0; d < bl_data.Count; d++)
            {
                charts.Add(new Chart());
                // The title uses "Key=value" pairs joined by "; ", which
                // save_metadata_and_chart_to_CSV splits back into CSV rows, so the two must keep
                // the same format.
                string title_text = "Device ID=" + dev_id + "; Add On=" + bl_data[d].add_on_num.ToString() + "; Add On Name="
                    + bl_data[d].add_on_name.Replace("\r", "") + "; Date=" + bl_data[d].baseline_date.ToString() + "; Dose=" + bl_data[d].dose.ToString() + "; Dose Time=" + bl_data[d].dose_time.ToString()
                    + "; Peak Irr=" + bl_data[d].peak_irradiance.ToString();
                // Creates the chart area, legend, title and the single series named "Data" that
                // Series[0] refers to below.
                core_c.configure_generic_chart(charts[d], title_text, "Data");

                // Charts are 300 pixels tall and stacked 310 apart below a 50-pixel top band, so
                // chart 2 starts at y = 670.
                charts[d].Location = new System.Drawing.Point(0, 50 + (d * 310));
                charts[d].Size = new System.Drawing.Size(tp.Width, 300);

                charts[d].ChartAreas[0].AxisX.LabelStyle.Format = "{0:0.00}";
                //everything is best viewed with 10 grid lines. grid lines should always exist at 0 and end of acq period
                if (bl_data[d].dose_time > 0)
                {
                    // Ten intervals across the dose time, e.g. 5 s gives a grid line every 0.5 s;
                    // the guard skips a zero or negative spacing.
                    charts[d].ChartAreas[0].AxisX.MajorGrid.Interval = bl_data[d].dose_time / 10;
                    charts[d].ChartAreas[0].AxisX.Interval = bl_data[d].dose_time / 10;
                }

                charts[d].ChartAreas[0].AxisX.Title = "Time (seconds)";
                charts[d].ChartAreas[0].AxisY.Title = "Irradiance (W/cm2)";

                // The same menu is shared by every chart; handlers find the clicked chart through
                // the menu's SourceControl.
                charts[d].ContextMenu = save_chart_context_menu;
                tp.Controls.Add(charts[d]);

                // x_values and y_values each hold 250 points, built in load_bl_struct.
                charts[d].Series[0].Points.DataBindXY(bl_data[d].x_values, bl_data[d].y_values);
                foreach (Series s in charts[d].Series)
                {
                    if (chart_type == 0)
                    {
                        s.ChartType = SeriesChartType.Line;
                    }
                    else
                    {
                        s.ChartType = SeriesChartType.Column;
                    }

                    s.BorderWidth = 3;
                    // Chart keywords: series name, X to two decimals, and Y.
                    s.ToolTip = "#SER: #VALX{0.00}, #VALY";
                    s.Font = new System.Drawing.Font("Consolas", 8);
                }
            }
        }
        public void save_metadata_and_chart_to_CSV(object sender, EventArgs e)
        {
            string csv = null;
            core_class core_c = new core_class();
            var saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "CSV File|*.csv";
            saveFileDialog1.CheckFileExists = false;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The clicked chart is the control that opened the shared context menu.
                    Chart chart = (Chart)((MenuItem)sender).GetContextMenu().SourceControl;
                    //data table metadata
                    string[] title_text_split = chart.Titles[0].Text.Split(';');
                    foreach (string t in title_text_split)
                    {
                        // Each title piece such as " Dose=1.5" becomes the row "Dose,1.5"; a piece
                        // without '=' throws and ends the save with the error message.
                        string[] var_split = t.Trim().Split('=');
                        csv += var_split[0] + "," + var_split[1] + "\n";
                        if (var_split[0] == "Dose Time")
                        {
                            // The result is discarded; a Dose Time that is not a number throws
                            // here, so no file is written.
                            Convert.ToDouble(var_split[1]);
                        }
                    }

                    //data columns
                    var ds = chart.DataManipulator.ExportSeriesValues();
                    // Renames the exported X and Y columns of each series table before they are
                    // appended under the metadata rows.
                    for (int j = 0; j < ds.Tables.Count; j++)
                    {
                        ds.Tables[j].Columns[0].ColumnName = "Time(s)";
                        ds.Tables[j].Columns[1].ColumnName = "W/cm2";
                    }
                    csv += core_c.dataset_to_CSV(ds);
                    System.IO.File.WriteAllText(saveFileDialog1.FileName, csv);
                }
                catch
                {
                    MessageBox.Show("Error saving to CSV");
                }
            }

        }
        /// <summary>
        /// Builds one row of the combined export: a label, then each chart's value separated by
        /// ",,", so each value lands above that chart's time column. With two charts, var_id 3
        /// gives "Dose,1.5,,2". Values outside 0 to 5 yield only the separators.
        /// </summary>
        private String CSV_metadata(int var_id)    //var id 0=add on num, 1=title, 2=date, 3=dose, 4=dose time, 5=peak irr
        {
            string csv = null;
            switch (var_id)
            {
                case 0:
                    csv = csv + "Add On Number,";
                    break;
                case 1:
                    csv = csv + "Add On Name,";
                    break;
                case 2:
                    csv = csv + "Acquisition Time Stamp,";
                    break;
                case 3:
                    csv = csv + "Dose,";
                    break;
                case 4:
                    csv = csv + "Dose Time,";
                    break;
                case 5:
                    csv = csv + "Peak Irradiance,";
                    break;
            }
            for (int d = 0; d < bl_data.Count; d++)     //cycle through charts
            {
                switch (var_id)
                {
                    case 0:
                        csv = csv + bl_data[d].add_on_num.ToString();
                        break;
                    case 1:
                        csv += bl_data[d].add_on_name.Replace("\r", "");
                        break;
                    case 2:
                        csv = csv + bl_data[d].baseline_date.ToString();
                        break;
                    case 3:
                        csv = csv + bl_data[d].dose.ToString();
                        break;
                    case 4:
                        csv = csv + bl_data[d].dose_time.ToString();
                        break;
                    case 5:
                        csv = csv + bl_data[d].peak_irradiance.ToString();
                        break;
                }
                if (d < bl_data.Count - 1)
                {
                    csv = csv + ",,";
                }
            }
            return csv;
        }
        public void save_all_charts_to_CSV(object sender, EventArgs e)
        {
            //abbreviated version of the routine above, since the metadata has been added to every chart already
            var saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "CSV File|*.csv";
            saveFileDialog1.CheckFileExists = false;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(saveFileDialog1.FileName, false);
                    string x = "Device ID,";
                    // Same layout as CSV_metadata: "Device ID,ID,,ID" for two charts.
                    for (int d = 0; d < bl_data.Count; d++)     //cycle through charts
                    {
                        x = x + device_id;
                        if (d < bl_data.Count - 1)
                        {
                            x = x + ",,";
                        }
                    }
                    sw.WriteLine(x);
                    // Six rows, one per var_id 0 to 5 of CSV_metadata.
                    for (int d = 0; d < 6; d++)
                    {
                        sw.WriteLine(CSV_metadata(d));
                    }

                    // The leading comma leaves the label column empty, so each "Time(s),W/cm2"
                    // pair starts under its chart's metadata value.
                    x = ",";
                    for (int d = 0; d < bl_data.Count; d++)     //cycle through charts
                    {
                        x = x + "Time(s),W/cm2";
                        if (d < bl_data.Count - 1)
                        {
                            x = x + ",";
                        }
                    }
                    sw.WriteLine(x);

                    // Row count comes from the first baseline; every baseline has 250 points from
                    // load_bl_struct, so the same index is valid in each.
                    for (int d = 0; d < bl_data[0].x_values.Count; d++)  //cycle through values in each chart
                    {
                        x = ",";
                        for (int dd = 0; dd < bl_data.Count; dd++)   //cycle through charts
                        {
                            x = x + bl_data[dd].x_values[d].ToString() + "," + bl_data[dd].y_values[d].ToString();
                            if (dd < bl_data.Count - 1)
                            {
                                x = x + ",";
                            }
                        }
                        sw.WriteLine(x);
                    }
                    sw.Close();
                }
                catch
                {
                    MessageBox.Show("Error saving to CSV");
                }
            }
        }
        /// <summary>
        /// Reads the 257 lines starting at idx, the "Add On" line itself included, and keeps the
        /// second comma field of each: fields 0 to 6 are add-on number, name, date, dose, dose
        /// time, peak irradiance and device temperature, and fields 7 to 256 are the 250 irradiance
        /// samples. Too few lines, a line with no comma or an unparseable value returns 1, and
        /// bl_in may then be partly filled.
        /// </summary>
        private int load_bl_struct(ref baseline_info bl_in, List<string> bd, int idx)
        {

            List<string> col_info = new List<string>();

            try
            {
                for (int d = idx; d < idx + 257; d++)
                {
                    string[] index_split = bd[d].Split(',');
                    col_info.Add(index_split[1]);
                }
                bl_in.add_on_num = Convert.ToInt32(col_info[0]);
                bl_in.add_on_name = col_info[1];
                bl_in.baseline_date = Convert.ToDateTime(col_info[2]);
                bl_in.dose = Convert.ToDouble(col_info[3]);
                bl_in.dose_time = Convert.ToDouble(col_info[4]);
                bl_in.peak_irradiance = Convert.ToDouble(col_info[5]);
                bl_in.device_temp = Convert.ToDouble(col_info[6]);
                bl_in.x_values = new List<double>();
                bl_in.y_values = new List<double>();
                for (int d = 0; d < 250; d++)
                {
                    // Spreads the samples evenly from 0 to dose_time: with dose_time 10, sample 0
                    // is at 0 s, sample 1 at about 0.040 s and sample 249 at 10 s.
                    bl_in.x_values.Add((d / 249.0) * bl_in.dose_time);
                    bl_in.y_values.Add(Convert.ToDouble(col_info[d + 7]));
                }
            }
            catch
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Starts a record at each line whose first field is "Add On" and adds it only if
        /// load_bl_struct returns 0, so bad records are dropped silently; 1 is returned only if the
        /// scan itself throws.
        /// </summary>
        private int move_baseline_data_to_structure(List<string> bd)
        {
            try
            {
                for (int d = 0; d < bd.Count; d++)
                {
                    string[] temp = bd[d].Split(',');
                    if (temp[0] == "Add On")
                    {
                        baseline_info bl_temp = new baseline_info();
                        if (load_bl_struct(ref bl_temp, bd, d) == 0)
                        {
                            bl_data.Add(bl_temp);
                        }
                    }
                }
            }
            catch
            {
                return 1;
            }
            return 0;
        }
    }
}
