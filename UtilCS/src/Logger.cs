/*
 * Writes diagnostics through System.Diagnostics.Trace. It writes either a plain message or a "name
 * = value" line, where a null value prints as the word null.
 */
using System.Diagnostics;

namespace UtilCS
{
    public class Logger
    {
        public static void log(string msg)
        {
            Trace.WriteLine(msg);
        }

        public static void log<T>(string name, T value)
        {
            string str = name + " = ";
            if (value == null)
            {
                str += "null";
            }
            else
            {
                str += value.ToString();
            }

            Trace.WriteLine(str);
        }
    }
}
