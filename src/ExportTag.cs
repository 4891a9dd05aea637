using System;

namespace ExportServer
{
    /// <summary>
    /// A tag exported at one address (0 to 9999) of the server.
    /// </summary>
    public class ExportTag
    {
        public int address;
        public string tag = "";
    }
}
