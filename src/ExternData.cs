using System;
using System.Collections;

namespace ExportServer
{
    /// <summary>
    /// Data shared with the caller, which fills driverList with DriverItem before the dialogs open.
    /// </summary>
    public class ExternData
    {
        public static ArrayList driverList = new ArrayList();
    }
}
