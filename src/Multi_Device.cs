/*
 * Builds the main window's two tabs by hand and hands one globals_class instance to both the form
 * and config. At start-up it reads the stored configuration, copies it into the Settings controls,
 * and fills the address list from the network address file. The Settings buttons move text between
 * the controls and the globals around each config call. Get Baselines turns the chosen list index
 * into an RTG_Interface and passes it to baselines, along with the device ID text and the chart
 * kind.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EVTANEX
{
    /// <summary>
    /// The main window: the Baselines page fetches and charts a device's baselines, the Settings
    /// page edits, saves and loads the configuration.
    /// </summary>
    class Multi_Device : Form
    {
        globals_class g;
        config cfg;
        core_class core_c;
        /// <summary>
        /// Filled in parallel by read_network_address_file, so entry i of both lists is one device.
        /// address_cb lists them in the same order, which lets its SelectedIndex pick both.
        /// </summary>
        List<string> ip_addresses = new List<string>();
        List<string> udp_ports = new List<string>();
        TabPage baselines_page;
        ComboBox dev_id_cb;
        ComboBox address_cb;
        RadioButton column_rb;
        TextBox irr_threshold_tb;
        TextBox dev_ids_tb;

        public Multi_Device()
        {
            g = new globals_class();
            cfg = new config();
            // This is set before the first config call below, so cfg has the same globals that
            // show_settings later displays.
            cfg.g = g;
            core_c = new core_class();
            Text = "EVTANEX";
            Size = new Size(820, 760);

            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            baselines_page = new TabPage("Baselines");
            baselines_page.AutoScroll = true;
            TabPage settings_page = new TabPage("Settings");
            tabs.TabPages.Add(baselines_page);
            tabs.TabPages.Add(settings_page);
            Controls.Add(tabs);

            //baselines removes every control after these 8 before it draws its charts
            add_control(baselines_page, new Label(), "Device ID", 5, 15, 65);
            // Left as an editable drop-down because get_baselines_click reads its Text, so a typed
            // ID that isn't in the list is sent as well.
            dev_id_cb = (ComboBox)add_control(baselines_page, new ComboBox(), "", 70, 12, 120);
            add_control(baselines_page, new Label(), "Device address", 200, 15, 90);
            address_cb = (ComboBox)add_control(baselines_page, new ComboBox(), "", 290, 12, 130);
            // A fixed list keeps the shown entry in step with the two address lists;
            // get_baselines_click uses only the index.
            address_cb.DropDownStyle = ComboBoxStyle.DropDownList;
            add_control(baselines_page, new Label(), "Chart", 430, 15, 40);
            RadioButton line_rb = (RadioButton)add_control(baselines_page, new RadioButton(), "Line", 470, 12, 55);
            // Both radio buttons sit on baselines_page, so they form one group; Column stays off
            // until it is chosen.
            line_rb.Checked = true;
            column_rb = (RadioButton)add_control(baselines_page, new RadioButton(), "Column", 525, 12, 70);
            add_control(baselines_page, new Button(), "Get Baselines", 600, 10, 110).Click += get_baselines_click;

            add_control(settings_page, new Label(), "Irradiance Threshold Low", 10, 15, 150);
            irr_threshold_tb = (TextBox)add_control(settings_page, new TextBox(), "", 170, 12, 100);
            add_control(settings_page, new Label(), "Device IDs", 10, 45, 150);
            dev_ids_tb = (TextBox)add_control(settings_page, new TextBox(), "", 170, 42, 200);
            dev_ids_tb.Multiline = true;
            dev_ids_tb.ScrollBars = ScrollBars.Vertical;
            dev_ids_tb.Height = 200;
            add_control(settings_page, new Button(), "Save Configuration", 400, 10, 170).Click += (s, e) => settings_action(cfg.write_software_configuration, "Saving the configuration", true);
            add_control(settings_page, new Button(), "Load Configuration", 400, 40, 170).Click += (s, e) => settings_action(cfg.read_software_configuration, "Loading the configuration", false);
            add_control(settings_page, new Button(), "Write Device IDs File", 400, 70, 170).Click += (s, e) => settings_action(cfg.write_device_ids_to_file, "Writing the device IDs file", true);
            add_control(settings_page, new Button(), "Read Device IDs File", 400, 100, 170).Click += (s, e) => settings_action(cfg.read_device_ids_from_file, "Reading the device IDs file", false);

            //files missing at the first start leave the controls empty
            cfg.read_software_configuration();
            // This runs after the read, so the controls show the loaded values; the read's return
            // value is ignored, so unlike the Load button nothing is reported here.
            show_settings();
            // Only a 0 result fills the list; otherwise address_cb stays empty and SelectedIndex
            // stays -1.
            if (core_c.read_network_address_file(g, ref ip_addresses, ref udp_ports) == 0)
            {
                for (int i = 0; i < ip_addresses.Count; i++)
                {
                    address_cb.Items.Add(ip_addresses[i] + ":" + udp_ports[i]);
                }
                if (address_cb.Items.Count > 0)
                {
                    address_cb.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Sets only text, position and width, so heights stay at each control's default unless
        /// changed afterwards, as for dev_ids_tb. Returns the same control so callers can cast it
        /// or attach a Click handler.
        /// </summary>
        private Control add_control(Control parent, Control c, string text, int x, int y, int width)
        {
            c.Text = text;
            c.Location = new Point(x, y);
            c.Width = width;
            parent.Controls.Add(c);
            return c;
        }

        //globals into the text boxes and the device ID list
        private void show_settings()
        {
            irr_threshold_tb.Text = g.get_irr_threshold_low();
            dev_ids_tb.Text = g.get_dev_ids_tb_contents();
            // Cleared first so that repeated loads don't pile up old IDs.
            dev_id_cb.Items.Clear();
            // CR and LF both act as separators and empty entries are dropped, so "A\r\n\r\nB\r\n"
            // gives two items, A and B; a duplicated ID is listed twice.
            foreach (string id in g.get_dev_ids_tb_contents().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                dev_id_cb.Items.Add(id);
            }
        }

        //saving actions take the text boxes into the globals first; loading actions show the globals after
        private void settings_action(Func<int> action, string action_name, bool save)
        {
            if (save)
            {
                // Copied before the action runs, so a write stores what is on screen now, not what
                // was last loaded.
                g.set_irr_threshold_low(irr_threshold_tb.Text);
                g.set_dev_ids_tb_contents(dev_ids_tb.Text);
            }
            if (action() != 0)
            {
                MessageBox.Show(action_name + " failed.");
            }
            if (!save)
            {
                // This runs even after a failed load, so the controls show whatever the globals
                // hold at that point.
                show_settings();
            }
        }

        private void get_baselines_click(object sender, EventArgs e)
        {
            int idx = address_cb.SelectedIndex;
            // With no address selected (SelectedIndex -1) the link gets a null address and port,
            // so getbaselines can't connect and returns 1.
            RTG_Interface rtg = (idx < 0) ? new RTG_Interface(null, null) : new RTG_Interface(ip_addresses[idx], udp_ports[idx]);
            new baselines(g.get_home_directory(), baselines_page, dev_id_cb.Text, rtg, column_rb.Checked ? 1 : 0);
        }
    }
}
