using System;
using System.Reflection;
using System.Windows.Forms;
using Dalvelia.Monitor.Frame;
using Xunit;

namespace Dalvelia.Monitor.AppScheme.Tests
{
    /// <summary>
    /// 每项工作一个测试, 按平台启动方案应用的方式进行
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Scheme 2 with relation 2 and status 1, which the panel lists as 全或 and 停用.
        /// </summary>
        const string cPatrol = "insert into 方案定义表 values (2, '二楼巡检', 2, 1, '夜间');";

        static void Raise(object target, string method, EventArgs e)
        {
            // The method is looked up by the exact runtime type of e, so the args must have the
            // type the method declares.
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { e.GetType() }, null)
                .Invoke(target, new object[] { e });
        }

        [Fact]
        public void StartShowsMenusToolbarAndStoredSchemes()
        {
            using (AppFixture f = new AppFixture(AppFixture.Fire(2) + cPatrol))
            {
                for (int menu = 20; menu <= 23; menu++)
                    Assert.True(f.Menu(menu, 0).Visible);
                ToolBar toolBar = f.Control<ToolBar>(f.frame, "toolBar");
                Assert.Equal("显示方案", toolBar.Buttons[1].Text);
                Assert.True(toolBar.Buttons[1].Visible);
                Assert.True(f.panel.Visible);
                // Rows read name|status|relation: Fire(2) gives 启动 and 全与, and the patrol scheme
                // gives 停用 and 全或.
                Assert.Equal(2, f.Items("lvSchemes").Length);
                Assert.Contains("火警联动|启动|全与", f.Items("lvSchemes"));
                Assert.Contains("二楼巡检|停用|全或", f.Items("lvSchemes"));
                Scheme scheme = f.mgr.GetScheme(1);
                Assert.Equal("一楼烟感报警", ((TriggerInfo)scheme.triggerTab[1]).desc);
                Assert.Equal("开喷淋", ((ActionInfo)scheme.actionTab[4]).desc);
            }
        }

        [Theory]
        [InlineData(1, false, false, "")]
        [InlineData(2, false, true, "")]
        [InlineData(3, true, true, "3|新方案|1|1|")]
        public void PrivilegeSetsMenusButtonsAndWhatTheManagerDoes(int privilege, bool edit, bool control, string created)
        {
            using (AppFixture f = new AppFixture(cPatrol, privilege))
            {
                // Privilege 1 shows neither menu 20 nor menus 21 and 22, 2 shows only 21 and 22,
                // and 3 shows all of them. btnThree follows menu 20 and btnTwo follows menus 21
                // and 22, while menu 23 is always shown.
                Assert.Equal(edit, f.Menu(20, 0).Visible);
                Assert.Equal(control, f.Menu(21, 0).Visible);
                Assert.Equal(control, f.Menu(22, 0).Visible);
                Assert.True(f.Menu(23, 0).Visible);
                Assert.Equal(edit, f.Button("btnThree").Visible);
                Assert.Equal(control, f.Button("btnTwo").Visible);
                // Only at privilege 3 does CreateScheme write a row; the expected number 3 follows
                // the stored scheme 2, with relation 1, status 1 and an empty description.
                f.mgr.CreateScheme("新方案", 1, "");
                Assert.Equal(created, f.Table("select * from 方案定义表 where 方案编号 = 3"));
            }
        }

        [Fact]
        public void SelectingASchemeShowsItsDevicesAndDoubleClickGoesToTheDevice()
        {
            using (AppFixture f = new AppFixture(AppFixture.Fire(2) + cPatrol))
            {
                f.Select(1);
                // Trigger rows read device|object id|description, and action rows read
                // device|object id|delay|execution type|description.
                Assert.Equal(new string[] { "一楼烟感|1|一楼烟感报警" }, f.Items("lvTriggers"));
                Assert.Contains("喷淋阀|1|0秒|联动执行|开喷淋", f.Items("lvActions"));
                Assert.Equal("火警联动", f.panel.Text);
                // Scheme 1 is already started, so the start item is disabled, stop is enabled and
                // the second button offers to stop it.
                Assert.False(f.Menu(21, 1).Enabled);
                Assert.True(f.Menu(21, 2).Enabled);
                Assert.Equal("停用方案", f.Button("btnTwo").Text);
                Assert.Equal("执行方案", f.Button("btnOne").Text);

                f.list("lvTriggers").Items[0].Selected = true;
                // A double click on the selected trigger row selects the first map row and prints
                // that device's ShowSheme line for scheme 1.
                Raise(f.list("lvTriggers"), "OnDoubleClick", EventArgs.Empty);
                Assert.True(f.Control<ListView>(f.frame, "lvMap").Items[0].Selected);
                Assert.Contains(f.Lines(), l => l.StartsWith("一楼烟感: 方案1的触动"));
            }
        }

        [Fact]
        public void CreateSchemeWithTheDialog()
        {
            using (AppFixture f = new AppFixture(AppFixture.Fire(2)))
            {
                // true opens the dialog for a new scheme, and no manager is passed.
                FormCreateScheme dlg = new FormCreateScheme(true, 0, null);
                dlg.Show();
                f.Control<TextBox>(dlg, "tbName").Text = "二楼巡检";
                // Index 1 is stored as relation 2, which lists as 全或; CreateScheme then makes the
                // new scheme the current one.
                f.Control<ComboBox>(dlg, "cbRelation").SelectedIndex = 1;
                f.Control<TextBox>(dlg, "tbDesc").Text = "夜间";
                f.Control<Button>(dlg, "btnOK").PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                dlg.Dispose();
                f.mgr.CreateScheme(dlg.schName, dlg.schRelation, dlg.schDesc);

                Assert.Equal("2|二楼巡检|2|1|夜间", f.Table("select * from 方案定义表 where 方案编号 = 2"));
                Assert.Equal("二楼巡检|停用|全或", f.Items("lvSchemes")[1]);
                Assert.Equal(2, f.mgr.curSchemeNo);
            }
        }

        [Fact]
        public void EditSchemePropertiesWithTheDialog()
        {
            using (AppFixture f = new AppFixture(cPatrol))
            {
                f.Select(2);
                // false with scheme 2 and the manager opens the dialog filled from the stored
                // scheme's name and relation.
                FormCreateScheme dlg = new FormCreateScheme(false, 2, f.mgr);
                dlg.Show();
                Assert.Equal("二楼巡检", f.Control<TextBox>(dlg, "tbName").Text);
                Assert.Equal(1, f.Control<ComboBox>(dlg, "cbRelation").SelectedIndex);
                f.Control<TextBox>(dlg, "tbName").Text = "二楼夜巡";
                f.Control<ComboBox>(dlg, "cbRelation").SelectedIndex = 0;
                f.Control<Button>(dlg, "btnOK").PerformClick();
                dlg.Dispose();
                f.panel.ChangeStat(2, SchemeStat.SS_STOP);

                Assert.Equal("2|二楼夜巡|1|1|夜间", f.Table("select * from 方案定义表"));
                Assert.Equal(new string[] { "二楼夜巡|停用|全与" }, f.Items("lvSchemes"));
            }
        }

        [Fact]
        public void DeleteAStoppedSchemeOnlyOthersAreRefused()
        {
            // Scheme 1 is seeded stopped and the patrol scheme is rewritten from status 1 to 2, so
            // only scheme 1 can be deleted.
            using (AppFixture f = new AppFixture(AppFixture.Fire(1) + cPatrol.Replace("2, 1, '夜间'", "2, 2, '夜间'")))
            {
                f.Select(2);
                Assert.Equal(new[] { "只能删除停用的方案" }, AppFixture.Messages(() => f.Menu(20, 2).PerformClick()));
                Assert.NotEqual("", f.Table("select * from 方案定义表 where 方案编号 = 2"));

                f.Select(1);
                // With a stopped scheme selected, btnThree deletes it together with its trigger
                // and action rows.
                f.Button("btnThree").PerformClick();
                Assert.Equal("2", f.Table("select 方案编号 from 方案定义表"));
                Assert.Equal("", f.Table("select * from 方案触动表") + f.Table("select * from 方案动作表"));
                Assert.Equal(new string[] { "二楼巡检|启动|全或" }, f.Items("lvSchemes"));
                Assert.Empty(f.Items("lvTriggers"));

                // 删除后没有当前方案: 启动方案和方案属性什么都不做, 面板的第一个按钮创建方案
                Assert.Equal(-1, f.mgr.curSchemeNo);
                // Both clicks must return without opening a modal window, or the test would block.
                f.Button("btnTwo").PerformClick();
                f.Menu(20, 3).PerformClick();
                Assert.Equal("创建方案", f.Button("btnThree").Text);
            }
        }

        [Fact]
        public void StartAndStopAStoredScheme()
        {
            using (AppFixture f = new AppFixture(AppFixture.Fire(1)))
            {
                f.Select(1);
                // Start writes status 2 and stop writes status 1; repeating either one shows a
                // refusal message.
                f.Menu(21, 1).PerformClick();
                Assert.Equal("2", f.Table("select 方案状态 from 方案定义表"));
                Assert.Equal("火警联动|启动|全与", f.Items("lvSchemes")[0]);
                Assert.Equal(new[] { "只能启动停用的方案" }, AppFixture.Messages(() => f.Menu(21, 1).PerformClick()));

                f.Menu(21, 2).PerformClick();
                Assert.Equal("1", f.Table("select 方案状态 from 方案定义表"));
                Assert.Equal(SchemeStat.SS_STOP, f.mgr.GetScheme(1).Status);
                Assert.Equal(new[] { "只能停用启动的方案" }, AppFixture.Messages(() => f.Menu(21, 2).PerformClick()));
            }
        }

        [Fact]
        public void ConfigureADeviceAsTriggerThenAction()
        {
            using (AppFixture f = new AppFixture("insert into 方案定义表 values (1, '火警联动', 1, 1, '');"))
            {
                f.Select(1);
                SchemeDevice dev = f.Device(2);
                // The device has no part in scheme 1 yet, so this is reported as an added trigger
                // and lands in the trigger table.
                dev.ChangeScheme(1, new SchemePart(0, 0, "二楼报警", ""));
                Assert.Equal("1|2|二楼报警|", f.Table("select * from 方案触动表"));
                Assert.Equal(new[] { "二楼烟感|2|二楼报警" }, f.Items("lvTriggers"));

                // Turning the trigger into an action deletes the trigger row and inserts an action
                // row, because ChangeScheme reports a delete of the old part before the add.
                dev.ChangeScheme(1, new SchemePart(2, 5, "二楼喷淋", "02 01"));
                Assert.Equal("", f.Table("select * from 方案触动表"));
                Assert.Empty(f.Items("lvTriggers"));
                Assert.Equal("1|2|2|5|二楼喷淋|02 01", f.Table("select * from 方案动作表"));
                Assert.Equal(new[] { "二楼烟感|2|5秒|联动执行|二楼喷淋" }, f.Items("lvActions"));

                // Changing execution type 2 to 1 keeps it an action, so the row is modified in
                // place with delay 7.
                dev.ChangeScheme(1, new SchemePart(1, 7, "二楼喷淋", "02 01"));
                Assert.Equal("1|2|1|7|二楼喷淋|02 01", f.Table("select * from 方案动作表"));
                Assert.Equal(new[] { "二楼烟感|2|7秒|自动执行|二楼喷淋" }, f.Items("lvActions"));

                // null removes the device from the scheme, deleting its action row and its manager
                // entry.
                dev.ChangeScheme(1, null);
                Assert.Equal("", f.Table("select * from 方案动作表"));
                Assert.Empty(f.Items("lvActions"));
                Assert.Empty(f.mgr.GetScheme(1).actionTab);
            }
        }

        [Fact]
        public void AlarmRunsTheSchemeAndTheReplyRunsTheConfirmationActions()
        {
            using (AppFixture f = new AppFixture(AppFixture.Fire(2) + cPatrol))
            {
                // Selecting the stopped scheme 2 keeps buttons and menus on it while scheme 1 runs
                // from the alarm.
                f.Select(2);
                f.Receive("01 00 02 00 01 00 01 01");
                Assert.True(AppFixture.WaitFor(() => f.HasLine("SEND 3 2 03 00 02 00 02 00 01 01 01")));
                Assert.Contains(f.Lines(), l => l.StartsWith("SEND 1 2 03 00 01 01 01 00 00 00 08"));
                Assert.Equal(SchemeStat.SS_RUNNING, f.mgr.GetScheme(1).Status);
                // 按钮和菜单仍随选中的停用方案2
                Assert.Equal("模拟方案", f.Button("btnOne").Text);
                Assert.True(f.Menu(21, 1).Enabled);
                // The line checked absent here appears only after the reply below, so that action
                // waits for confirmation.
                Assert.DoesNotContain(f.Lines(), l => l.StartsWith("SEND 3 2 03 00 02 00 03"));

                // The reply gets a SEND line at once; once the run ends, the record holds the
                // fixture's operator 1001 and the scheme is back to started.
                f.Receive("01 00 01 02 01 00 00 00 01 E9 03 00 00");
                Assert.True(f.HasLine("SEND 1 2 03 00 01 03 01 00 00 00"));
                Assert.True(AppFixture.WaitFor(() => f.Table("select 方案编号, 联动确认操作员 from 方案执行记录表") == "1|1001"));
                Assert.True(f.HasLine("SEND 3 2 03 00 02 00 03 00 01 02 01"));
                Assert.Equal(SchemeStat.SS_START, f.mgr.GetScheme(1).Status);
            }
        }

        [Fact]
        public void ManualRunConfirmedWithFormAck()
        {
            using (AppFixture f = new AppFixture(AppFixture.Fire(2)))
            {
                f.Select(1);
                // Item 3 of menu 21 runs the selected scheme by hand: the list shows 运行, and a
                // FormAck lists the linkage action with its delay and description.
                f.Menu(21, 3).PerformClick();
                Assert.Equal("火警联动|运行|全与", f.Items("lvSchemes")[0]);
                FormAck ack = AppFixture.Ack();
                Assert.Equal("0秒|开喷淋", string.Join("|", f.Control<ListView>(ack, "lvActions").Items[0].Text,
                    f.Control<ListView>(ack, "lvActions").Items[0].SubItems[1].Text));
                // Confirming sends both actions, records 手动执行 as operator, returns the scheme to
                // 启动 and closes the window.
                f.Control<Button>(ack, "btnOK").PerformClick();

                Assert.True(AppFixture.WaitFor(() => f.Table("select 方案编号, 联动确认操作员 from 方案执行记录表") == "1|手动执行"));
                Assert.True(f.HasLine("SEND 3 2 03 00 02 00 02 00 01 01 01"));
                Assert.True(f.HasLine("SEND 3 2 03 00 02 00 03 00 01 02 01"));
                Assert.Equal("火警联动|启动|全与", f.Items("lvSchemes")[0]);
                Assert.Null(AppFixture.Ack());
            }
        }

        [Fact]
        public void SimulateASchemeFromAMapClick()
        {
            using (AppFixture f = new AppFixture(AppFixture.Fire(1), PrivilegeType.cLink))
            {
                f.Select(1);
                f.Menu(22, 1).PerformClick();
                Assert.Equal("火警联动|模拟|全与", f.Items("lvSchemes")[0]);

                // Showing map object 1, the scheme's trigger, starts the simulated run; the
                // automatic action is simulated first, and the linkage action only after FormAck
                // is confirmed.
                f.app.ShowWindow(f.Map(1));
                Assert.True(AppFixture.WaitFor(() => f.HasLine("排烟风机: 模拟执行方案1的动作")));
                f.Control<Button>(AppFixture.Ack(), "btnOK").PerformClick();
                Assert.True(AppFixture.WaitFor(() => f.HasLine("喷淋阀: 模拟执行方案1的动作")));
                Assert.True(AppFixture.WaitFor(() => f.mgr.GetScheme(1).Status == SchemeStat.SS_SIMULATE));

                // Ending the simulation sets the scheme to stopped and prints 结束模拟, while no SEND
                // 3 line, status change or execution record appears.
                f.Menu(22, 2).PerformClick();
                Assert.Equal(SchemeStat.SS_STOP, f.mgr.GetScheme(1).Status);
                Assert.True(f.HasLine("喷淋阀: 结束模拟"));
                Assert.DoesNotContain(f.Lines(), l => l.StartsWith("SEND 3"));
                Assert.Equal("1", f.Table("select 方案状态 from 方案定义表"));
                Assert.Equal("", f.Table("select * from 方案执行记录表"));
            }
        }

        [Fact]
        public void ShowAndHideThePanel()
        {
            using (AppFixture f = new AppFixture(AppFixture.Fire(2)))
            {
                // Item 1 of menu 23 hides the panel and toolbar button 1 shows it again; DeActive
                // hides it and Active shows it.
                f.Menu(23, 1).PerformClick();
                Assert.False(f.panel.Visible);
                ToolBar toolBar = f.Control<ToolBar>(f.frame, "toolBar");
                Raise(toolBar, "OnButtonClick", new ToolBarButtonClickEventArgs(toolBar.Buttons[1]));
                Assert.True(f.panel.Visible);

                f.app.DeActive();
                Assert.False(f.panel.Visible);
                f.app.Active();
                // Closing the panel only hides it, so the fixture's reference to it stays usable.
                f.panel.Close();
                Assert.False(f.panel.Visible);
                Assert.False(f.panel.IsDisposed);
            }
        }

        [Fact]
        public void CheckTimeSendsTheTimeAndEveryDeviceCountsSeconds()
        {
            using (AppFixture f = new AppFixture(AppFixture.Fire(2)))
            {
                DateTime now = DateTime.Now;
                f.app.CheckTime();
                // The line is SEND 0 0 followed by hex, so Substring(9) keeps only the bytes; the
                // year is checked as the second byte times 255 plus the third.
                byte[] time = Hex.Parse(Array.Find(f.Lines(), l => l.StartsWith("SEND 0 0 ")).Substring(9));
                Assert.Equal(5, time[0]);
                Assert.Equal(now.Year, time[1] * 255 + time[2]);
                Assert.Equal(now.Month, time[3]);
                Assert.Equal(now.Day, time[4]);

                for (int objID = 1; objID <= 4; objID++)
                {
                    SchemeDevice dev = f.Device(objID);
                    Assert.True(AppFixture.WaitFor(delegate
                    {
                        // Each poll prints a new ShowSheme line, and within 5 s the last one must
                        // show a count above zero.
                        dev.ShowSheme(1);
                        return !f.Lines()[f.Lines().Length - 1].EndsWith("已运行0秒");
                    }));
                }
            }
        }

        [Fact]
        public void StopHidesMenusEndsTheThreadAndSavesSchemes()
        {
            using (AppFixture f = new AppFixture(AppFixture.Fire(2)))
            {
                // The scheme is renamed only in memory, so finding the new name in the table shows
                // that Stop saves the schemes.
                f.mgr.GetScheme(1).Name = "火警联动二";
                System.Threading.Thread thread = (System.Threading.Thread)AppFixture.Field(f.app, "taskThread");
                f.app.Stop();

                Assert.Equal("火警联动二", f.Table("select 方案名称 from 方案定义表"));
                Assert.False(thread.IsAlive);
                for (int menu = 20; menu <= 23; menu++)
                    Assert.False(f.Menu(menu, 0).Visible);
                Assert.False(f.Control<ToolBar>(f.frame, "toolBar").Buttons[1].Visible);
            }
        }
    }
}
