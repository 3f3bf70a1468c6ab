/*
 * Reads an INI-style text file into a flat list of section, key and value entries, in file order.
 * Lines whose first non-blank character is ';' are skipped, and a line starting with '[' sets the
 * section for the entries after it. Any other line containing '=' becomes an entry, and lines
 * without '=' are dropped. Keys before the first header get an empty section. If the file cannot
 * be read, the error is swallowed and an empty list comes back.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PrilaVex
{
    public class AircraftCfgData
    {
        public string Section;
        public string Key;
        public string Value;
        public AircraftCfgData(string section, string key, string value)
        {
            Section = section;
            Key = key;
            Value = value;
        }
    }
    public class AircraftCfg
    {
        public static List<AircraftCfgData> FromFile(string file)
        {
            List<AircraftCfgData> items = new List<AircraftCfgData>();
            try
            {
                string section = "";
                string[] lines = File.ReadAllLines(file);


                foreach (string line in lines)
                {
                    if (!line.TrimStart().StartsWith(";"))
                    {
                        if (line.Trim().StartsWith("["))
                        {
                            section = line.Trim().Replace("[", "").Replace("]", "");
                        }
                        else
                        {
                            string[] data = line.Split('=');
                            if (data.Length > 1)
                            {
                                // Only the first two '='-separated parts are kept, so 'a=b=c'
                                // yields value 'b'. Every double quote is removed from the value.
                                items.Add(new AircraftCfgData(section, data[0].Trim(), data[1].Trim().Replace("\"", "")));
                            }

                        }


                    }

                }
            }
            catch (Exception)
            {

            }
            return items;
        }
    }

}
