using System;
using System.Collections;

namespace ExportServer
{
    /// <summary>
    /// One export server as FormOneServer edits it; a new one holds the dialog's own defaults.
    /// </summary>
    public class ClassServer
    {
        public int port = 1000;
        public string protocol = "";
        public string protocol_option = "";
        public ArrayList arrayTag = new ArrayList();
        public int nDisconnectTimeOutOnNoSignal = 10;
        public bool bUseTestValue = false;
        public bool bUseStatusTag = false;
        public string statusTag = "";
    }
}
