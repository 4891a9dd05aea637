using System;

namespace ExportServer
{
    /// <summary>
    /// A protocol driver: its name and the full path of its assembly.
    /// </summary>
    public class DriverItem
    {
        public string name = "";
        public string filename = "";
    }
}
