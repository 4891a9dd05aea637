/*
 * Drives FormOneServer from start to finish with no user. Open resets the static
 * ExternData.driverList to Alpha, backed by StubDriver.dll, and Beta, then hands in a server. Show
 * runs the dialog modally while its timer performs the steps, each a window title and an action on
 * that window. Actions reach controls by name through Find, which also brings their tab page to
 * the front, and answer the stub tag picker through Pick. Picker rows are addressed by index, so
 * the expected names follow the order of tags.csv in the test folder, and tests run one at a time
 * because the driver list, the open forms and that file are shared.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DialogTag;
using ExportServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each job run as the server list runs it: SetStruct, ShowDialog, GetStruct. A timer answers the
    /// dialogs in turn, each step waiting for the window with its title to show.
    /// </summary>
    public class FormOneServerTests
    {
        /// <summary>
        /// Steps match windows by exact title, so these must equal the captions the dialogs set;
        /// message windows are matched by literal captions inside each test.
        /// </summary>
        const string Title = "Export Server", Picker = "Select Tag";

        /// <summary>
        /// Tags come as pairs of an int address and a string name, and a wrong type throws on the
        /// cast; addresses are not checked, so a test can hand in ones such as 10000 or -1.
        /// </summary>
        static ClassServer Server(string protocol, params object[] tags)
        {
            ClassServer server = new ClassServer();
            server.protocol = protocol;
            for (int i = 0; i < tags.Length; i += 2)
            {
                ExportTag tag = new ExportTag();
                tag.address = (int)tags[i];
                tag.tag = (string)tags[i + 1];
                server.arrayTag.Add(tag);
            }
            return server;
        }

        static FormOneServer Open(ClassServer server)
        {
            // Cleared first because the list is static and an earlier test has already filled it.
            ExternData.driverList.Clear();
            foreach (string name in new[] { "Alpha", "Beta" })
            {
                DriverItem driver = new DriverItem();
                driver.name = name;
                driver.filename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name == "Alpha" ? "StubDriver.dll" : "Beta.dll");
                ExternData.driverList.Add(driver);
            }
            FormOneServer form = new FormOneServer();
            form.SetStruct(server);
            return form;
        }

        static void CloseAll()
        {
            // Counting down keeps the remaining indexes valid if a closed form leaves the
            // collection; used on failure to unwind every open modal window so the outer
            // ShowDialog returns.
            for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
                if (Application.OpenForms[i].Visible) Application.OpenForms[i].Close();
        }

        static DialogResult Show(Form dialog, params (string title, Action<Form> act)[] steps)
        {
            // next is the step waiting for its window; ticks counts over the whole call, not per
            // step.
            int next = 0, ticks = 0;
            Exception error = null;
            // A Windows Forms timer, so ticks run on this thread between messages and never
            // alongside an action.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // 300 ticks of 50 ms give roughly 15 seconds for all steps together; past that
                // every tick closes the windows again until ShowDialog returns, and error ?? keeps
                // the first cause.
                if (++ticks > 300) { error = error ?? new TimeoutException("no window '" + steps[next].title + "'"); CloseAll(); return; }
                // Forms are listed in the order they opened, so the last visible one is in front,
                // such as the tag picker over the server dialog.
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                // A step waits while its window is not in front; after the last step nothing more
                // runs, so that step's own action must close the dialog.
                if (next == steps.Length || top == null || top.Text != steps[next].title) return;
                // next moves on before the action runs, so a later tick cannot start the same step
                // twice while the queued action waits.
                Action<Form> act = steps[next++].act;
                // Queued rather than run inside the tick, since an action whose click opens a
                // modal window would not return until that window closed, holding up this handler.
                top.BeginInvoke((MethodInvoker)delegate
                {
                    try { act(top); }
                    catch (Exception e) { error = error ?? e; CloseAll(); }
                });
            };
            timer.Start();
            // Blocks in a modal loop that still dispatches the timer's ticks, because the timer
            // belongs to this same thread.
            DialogResult result = dialog.ShowDialog();
            timer.Dispose();
            // When an action threw, the failing step is next - 1, because next moved on before it
            // ran; on a timeout it is next, the step whose window never showed.
            if (error != null) throw new Exception("step " + next, error);
            // Fails when the dialog closed before every step ran, for instance when a step pressed
            // OK too early.
            Assert.Equal(steps.Length, next);
            return result;
        }

        /// <summary>The control, its tab brought to the front as the user does before using it.</summary>
        static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls and takes the first match, throwing when the name is
            // absent. The tab is selected because PerformClick does nothing on a control that
            // cannot be selected, as one on a hidden page.
            T control = (T)form.Controls.Find(name, true)[0];
            if (control.Parent is TabPage page) ((TabControl)page.Parent).SelectedTab = page;
            return control;
        }

        static void Click(Form form, string button)
        {
            Find<Button>(form, button).PerformClick();
        }

        static ListView Rows(Form form)
        {
            return Find<ListView>(form, "listViewTag");
        }

        static void Select(Form form, int row)
        {
            // Rows are indexed by address: the list holds one row for each address from 0 to 9999.
            Rows(form).Items[row].Selected = true;
        }

        static string Tag(Form form, int row)
        {
            // Column 1 holds the tag name; the item text holds the address, so row 9999 shows
            // 9999.
            return Rows(form).Items[row].SubItems[1].Text;
        }

        static void Pick(Form picker, bool multi, params int[] rows)
        {
            FormSelectTag dlg = (FormSelectTag)picker;
            // Set before selecting: in the stub picker the box switches the list's MultiSelect,
            // and with it off each selection would replace the last.
            dlg.checkBoxMultiSelect.Checked = multi;
            foreach (int row in rows) dlg.m_list.Items[row].Selected = true;
            Click(picker, "buttonOK");
        }

        static string[] Tags(ClassServer server)
        {
            // Each tag as address=name in list order, so comparisons also check that order, for
            // example 3=Tank1.Level before 7=Pump1.Run.
            return server.arrayTag.Cast<ExportTag>().Select(t => t.address + "=" + t.tag).ToArray();
        }

        [Fact]
        public void OpenShowsTheServerAsHandedIn()
        {
            // Addresses 10000 and -1 lie outside the 10000 rows, so those tags get no row and are
            // missing from what GetStruct returns, while the kept two come back in address order.
            ClassServer server = Server("Beta", 9999, "Pump1.Run", 0, "Tank1.Level", 10000, "Lost", -1, "Lost");
            server.port = 5020;
            server.protocol_option = "unit=1";
            server.nDisconnectTimeOutOnNoSignal = 30;
            server.bUseTestValue = true;
            server.bUseStatusTag = true;
            server.statusTag = "Tank1.Temp";
            FormOneServer form = Open(server);
            Assert.Equal(DialogResult.Cancel, Show(form, (Title, f =>
            {
                Assert.Equal(5020m, Find<NumericUpDown>(f, "numericUpDownPort").Value);
                ComboBox protocol = Find<ComboBox>(f, "comboBoxProtocol");
                Assert.Equal(new object[] { "Alpha", "Beta" }, protocol.Items.Cast<object>());
                Assert.Equal("Beta", protocol.Text);
                Assert.Equal("unit=1", Find<TextBox>(f, "textBoxProtocolOption").Text);
                Assert.Equal(30m, Find<NumericUpDown>(f, "numericUpDownDisconnectTimeoutOnNoSignal").Value);
                Assert.True(Find<CheckBox>(f, "checkBoxTestValue").Checked);
                Assert.True(Find<CheckBox>(f, "checkBoxStatusTag").Checked);
                Assert.True(Find<TextBox>(f, "textBoxStatusTag").Enabled);
                Assert.Equal("Tank1.Temp", Find<TextBox>(f, "textBoxStatusTag").Text);
                Assert.Equal(10000, Rows(f).Items.Count);
                Assert.Equal("9999", Rows(f).Items[9999].Text);
                Assert.Equal("Tank1.Level", Tag(f, 0));
                Assert.Equal("Pump1.Run", Tag(f, 9999));
                // Row 0 is selected when the dialog opens.
                Assert.Equal(new[] { 0 }, Rows(f).SelectedIndices.Cast<int>());
                Click(f, "buttonCancel");
            })));
            // GetStruct after Cancel still builds the tags from the rows, 0 then 9999.
            Assert.Equal(new[] { "0=Tank1.Level", "9999=Pump1.Run" }, Tags(form.GetStruct()));
        }

        [Fact]
        public void ProtocolOptionIsEditedByTheChosenDriver()
        {
            FormOneServer form = Open(Server(""));
            // With no protocol the option button gives Protocol Select, and the unknown name Gamma
            // gives Protocol name error. With Alpha the stub driver's dialog opens on the current
            // option text; OK writes unit=2 back, while the later Cancel leaves it, so GetStruct
            // holds unit=2.
            Show(form,
                (Title, f => Click(f, "buttonProtocolOption")),
                ("Protocol Select", m => m.Close()),
                (Title, f => { Find<ComboBox>(f, "comboBoxProtocol").Text = "Gamma"; Click(f, "buttonProtocolOption"); }),
                ("Protocol name error", m => m.Close()),
                (Title, f =>
                {
                    Find<ComboBox>(f, "comboBoxProtocol").Text = "Alpha";
                    Find<TextBox>(f, "textBoxProtocolOption").Text = "unit=1";
                    Click(f, "buttonProtocolOption");
                }),
                ("Protocol Option", d =>
                {
                    Assert.Equal("unit=1", Find<TextBox>(d, "textBoxOption").Text);
                    Find<TextBox>(d, "textBoxOption").Text = "unit=2";
                    Click(d, "buttonOK");
                }),
                (Title, f => Click(f, "buttonProtocolOption")),
                ("Protocol Option", d => { Find<TextBox>(d, "textBoxOption").Text = "unit=3"; Click(d, "buttonCancel"); }),
                (Title, f => Click(f, "buttonOK")));
            Assert.Equal("unit=2", form.GetStruct().protocol_option);
        }

        [Fact]
        public void ModifyAndDoubleClickPutThePickedTagInTheRow()
        {
            FormOneServer form = Open(Server("Alpha"));
            Show(form,
                (Title, f => { Select(f, 5); Click(f, "buttonTagModify"); }),
                (Picker, p =>
                {
                    // Modify offers tags of all five types.
                    Assert.Equal(new[] { "AI", "AO", "DI", "DO", "ST" },
                        ((FormSelectTag)p).m_list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).Distinct());
                    Pick(p, false, 3);
                }),
                (Title, f =>
                {
                    // Picker row 3 is Pump1.Speed in the tag file, written into the selected row
                    // 5.
                    Assert.Equal("Pump1.Speed", Tag(f, 5));
                    // ListView has no public way to raise DoubleClick, so the protected
                    // OnDoubleClick is called through reflection, with row 5 still selected.
                    typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(Rows(f), new object[] { EventArgs.Empty });
                }),
                (Picker, p =>
                {
                    // The multi select box opens as the last single pick left it.
                    Assert.False(((FormSelectTag)p).checkBoxMultiSelect.Checked);
                    Pick(p, false, 1);
                }),
                (Title, f =>
                {
                    Assert.Equal("Tank1.Temp", Tag(f, 5));
                    Rows(f).SelectedItems.Clear();
                    string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tags.csv");
                    // Pushing the file's write time one second on makes
                    // checkTagFileChanged.IsChanged true before this Modify, with no row selected.
                    File.SetLastWriteTimeUtc(file, File.GetLastWriteTimeUtc(file).AddSeconds(1));
                    Click(f, "buttonTagModify");
                }),
                (Picker, p => Pick(p, false, 0)),
                (Title, f => { Assert.Equal("Tank1.Temp", Tag(f, 5)); Click(f, "buttonCancel"); }));
        }

        [Fact]
        public void MultiSelectFillsRowsFromTheSelectedOneUpToTheLast()
        {
            FormOneServer form = Open(Server("Alpha"));
            Show(form,
                (Title, f => { Select(f, 9998); Click(f, "buttonTagModify"); }),
                (Picker, p => Pick(p, true, 0, 1, 2)),
                (Title, f =>
                {
                    Assert.Equal("Tank1.Level", Tag(f, 9998));
                    Assert.Equal("Tank1.Temp", Tag(f, 9999));
                    Select(f, 9999);
                    Click(f, "buttonTagModify");
                }),
                (Picker, p =>
                {
                    // The multi select box opens ticked after the multi pick.
                    Assert.True(((FormSelectTag)p).checkBoxMultiSelect.Checked);
                    Pick(p, true, 4, 5);
                }),
                (Title, f => { Assert.Equal("Pump1.Run", Tag(f, 9999)); Click(f, "buttonCancel"); }));
        }

        [Fact]
        public void ClearEmptiesTheRow()
        {
            FormOneServer form = Open(Server("Alpha", 3, "Pump1.Run", 4, "Tank1.High"));
            Show(form, (Title, f => { Select(f, 3); Click(f, "buttonTagClear"); Click(f, "buttonOK"); }));
            // Clearing empties address 3, and GetStruct leaves empty rows out, so only address 4
            // remains.
            Assert.Equal(new[] { "4=Tank1.High" }, Tags(form.GetStruct()));
        }

        [Fact]
        public void UpAndDownSwapWithTheNeighbourButNotPastTheEnds()
        {
            FormOneServer form = Open(Server("Alpha", 0, "Tank1.Level", 9999, "Pump1.Run"));
            Show(form, (Title, f =>
            {
                // Row 0 is selected and cannot go higher, so nothing moves.
                Click(f, "buttonTagUp");
                Assert.Equal("Tank1.Level", Tag(f, 0));
                Click(f, "buttonTagDown");
                Assert.Equal(new[] { "", "Tank1.Level" }, new[] { Tag(f, 0), Tag(f, 1) });
                // The selection moves with the tag to row 1.
                Assert.Equal(new[] { 1 }, Rows(f).SelectedIndices.Cast<int>());
                Click(f, "buttonTagUp");
                Assert.Equal(new[] { "Tank1.Level", "" }, new[] { Tag(f, 0), Tag(f, 1) });
                Assert.Equal(new[] { 0 }, Rows(f).SelectedIndices.Cast<int>());
                Select(f, 9999);
                // Row 9999 is the last row, so Down leaves its tag in place.
                Click(f, "buttonTagDown");
                Assert.Equal("Pump1.Run", Tag(f, 9999));
                Click(f, "buttonCancel");
            }));
        }

        [Fact]
        public void TestValueLocksTheTagsWarnsAndStillSaves()
        {
            FormOneServer form = Open(Server("Alpha", 2, "Pump1.Run"));
            DialogResult result = Show(form,
                (Title, f =>
                {
                    Find<CheckBox>(f, "checkBoxTestValue").Checked = true;
                    foreach (string name in new[] { "listViewTag", "buttonTagModify", "buttonTagClear", "buttonTagUp", "buttonTagDown" })
                        Assert.False(f.Controls.Find(name, true)[0].Enabled, name);
                    Click(f, "buttonOK");
                }),
                ("Attention", m => m.Close()));
            Assert.Equal(DialogResult.OK, result);
            ClassServer server = form.GetStruct();
            Assert.True(server.bUseTestValue);
            Assert.Equal(new[] { "2=Pump1.Run" }, Tags(server));
        }

        [Fact]
        public void StatusTagIsPickedFromAiTagsAndNeededWhenTicked()
        {
            FormOneServer form = Open(Server("Alpha"));
            DialogResult result = Show(form,
                (Title, f =>
                {
                    // The pick button is disabled while the box is unticked.
                    Assert.False(Find<Button>(f, "buttonStatusTag").Enabled);
                    Find<CheckBox>(f, "checkBoxStatusTag").Checked = true;
                    Assert.True(Find<TextBox>(f, "textBoxStatusTag").Enabled);
                    Click(f, "buttonOK");
                }),
                ("Status Tag needed", m => m.Close()),
                (Title, f => Click(f, "buttonStatusTag")),
                (Picker, p =>
                {
                    FormSelectTag dlg = (FormSelectTag)p;
                    // Only AI tags are offered, and row 1 among them is Tank1.Temp in the tag
                    // file.
                    Assert.Equal(new[] { "AI" }, dlg.m_list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).Distinct());
                    dlg.m_list.Items[1].Selected = true;
                    Click(p, "buttonOK");
                }),
                (Title, f =>
                {
                    Assert.Equal("Tank1.Temp", Find<TextBox>(f, "textBoxStatusTag").Text);
                    Click(f, "buttonOK");
                }));
            Assert.Equal(DialogResult.OK, result);
            Assert.True(form.GetStruct().bUseStatusTag);
            Assert.Equal("Tank1.Temp", form.GetStruct().statusTag);
        }

        [Fact]
        public void OkNeedsAProtocolThenReturnsTheEditedServer()
        {
            FormOneServer form = Open(Server("", 7, "Pump1.Run", 3, "Tank1.Level"));
            DialogResult result = Show(form,
                (Title, f => Click(f, "buttonOK")),
                ("Protocol error", m => m.Close()),
                (Title, f =>
                {
                    Find<NumericUpDown>(f, "numericUpDownPort").Value = 502;
                    Find<ComboBox>(f, "comboBoxProtocol").Text = "Alpha";
                    Find<TextBox>(f, "textBoxProtocolOption").Text = "unit=2";
                    Find<NumericUpDown>(f, "numericUpDownDisconnectTimeoutOnNoSignal").Value = 20;
                    Click(f, "buttonOK");
                }));
            Assert.Equal(DialogResult.OK, result);
            ClassServer server = form.GetStruct();
            // Test value and status tag stay at a new server's defaults: false, false and empty.
            Assert.Equal(new object[] { 502, "Alpha", "unit=2", 20, false, false, "" },
                new object[] { server.port, server.protocol, server.protocol_option, server.nDisconnectTimeOutOnNoSignal,
                    server.bUseTestValue, server.bUseStatusTag, server.statusTag });
            // Tags handed in as 7 then 3 come back sorted by address.
            Assert.Equal(new[] { "3=Tank1.Level", "7=Pump1.Run" }, Tags(server));
        }

        [Theory]
        [InlineData("ko-KR", "프로토콜 선택 오류")]
        [InlineData("zh-CN", "选择错误")]
        [InlineData("fr-FR", "Protocol error")]
        public void MessagesComeInTheUserLanguage(string language, string caption)
        {
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            // The NetTools stub reads the current UI culture: Korean and Chinese get their own
            // captions, and any other language, French here, gets the English one.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
            try
            {
                Show(Open(Server("")),
                    (Title, f => Click(f, "buttonOK")),
                    (caption, m => m.Close()),
                    (Title, f => Click(f, "buttonCancel")));
            }
            finally
            {
                // Restored so later tests find the English captions their steps wait for.
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }
    }
}
