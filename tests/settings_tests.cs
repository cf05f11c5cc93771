/*
 * Tests for saving and loading the configuration, the device ID file and the wireless device list.
 * All of these files are resolved under the Inventory folder through inventory_file. The last test
 * checks that a new main window shows the saved settings. Because the baselines tests also write
 * these shared files, the assembly attribute below stops tests from running in parallel.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EVTANEX.Tests
{
    public class settings_tests
    {
        internal static string inventory_file(string prefix, string extension)
        {
            return new core_class().get_file_name(new globals_class(), "Inventory", prefix, extension, false);
        }

        [Fact]
        public void configuration_and_device_ids_file_give_back_the_same_ids()
        {
            var g = new globals_class();
            var cfg = new config();
            cfg.g = g;
            g.set_irr_threshold_low("0.25");
            g.set_dev_ids_tb_contents("ABC\r\nDEF");
            // the second pass writes over files left by the first and must read back the same
            // values, so writing replaces a file rather than adding to it.
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(0, cfg.write_software_configuration());
                // the threshold is cleared so the read has to restore it.
                g.set_irr_threshold_low("");
                Assert.Equal(0, cfg.read_software_configuration());
                Assert.Equal("0.25", g.get_irr_threshold_low());
                // the IDs come back with a CRLF after each one, even though the text that was set
                // had none after the last.
                Assert.Equal("ABC\r\nDEF\r\n", g.get_dev_ids_tb_contents());

                Assert.Equal(0, cfg.write_device_ids_to_file());
                // reading the ID file replaces the whole text box contents.
                g.set_dev_ids_tb_contents("XYZ");
                Assert.Equal(0, cfg.read_device_ids_from_file());
                Assert.Equal("ABC\r\nDEF\r\n", g.get_dev_ids_tb_contents());
            }
        }

        [Fact]
        public void reading_missing_files_returns_1()
        {
            File.Delete(inventory_file("DALDAVEL_config", "txt"));
            File.Delete(inventory_file("DALDAVEL_device_ids", "txt"));
            var g = new globals_class();
            var cfg = new config();
            cfg.g = g;
            g.set_dev_ids_tb_contents("ABC\r\n");
            // a missing ID file returns 1 and leaves the contents as they were.
            Assert.Equal(1, cfg.read_device_ids_from_file());
            Assert.Equal("ABC\r\n", g.get_dev_ids_tb_contents());
            Assert.Equal(1, cfg.read_software_configuration());
            // a missing configuration file also returns 1, but it clears the device IDs to an
            // empty string.
            Assert.Equal("", g.get_dev_ids_tb_contents());
        }

        [Fact]
        public void wireless_device_list_is_read_in_order_and_a_bad_line_changes_nothing()
        {
            string list_file = inventory_file("wireless device list", "csv");
            // each line holds an address and a port separated by a comma.
            File.WriteAllText(list_file, "127.0.0.1,5005\r\n127.0.0.2,5006\r\n");
            var addresses = new List<string>();
            var ports = new List<string>();
            Assert.Equal(0, new core_class().read_network_address_file(new globals_class(), ref addresses, ref ports));
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, addresses);
            Assert.Equal(new[] { "5005", "5006" }, ports);

            // the line without a comma makes the read return 1, the good first line is not added,
            // and the earlier lists are kept as they were.
            File.WriteAllText(list_file, "127.0.0.3,5007\r\nno comma\r\n");
            Assert.Equal(1, new core_class().read_network_address_file(new globals_class(), ref addresses, ref ports));
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, addresses);
            Assert.Equal(new[] { "5005", "5006" }, ports);
            File.Delete(list_file);
        }

        [Fact]
        public void main_window_starts_with_the_saved_settings()
        {
            // the configuration file holds one name,value pair per line, with one Device ID line
            // for each ID.
            File.WriteAllText(inventory_file("DALDAVEL_config", "txt"), "Irradiance Threshold Low,0.5\r\nDevice ID,ABC\r\nDevice ID,DEF\r\n");
            File.WriteAllText(inventory_file("wireless device list", "csv"), "127.0.0.1,5005\r\n");
            using (var md = new Multi_Device())
            {
                TabControl tabs = (TabControl)md.Controls[0];
                // the second tab holds the settings: [1] is the low irradiance threshold and [3]
                // is the device ID text.
                Control.ControlCollection settings = tabs.TabPages[1].Controls;
                Assert.Equal("0.5", settings[1].Text);
                Assert.Equal("ABC\r\nDEF\r\n", settings[3].Text);
                Control.ControlCollection baselines_page = tabs.TabPages[0].Controls;
                // before any fetch the Baselines page holds its 8 fixed controls; [1] lists the
                // saved IDs and [3] shows the first wireless device as address:port.
                Assert.Equal(8, baselines_page.Count);
                Assert.Equal(new object[] { "ABC", "DEF" }, ((ComboBox)baselines_page[1]).Items.Cast<object>());
                Assert.Equal("127.0.0.1:5005", baselines_page[3].Text);
            }
        }
    }
}
