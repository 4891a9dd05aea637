// Stand-in for DialogTag, the tag database's picker. It offers the tags of a plain tag file,
// tags.csv in the program's folder, one tag a line as type,name,description with type AI, AO,
// DI, DO or ST; with no file there are no tags. Only the members that the server dialog calls.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DialogTag
{
    public class FormSelectTag : Form
    {
        public bool bUseTagAI, bUseTagAO, bUseTagDI, bUseTagDO, bUseTagST;
        public bool bUseMultiSelection;
        public CheckBox checkBoxMultiSelect = new CheckBox();
        public ListView m_list = new ListView();
        public string sTag = "";

        public FormSelectTag()
        {
            Text = "Select Tag";
            ClientSize = new Size(380, 320);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            m_list.Name = "m_list";
            m_list.Bounds = new Rectangle(10, 10, 360, 260);
            m_list.View = View.Details;
            m_list.FullRowSelect = true;
            m_list.HideSelection = false;
            m_list.MultiSelect = false;
            m_list.Columns.Add("Name", 140);
            m_list.Columns.Add("Type", 50);
            m_list.Columns.Add("Description", 150);
            m_list.DoubleClick += delegate { Choose(); };
            checkBoxMultiSelect.Name = "checkBoxMultiSelect";
            checkBoxMultiSelect.Text = "Multi select";
            checkBoxMultiSelect.Bounds = new Rectangle(10, 282, 120, 24);
            checkBoxMultiSelect.CheckedChanged += delegate { m_list.MultiSelect = checkBoxMultiSelect.Checked; };
            Button ok = new Button();
            ok.Name = "buttonOK";
            ok.Text = "OK";
            ok.Bounds = new Rectangle(210, 282, 75, 26);
            ok.Click += delegate { Choose(); };
            Button cancel = new Button();
            cancel.Name = "buttonCancel";
            cancel.Text = "Cancel";
            cancel.Bounds = new Rectangle(295, 282, 75, 26);
            cancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { m_list, checkBoxMultiSelect, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        protected override void OnLoad(EventArgs e)
        {
            checkBoxMultiSelect.Visible = bUseMultiSelection;
            m_list.MultiSelect = bUseMultiSelection && checkBoxMultiSelect.Checked;
            foreach (string line in TagEditor.Editor.checkTagFileChanged.Read())
            {
                string[] t = line.Split(new char[] { ',' }, 3);
                if (t.Length < 2 || !IsOffered(t[0].Trim())) continue;
                m_list.Items.Add(new ListViewItem(new string[] { t[1].Trim(), t[0].Trim(), t.Length > 2 ? t[2].Trim() : "" }));
            }
            base.OnLoad(e);
        }

        bool IsOffered(string type)
        {
            switch (type)
            {
                case "AI": return bUseTagAI;
                case "AO": return bUseTagAO;
                case "DI": return bUseTagDI;
                case "DO": return bUseTagDO;
                case "ST": return bUseTagST;
            }
            return false;
        }

        void Choose()
        {
            if (m_list.SelectedItems.Count == 0) return;
            sTag = GetFullTagName(m_list.SelectedItems[0].Text);
            DialogResult = DialogResult.OK;
        }

        /// <summary>The tag's name as the tag file holds it.</summary>
        public string GetFullTagName(string name)
        {
            foreach (ListViewItem tag in m_list.Items)
                if (string.Compare(tag.Text, name, true) == 0) return tag.Text;
            return name;
        }
    }

    public class SelectTag
    {
        /// <summary>Picks one AI tag; on OK, its name and description.</summary>
        public static DialogResult SelectAi(out string tag, out string description)
        {
            FormSelectTag dlg = new FormSelectTag();
            dlg.bUseTagAI = true;
            DialogResult result = dlg.ShowDialog();
            bool ok = result == DialogResult.OK;
            tag = ok ? dlg.sTag : "";
            description = ok ? dlg.m_list.SelectedItems[0].SubItems[2].Text : "";
            return result;
        }
    }
}

namespace DialogTag.TagEditor
{
    public class Editor
    {
        public static TagFileCheck checkTagFileChanged = new TagFileCheck();
    }

    /// <summary>Tells whether the tag file was written after the picker last read it.</summary>
    public class TagFileCheck
    {
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tags.csv");
        DateTime lastRead = DateTime.MinValue;

        internal string[] Read()
        {
            if (!File.Exists(path)) return new string[0];
            lastRead = File.GetLastWriteTimeUtc(path);
            return File.ReadAllLines(path);
        }

        public bool IsChanged()
        {
            return File.Exists(path) && File.GetLastWriteTimeUtc(path) != lastRead;
        }
    }
}
