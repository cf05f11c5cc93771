using System;

namespace EVTANEX
{
    /// <summary>
    /// The program's settings as config reads and writes them: the low irradiance threshold and
    /// the device ID text, one ID per "\r\n"-ended line.
    /// </summary>
    class globals_class
    {
        private string irr_threshold_low = "";
        private string dev_ids_tb_contents = "";

        public globals_class()
        {
        }

        //the folder under Documents that holds all of the program's files
        public string get_home_directory()
        {
            return "EVTANEX";
        }

        public string get_irr_threshold_low()
        {
            return irr_threshold_low;
        }

        public void set_irr_threshold_low(string threshold)
        {
            irr_threshold_low = threshold;
        }

        public string get_dev_ids_tb_contents()
        {
            return dev_ids_tb_contents;
        }

        // null clears the list
        public void set_dev_ids_tb_contents(string contents)
        {
            dev_ids_tb_contents = contents ?? "";
        }

        public void append_dev_ids_tb_contents(string contents)
        {
            dev_ids_tb_contents += contents;
        }
    }
}
