// Stand-in for a protocol driver of the export server: an assembly of its own that the server
// dialog loads by file, whose ClassExportGate2 edits the protocol's option text in a small dialog.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace StubDriver
{
    public class ClassExportGate2
    {
        /// <summary>Returns 1 with the edited text in option on OK; 0, option unchanged, on Cancel.</summary>
        public int ProtocolOption(ref string option)
        {
            Form dlg = new Form();
            dlg.Text = "Protocol Option";
            dlg.ClientSize = new Size(320, 80);
            dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
            TextBox text = new TextBox();
            text.Name = "textBoxOption";
            text.Text = option;
            text.Bounds = new Rectangle(10, 12, 300, 20);
            Button ok = new Button();
            ok.Name = "buttonOK";
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Bounds = new Rectangle(150, 45, 75, 25);
            Button cancel = new Button();
            cancel.Name = "buttonCancel";
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Bounds = new Rectangle(235, 45, 75, 25);
            dlg.Controls.AddRange(new Control[] { text, ok, cancel });
            dlg.AcceptButton = ok;
            dlg.CancelButton = cancel;
            if (dlg.ShowDialog() != DialogResult.OK) return 0;
            option = text.Text;
            return 1;
        }
    }
}
