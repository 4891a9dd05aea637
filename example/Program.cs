/*
 * Runs the server dialog on its own, in the order the dialog needs. The shared driver list is
 * filled first, since the dialog offers its protocols from it. A server on port 5020 with protocol
 * Stub and tags at addresses 0 and 1 then goes in through SetStruct. Only an OK result is read
 * back through GetStruct and printed, one field or address=tag pair per line.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ExportServer
{
    /// <summary>
    /// Does the server list's part for one server: fills the driver list, hands the server to
    /// FormOneServer and, on OK, prints the edited server.
    /// </summary>
    class Program
    {
        [STAThread]
        static void Main()
        {
            DriverItem driver = new DriverItem();
            driver.name = "Stub";
            // A full path built from the program's folder, so the entry does not depend on the
            // current directory.
            driver.filename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StubDriver.dll");
            ExternData.driverList.Add(driver);

            ClassServer server = new ClassServer();
            server.port = 5020;
            server.protocol = "Stub";
            AddTag(server, 0, "Tank1.Level");
            AddTag(server, 1, "Pump1.Run");

            FormOneServer dlg = new FormOneServer();
            dlg.SetStruct(server);
            // Cancel ends the run without printing anything.
            if (dlg.ShowDialog() != DialogResult.OK) return;
            server = dlg.GetStruct();
            Console.WriteLine("port=" + server.port);
            Console.WriteLine("protocol=" + server.protocol);
            Console.WriteLine("protocol_option=" + server.protocol_option);
            Console.WriteLine("nDisconnectTimeOutOnNoSignal=" + server.nDisconnectTimeOutOnNoSignal);
            Console.WriteLine("bUseTestValue=" + server.bUseTestValue);
            Console.WriteLine("bUseStatusTag=" + server.bUseStatusTag);
            Console.WriteLine("statusTag=" + server.statusTag);
            foreach (ExportTag tag in server.arrayTag)
                Console.WriteLine(tag.address + "=" + tag.tag);
        }

        static void AddTag(ClassServer server, int address, string name)
        {
            ExportTag tag = new ExportTag();
            tag.address = address;
            tag.tag = name;
            server.arrayTag.Add(tag);
        }
    }
}
