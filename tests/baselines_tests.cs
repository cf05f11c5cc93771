using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Xunit;

namespace EVTANEX.Tests
{
    public class baselines_tests
    {
        /// <summary>
        /// folder named by the DEVICE_DATA environment variable, holding one CSV file per device
        /// ID; the bad-value test writes its copied file there.
        /// </summary>
        static string device_data = Environment.GetEnvironmentVariable("DEVICE_DATA");

        //the Baselines page of a shown main window whose wireless device list points at the device stand-in
        static Control.ControlCollection baselines_page()
        {
            // overwrites the shared list file on every call, which is one reason the assembly
            // turns off parallel test runs.
            File.WriteAllText(settings_tests.inventory_file("wireless device list", "csv"), "127.0.0.1," + Environment.GetEnvironmentVariable("DEVICE_PORT") + "\r\n");
            var md = new Multi_Device();
            md.Show();
            return ((TabControl)md.Controls[0]).TabPages[0].Controls;
        }

        /// <summary>
        /// page[1] takes the device ID, page[6] chooses column charts when checked (line charts
        /// otherwise), and page[7] starts the fetch.
        /// </summary>
        static void get_baselines(Control.ControlCollection page, string device_id, bool column)
        {
            page[1].Text = device_id;
            ((RadioButton)page[6]).Checked = column;
            ((Button)page[7]).PerformClick();
        }

        [Fact]
        public void get_baselines_draws_one_chart_per_baseline_oldest_first()
        {
            Control.ControlCollection page = baselines_page();
            get_baselines(page, "RTG1001", false);
            // the page has 8 fixed controls, so a count of 10 means two charts were appended, at
            // indexes 8 and 9.
            Assert.Equal(10, page.Count);
            var first = (Chart)page[8];
            var second = (Chart)page[9];
            // the expected title is built with the current culture's DateTime and double
            // formatting, not fixed text.
            Assert.Equal("Device ID=RTG1001; Add On=1; Add On Name=UV-A Probe; Date=" + new DateTime(2026, 3, 2, 9, 15, 0)
                + "; Dose=" + 2.364 + "; Dose Time=5; Peak Irr=" + 0.62, first.Titles[0].Text);
            Assert.Equal("Device ID=RTG1001; Add On=2; Add On Name=UV-C Probe; Date=" + new DateTime(2026, 6, 18, 14, 40, 30)
                + "; Dose=" + 2.135 + "; Dose Time=8; Peak Irr=" + 0.35, second.Titles[0].Text);
            // the second baseline gives 250 points whose first column runs from 0 to 8, and 8
            // matches its Dose Time.
            DataTable points = second.DataManipulator.ExportSeriesValues().Tables[0];
            Assert.Equal(250, points.Rows.Count);
            Assert.Equal(0.0, points.Rows[0][0]);
            Assert.Equal(8.0, (double)points.Rows[249][0], 9);
            Assert.Equal(SeriesChartType.Line, first.Series[0].ChartType);

            // fetching again on the same page keeps the count at 10, so the old charts are
            // replaced and not added to.
            get_baselines(page, "RTG1001", true);
            Assert.Equal(10, page.Count);
            Assert.Equal(SeriesChartType.Column, ((Chart)page[9]).Series[0].ChartType);
        }

        [Fact]
        public void a_baseline_with_a_bad_value_is_left_out()
        {
            string[] lines = File.ReadAllLines(Path.Combine(device_data, "RTG1001.csv"));
            // replaces the 101st line with a non-numeric value; only the Add On=1 chart remains,
            // so this line falls in the other baseline.
            lines[100] = "Irr,x";
            File.WriteAllText(Path.Combine(device_data, "BAD1001.csv"), string.Join("\r\n", lines) + "\r\n");
            Control.ControlCollection page = baselines_page();
            get_baselines(page, "BAD1001", false);
            Assert.Equal(9, page.Count);
            Assert.StartsWith("Device ID=BAD1001; Add On=1;", ((Chart)page[8]).Titles[0].Text);
        }
    }
}
