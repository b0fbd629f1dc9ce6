/*
 * Maps integer error codes to message text, filled from an XML file or an embedded XML resource.
 * Lookups return a fallback text for unknown codes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;

/// error source for verification center handling defaults to resource xml

namespace Misazo.Imaging.Capturing
{
    internal class VCErrorDefinisions : Dictionary<int, string>
    {
        
        public void LoadFromXML(string file)
        {
            // Clearing first makes each load replace the earlier table. Every table's rows are
            // read with column 0 as the code and column 1 as the message, and a repeated code
            // makes Add throw.
            Clear();
            DataSet ds = new DataSet();
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                ds.ReadXml(fs);

            DataTableCollection tables = ds.Tables;
            foreach (DataTable dt in tables)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Only decimal codes are parsed here, so a code written with a 0x prefix
                    // throws a FormatException.
                    int key = Convert.ToInt32((string)dr[0]);
                    Add(key, (string)dr[1]);
                }
            }
        }

        public void LoadFromRes(string resource)
        {
            Clear();
            DataSet ds = new DataSet();
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
                ds.ReadXml(stream);

            DataTableCollection tables = ds.Tables;
            foreach (DataTable dt in tables)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Some error codes a hex numbers.
                    string error = (string)dr[0];
                    int value=0;
                    if (error.StartsWith("0x"))
                        value = Convert.ToInt32(error, 16);
                    else
                        value = Convert.ToInt32(error);
                    Add(value, (string)dr[1]);
                }
            }
        }

        public string GetErrorMessage(int error)
        {
            // If error message not found, return the default message.
            string text;
            if (!TryGetValue(error, out text))
                return string.Format("Unknown Error {0}", error);
            
            return this[error];
        }
    }
}
