/*
 * Saves and restores program settings as "key,value" text lines in the Inventory folder, moving
 * them in and out of the shared globals_class object. write_software_configuration emits an
 * irradiance threshold line and one "Device ID" line per ID, and read_software_configuration feeds
 * each line back through interpret_configuration_line, which rebuilds the same state. The g
 * property must be set before any method runs; read_software_configuration uses it before its try
 * block. Each read or write method returns 0 on success and 1 on any error.
 */
using System;
using System.IO;
using System.Linq;

namespace EVTANEX
{
    class config
    {
        core_class core_c;
        public globals_class g { get; set; }
        public config()
        {
            core_c = new core_class();

        }

        /// <summary>
        /// Only the text before the first comma is matched; other keys are ignored, and a matching
        /// line with no comma throws to the caller. Device IDs are appended with "\r\n", rebuilding
        /// the multi-line ID text.
        /// </summary>
        public void interpret_configuration_line(string cfg_line)
        {
            string[] comma_split = cfg_line.Split(',');
            if (comma_split[0].Equals("Irradiance Threshold Low"))
            {
                g.set_irr_threshold_low(comma_split[1]);
            }
            if (comma_split[0].Equals("Device ID"))
            {
                g.append_dev_ids_tb_contents(comma_split[1] + "\r\n");
            }
        }

        public int write_software_configuration()   //writes device configuration to hard drive
        {
            try
            {
                // A fixed file name with no timestamp, so each write replaces the previous
                // settings.
                string file_path = core_c.get_file_name(g, "Inventory", "DALDAVEL_config", "txt", false);
                StreamWriter sw = new StreamWriter(file_path, false);
                sw.WriteLine("Irradiance Threshold Low," + g.get_irr_threshold_low());

                // The ID text uses "\r\n" separators; empty entries are dropped so no blank
                // "Device ID," line is written.
                var dev_ids = g.get_dev_ids_tb_contents().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                for (int i = 0; i < dev_ids.Count; i++)
                {
                    sw.WriteLine("Device ID," + dev_ids[i]);
                }
                sw.Close();
            }
            catch
            {
                return 1;
            }
            return 0;
        }

        public int read_software_configuration()   //reads device configuration from hard drive
        {
            // Clearing first keeps a re-read from appending the same IDs twice.
            g.set_dev_ids_tb_contents(null);
            StreamReader sr = null;
            try
            {
                string file_path = core_c.get_file_name(g, "Inventory", "DALDAVEL_config", "txt", false);
                sr = new StreamReader(file_path);
                string input_line;
                while ((input_line = sr.ReadLine()) != null)
                {
                    interpret_configuration_line(input_line);
                }
                sr.Close();
            }
            catch
            {
                sr?.Close();
                return 1;
            }

            return 0;
        }

        public int read_device_ids_from_file() //for debugging purposes
        {
            try
            {
                string file_path = core_c.get_file_name(g, "Inventory", "DALDAVEL_device_ids", "txt", false);
                StreamReader sr = new StreamReader(file_path);
                // Each file line becomes one "\r\n"-terminated ID, replacing the previous list.
                g.set_dev_ids_tb_contents(null);
                string input_line;
                while ((input_line = sr.ReadLine()) != null)
                {
                    g.append_dev_ids_tb_contents(input_line + "\r\n");
                }
                sr.Close();
            }
            catch
            {
                return 1;
            }
            return 0;
        }

        public int write_device_ids_to_file()  //for debugging purposes
        {
            try
            {
                string file_path = core_c.get_file_name(g, "Inventory", "DALDAVEL_device_ids", "txt", false);
                StreamWriter sw = new StreamWriter(file_path, false);
                // Blank lines are dropped, so the file holds one ID per line.
                var dev_ids = g.get_dev_ids_tb_contents().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                for (int i = 0; i < dev_ids.Count; i++)
                {
                    sw.WriteLine(dev_ids[i]);
                }
                sw.Close();
            }
            catch
            {
                return 1;
            }
            return 0;
        }
    }
}
