/*
 * A modal dialog that edits one export server's settings: port, protocol driver and its option
 * text, disconnect timeout, an optional status tag, and a fixed table of 10000 address rows that
 * each hold one tag name. SetStruct copies a ClassServer into the controls and creates the rows.
 * GetStruct later builds a new ClassServer from the controls, so it, Modify and the up/down
 * buttons all need SetStruct to have run first. Load fills the protocol list from
 * ExternData.driverList. The protocol option button loads the chosen driver's assembly by
 * reflection so its ClassExportGate2 type can edit the option text. The test-value checkbox locks
 * the whole tag table.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ExportServer
{
    public class FormOneServer : System.Windows.Forms.Form
    {
		/// <summary>
		/// Static, so every instance of the dialog shares it: it keeps the user's last multi-select
		/// choice from the tag dialog for the rest of the process.
		/// </summary>
		static bool bTagMultiSelection = true;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numericUpDownPort;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonProtocolOption;
        private System.Windows.Forms.ComboBox comboBoxProtocol;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxProtocolOption;
        private System.Windows.Forms.ListView listViewTag;
        private System.Windows.Forms.Button buttonTagDown;
        private System.Windows.Forms.Button buttonTagUp;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Button buttonTagClear;
        private System.Windows.Forms.Button buttonTagModify;
        private System.Windows.Forms.Label label4;
		/// <summary>
		/// InitializeComponent limits this to 5..3600 with a default of 10; the port control allows
		/// 0..65535 with a default of 1000.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numericUpDownDisconnectTimeoutOnNoSignal;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox checkBoxTestValue;
        private System.Windows.Forms.Button buttonStatusTag;
        private System.Windows.Forms.TextBox textBoxStatusTag;
        private System.Windows.Forms.CheckBox checkBoxStatusTag;

        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public FormOneServer()
        {
            // Windows Form 디자이너 지원에 필요합니다.
            InitializeComponent();			
        }

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Windows Form 디자이너에서 생성한 코드
        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다.
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormOneServer));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDownPort = new System.Windows.Forms.NumericUpDown();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.buttonStatusTag = new System.Windows.Forms.Button();
            this.textBoxStatusTag = new System.Windows.Forms.TextBox();
            this.checkBoxStatusTag = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.numericUpDownDisconnectTimeoutOnNoSignal = new System.Windows.Forms.NumericUpDown();
            this.textBoxProtocolOption = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxProtocol = new System.Windows.Forms.ComboBox();
            this.buttonProtocolOption = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.checkBoxTestValue = new System.Windows.Forms.CheckBox();
            this.buttonTagDown = new System.Windows.Forms.Button();
            this.buttonTagUp = new System.Windows.Forms.Button();
            this.buttonTagClear = new System.Windows.Forms.Button();
            this.listViewTag = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.buttonTagModify = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDisconnectTimeoutOnNoSignal)).BeginInit();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // numericUpDownPort
            // 
            resources.ApplyResources(this.numericUpDownPort, "numericUpDownPort");
            this.numericUpDownPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numericUpDownPort.Name = "numericUpDownPort";
            this.numericUpDownPort.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.buttonStatusTag);
            this.tabPage1.Controls.Add(this.textBoxStatusTag);
            this.tabPage1.Controls.Add(this.checkBoxStatusTag);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.numericUpDownDisconnectTimeoutOnNoSignal);
            this.tabPage1.Controls.Add(this.textBoxProtocolOption);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.comboBoxProtocol);
            this.tabPage1.Controls.Add(this.buttonProtocolOption);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.numericUpDownPort);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            // 
            // buttonStatusTag
            // 
            resources.ApplyResources(this.buttonStatusTag, "buttonStatusTag");
            this.buttonStatusTag.Name = "buttonStatusTag";
            this.buttonStatusTag.UseVisualStyleBackColor = true;
            this.buttonStatusTag.Click += new System.EventHandler(this.buttonStatusTag_Click);
            // 
            // textBoxStatusTag
            // 
            resources.ApplyResources(this.textBoxStatusTag, "textBoxStatusTag");
            this.textBoxStatusTag.Name = "textBoxStatusTag";
            // 
            // checkBoxStatusTag
            // 
            resources.ApplyResources(this.checkBoxStatusTag, "checkBoxStatusTag");
            this.checkBoxStatusTag.Name = "checkBoxStatusTag";
            this.checkBoxStatusTag.UseVisualStyleBackColor = true;
            this.checkBoxStatusTag.CheckedChanged += new System.EventHandler(this.checkBoxStatusTag_CheckedChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // numericUpDownDisconnectTimeoutOnNoSignal
            // 
            resources.ApplyResources(this.numericUpDownDisconnectTimeoutOnNoSignal, "numericUpDownDisconnectTimeoutOnNoSignal");
            this.numericUpDownDisconnectTimeoutOnNoSignal.Maximum = new decimal(new int[] {
            3600,
            0,
            0,
            0});
            this.numericUpDownDisconnectTimeoutOnNoSignal.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownDisconnectTimeoutOnNoSignal.Name = "numericUpDownDisconnectTimeoutOnNoSignal";
            this.numericUpDownDisconnectTimeoutOnNoSignal.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // textBoxProtocolOption
            // 
            resources.ApplyResources(this.textBoxProtocolOption, "textBoxProtocolOption");
            this.textBoxProtocolOption.Name = "textBoxProtocolOption";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboBoxProtocol
            // 
            resources.ApplyResources(this.comboBoxProtocol, "comboBoxProtocol");
            this.comboBoxProtocol.Name = "comboBoxProtocol";
            // 
            // buttonProtocolOption
            // 
            resources.ApplyResources(this.buttonProtocolOption, "buttonProtocolOption");
            this.buttonProtocolOption.Name = "buttonProtocolOption";
            this.buttonProtocolOption.Click += new System.EventHandler(this.buttonProtocolOption_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.checkBoxTestValue);
            this.tabPage2.Controls.Add(this.buttonTagDown);
            this.tabPage2.Controls.Add(this.buttonTagUp);
            this.tabPage2.Controls.Add(this.buttonTagClear);
            this.tabPage2.Controls.Add(this.listViewTag);
            this.tabPage2.Controls.Add(this.buttonTagModify);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            // 
            // checkBoxTestValue
            // 
            resources.ApplyResources(this.checkBoxTestValue, "checkBoxTestValue");
            this.checkBoxTestValue.Name = "checkBoxTestValue";
            this.checkBoxTestValue.CheckedChanged += new System.EventHandler(this.checkBoxTestValue_CheckedChanged);
            // 
            // buttonTagDown
            // 
            resources.ApplyResources(this.buttonTagDown, "buttonTagDown");
            this.buttonTagDown.Name = "buttonTagDown";
            this.buttonTagDown.Click += new System.EventHandler(this.buttonTagDown_Click);
            // 
            // buttonTagUp
            // 
            resources.ApplyResources(this.buttonTagUp, "buttonTagUp");
            this.buttonTagUp.Name = "buttonTagUp";
            this.buttonTagUp.Click += new System.EventHandler(this.buttonTagUp_Click);
            // 
            // buttonTagClear
            // 
            resources.ApplyResources(this.buttonTagClear, "buttonTagClear");
            this.buttonTagClear.Name = "buttonTagClear";
            this.buttonTagClear.Click += new System.EventHandler(this.buttonTagClear_Click);
            // 
            // listViewTag
            // 
            this.listViewTag.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.listViewTag.FullRowSelect = true;
            this.listViewTag.HideSelection = false;
            resources.ApplyResources(this.listViewTag, "listViewTag");
            this.listViewTag.MultiSelect = false;
            this.listViewTag.Name = "listViewTag";
            this.listViewTag.UseCompatibleStateImageBehavior = false;
            this.listViewTag.View = System.Windows.Forms.View.Details;
            this.listViewTag.DoubleClick += new System.EventHandler(this.listViewTag_DoubleClick);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // buttonTagModify
            // 
            resources.ApplyResources(this.buttonTagModify, "buttonTagModify");
            this.buttonTagModify.Name = "buttonTagModify";
            this.buttonTagModify.Click += new System.EventHandler(this.buttonTagModify_Click);
            // 
            // FormOneServer
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormOneServer";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.FormOneServer_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPort)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDisconnectTimeoutOnNoSignal)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Checks run in order and stop at the first failure: a protocol must be chosen, then a
        /// status tag is needed if its checkbox is on (whitespace alone counts as empty). Only when
        /// both pass does it warn about test values and close with OK.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            if(comboBoxProtocol.Text.Length == 0)
            {
                if (NetTools.Tools.IsLangKorean())
                    MessageBox.Show("프로토콜을 선택해야 합니다.", "프로토콜 선택 오류");
                else if (NetTools.Tools.IsLangChinese())
                    MessageBox.Show("请选择协议。", "选择错误");
                else
                    MessageBox.Show("You must select the protocol.", "Protocol error");
                comboBoxProtocol.Select();
			}
			else if (checkBoxStatusTag.Checked && textBoxStatusTag.Text.Trim().Length == 0)
			{
                if (NetTools.Tools.IsLangKorean())
                    MessageBox.Show("상태 태그를 설정해야 합니다.", "상태 태그 필요");
                else
                    MessageBox.Show("Input the Status Tag.", "Status Tag needed");
				textBoxStatusTag.Select();
			}
			else
            {
                if (checkBoxTestValue.Checked)
                {
                    if (NetTools.Tools.IsLangKorean())
                        MessageBox.Show("실제 태그값이 아닌 랜덤한 테스트 값을 보내도록 설정하였습니다.", "주의");
                    else if (NetTools.Tools.IsLangChinese())
                        MessageBox.Show("不设置传输实际标记值，而设置了传输随机的值。", "请注意");
                    else
                        MessageBox.Show("Random test value selected.", "Attention");
                }
                // Setting DialogResult marks the result for the caller of ShowDialog; Close then
                // ends the dialog.
                DialogResult = DialogResult.OK;
                Close();
			}
        }

        /// <summary>
        /// Adds each driver name in list order, so duplicate names appear twice and the option
        /// button will match the first of them.
        /// </summary>
        private void FormOneServer_Load(object sender, System.EventArgs e)
        {
            DriverItem item;
			for(int i=0; i<ExternData.driverList.Count; i++)
			{
                item = (DriverItem)ExternData.driverList[i];
                comboBoxProtocol.Items.Add(item.name);
			}
        }

        /// <summary>
        /// Finds the first driver whose name equals the combo text, loads its file as an assembly,
        /// and looks for the first type named ClassExportGate2. If no such type exists it returns
        /// without a message; the error message appears only when no driver name matches.
        /// </summary>
        private void buttonProtocolOption_Click(object sender, System.EventArgs e)
        {
            DriverItem item;
		
            if(comboBoxProtocol.Text.Length == 0)
			{
				MessageBox.Show("Protocol not selected.", "Protocol Select");
				return;
			}
            for(int i=0; i<ExternData.driverList.Count; i++)
            {
                item = (DriverItem)ExternData.driverList[i];
                if(comboBoxProtocol.Text == item.name)
                {
                    System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFile(item.filename);
                    foreach(System.Type type in assembly.GetTypes())
                    {
                        if(type.Name == "ClassExportGate2")
                        {
                            object gate = assembly.CreateInstance(type.FullName);
                            System.Reflection.MethodInfo protocolOption = type.GetMethod("ProtocolOption");
                            // If the type has no ProtocolOption method, the option text stays
                            // unchanged and no message is shown.
                            if(protocolOption == null) return;
                            object[] args = new object[1];
                            args[0] = textBoxProtocolOption.Text;
                            // Reflection copies a by-ref argument back into args, so args[0] holds
                            // the driver's edited text; it is used only when the call returns 1.
                            // The cast needs an int return value.
                            if((int)protocolOption.Invoke(gate, args) == 1)
                            {
                                textBoxProtocolOption.Text = (string)args[0];
                            }
                            return;
                        }
                    }
                    return;
                }
            }
            MessageBox.Show("Protocol name is not exist.", "Protocol name error");    
        }

        /// <summary>
        /// Each tag goes to the row at its address. An address outside 0..9999 is dropped, and a
        /// later tag with the same address overwrites an earlier one.
        /// </summary>
        public void SetStruct(ClassServer server)
        {
            // Assigning a NumericUpDown value outside its Minimum..Maximum throws, so a port above
            // 65535 or a timeout outside 5..3600 fails here.
            numericUpDownPort.Value = server.port;
            comboBoxProtocol.Text = server.protocol;
            textBoxProtocolOption.Text = server.protocol_option;
            ListViewItem item;
            // BeginUpdate and EndUpdate hold off repainting while the 10000 rows are added.
            listViewTag.BeginUpdate();
			for(int i=0; i<10000; i++)
			{
                item = new ListViewItem(i.ToString());
				item.SubItems.Add("");
                listViewTag.Items.Add(item);
			}
            listViewTag.EndUpdate();
            // Row 0 starts selected, so the tag buttons have a target at once.
            listViewTag.Items[0].Selected = true;

			ExportTag tag;
            ListViewItem ptr;
            for(int i=0; i<server.arrayTag.Count; i++)
            {
                tag = (ExportTag)server.arrayTag[i];
                if(tag.address >= 0 && tag.address < 10000)
                {
                    ptr = listViewTag.Items[tag.address];
                    ptr.SubItems[1].Text = tag.tag;
                }
            }
            numericUpDownDisconnectTimeoutOnNoSignal.Value = server.nDisconnectTimeOutOnNoSignal;
            checkBoxTestValue.Checked = server.bUseTestValue;
            checkBoxStatusTag.Checked = server.bUseStatusTag;
            textBoxStatusTag.Enabled = server.bUseStatusTag;
            textBoxStatusTag.Text = server.statusTag;
        }

        /// <summary>
        /// Scans all 10000 rows in order and emits one ExportTag for each non-empty tag cell, using
        /// the row index as the address, so arrayTag comes out sorted by address. Example: row 3
        /// "A" and row 7 "B" give [(3,"A"), (7,"B")]. The status tag text is stored even when its
        /// checkbox is off.
        /// </summary>
        public ClassServer GetStruct()
        {
            ClassServer server = new ClassServer();
            server.port = NetTools.ConvertTool.ToInt32( numericUpDownPort.Value);
            server.protocol = comboBoxProtocol.Text;
            server.protocol_option = textBoxProtocolOption.Text;

            ExportTag tag;
            ListViewItem item;
			for(int i=0; i<10000; i++)
			{
                item = listViewTag.Items[i];
				if(item.SubItems[1].Text.Length > 0)
				{
					tag = new ExportTag();
					tag.address = i;
					tag.tag = item.SubItems[1].Text;
					server.arrayTag.Add(tag);
				}            
			}
            server.nDisconnectTimeOutOnNoSignal = NetTools.ConvertTool.ToInt32(numericUpDownDisconnectTimeoutOnNoSignal.Value);
            server.bUseTestValue = checkBoxTestValue.Checked;
            server.bUseStatusTag = checkBoxStatusTag.Checked;
            server.statusTag = textBoxStatusTag.Text;
            return server;
        }

        private void Modify()
        {
			// A selected row is required only while the tag file is unchanged.
			if(!DialogTag.TagEditor.Editor.checkTagFileChanged.IsChanged())
			{
				if(listViewTag.SelectedItems.Count == 0) return;
			}
			DialogTag.FormSelectTag dlg = new DialogTag.FormSelectTag();
			dlg.bUseTagAI = true;
			dlg.bUseTagAO = true;
			dlg.bUseTagDI = true;
			dlg.bUseTagDO = true;
			dlg.bUseTagST = true;
			dlg.bUseMultiSelection = true;
            // Restores the multi-select choice remembered from the last time this dialog was used.
            dlg.checkBoxMultiSelect.Checked = bTagMultiSelection;
			if(dlg.ShowDialog(this) == DialogResult.OK)
			{
				// Reads the selection after the tag dialog closes; the check above lets the dialog
				// open with no row selected when the tag file has changed, and then no row is filled.
				if(listViewTag.SelectedItems.Count == 0) return;
				int iBasePos = listViewTag.SelectedItems[0].Index;
                // Multi-fill needs the checkbox on, more than one selected tag, and a base row
                // that is not the last. It then writes the tags into consecutive rows from the
                // base, overwriting them and stopping at the end of the table. Example: base 9998
                // with three tags fills 9998 and 9999 and drops the third.
                if (dlg.checkBoxMultiSelect.Checked && dlg.m_list.SelectedItems.Count > 1 && iBasePos+1 != listViewTag.Items.Count)
                {
                    for (int i = 0; i < dlg.m_list.SelectedItems.Count; i++)
                    {
                        if (iBasePos + i >= listViewTag.Items.Count) break;
                        ListViewItem tmpItem = dlg.m_list.SelectedItems[i];
                        listViewTag.Items[iBasePos + i].SubItems[1].Text = dlg.GetFullTagName(tmpItem.SubItems[0].Text);
                    }
                }
                else
                {
                    // Single case: one tag selected, multi-select off, or the base is the last
                    // row; only the base row gets dlg.sTag.
                    listViewTag.Items[iBasePos].SubItems[1].Text = dlg.sTag;
                }
				// The choice is remembered only when the dialog ends with OK.
				bTagMultiSelection = dlg.checkBoxMultiSelect.Checked;
			}
        }

        private void buttonTagModify_Click(object sender, System.EventArgs e)
        {
            Modify();
        }

        private void buttonTagClear_Click(object sender, System.EventArgs e)
        {
            // Empties only the tag text; the row stays, so other tags keep their addresses.
            if(listViewTag.SelectedItems.Count == 0) return;
            ListViewItem item = listViewTag.SelectedItems[0];
            item.SubItems[1].Text = "";
        }

        /// <summary>
        /// Swaps tag texts with the row above instead of moving rows, so every row number, and
        /// therefore every address, stays fixed. Example: row 4 "Y" and selected row 5 "X" become
        /// row 4 "X" and row 5 "Y". Because MultiSelect is false, selecting row 4 moves the
        /// selection with the tag.
        /// </summary>
        private void buttonTagUp_Click(object sender, System.EventArgs e)
        {
            if(listViewTag.SelectedItems.Count == 0) return;
            ListViewItem item = listViewTag.SelectedItems[0];
            if(item.Index <= 0) return;

			ListViewItem item2 = listViewTag.Items[item.Index-1];
			string st = item2.SubItems[1].Text;
			item2.SubItems[1].Text = item.SubItems[1].Text;
			item.SubItems[1].Text = st;
			item2.Selected = true;
        }

        private void buttonTagDown_Click(object sender, System.EventArgs e)
        {
            if(listViewTag.SelectedItems.Count == 0) return;
            ListViewItem item = listViewTag.SelectedItems[0];
            // 9999 is the last index of the 10000 rows that SetStruct creates.
            if(item.Index >= 9999) return;

			ListViewItem item2 = listViewTag.Items[item.Index+1];
			string st = item2.SubItems[1].Text;
			item2.SubItems[1].Text = item.SubItems[1].Text;
			item.SubItems[1].Text = st;
			item2.Selected = true;
        }

        private void listViewTag_DoubleClick(object sender, System.EventArgs e)
        {
            Modify();
        }

        /// <summary>
        /// Locks every tag-editing control while test values are on; the tag texts stay in the rows
        /// and GetStruct still returns them.
        /// </summary>
        private void checkBoxTestValue_CheckedChanged(object sender, System.EventArgs e)
        {
            bool check = checkBoxTestValue.Checked;
            buttonTagClear.Enabled = !check;
            buttonTagDown.Enabled= !check;
            buttonTagModify.Enabled= !check;
            buttonTagUp.Enabled= !check;
            listViewTag.Enabled= !check;
        }

        /// <summary>
        /// The status tag text box and its pick button are enabled together so they follow the
        /// checkbox.
        /// </summary>
        private void checkBoxStatusTag_CheckedChanged(object sender, System.EventArgs e)
        {
            bool check = checkBoxStatusTag.Checked;
            textBoxStatusTag.Enabled= check;
            buttonStatusTag.Enabled= check;
        }

        private void buttonStatusTag_Click(object sender, System.EventArgs e)
        {
            String tag, description;
            // Only analog input tags are offered; the description is discarded, and the text
            // changes only on OK.
            if (DialogTag.SelectTag.SelectAi(out tag, out description) == DialogResult.OK)
            {
                textBoxStatusTag.Text = tag;
            }
        }
    }
}
