/*
 * Checks scheme rules through a shared test fixture: triggers and actions loaded from the
 * database, start-up failure, trigger relations, the request and reply packets on the link, scheme
 * numbering, quoting, loading of bad rows, manual runs, and which map clicks and menu items each
 * privilege and status allows. Each test builds an AppFixture from SQL setup text, drives it
 * through the manager, the app or received packet text, and then checks the sent lines, table
 * contents or scheme status.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dalvelia.Monitor.Frame;
using Xunit;

namespace Dalvelia.Monitor.AppScheme.Tests
{
    /// <summary>
    /// 各项工作所依赖的规则、分支和出错处理
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void ADeviceMayBeTriggerAndActionOfOneSchemeAndARepeatedActionLoadsOnce()
        {
            // Fire(1) already gives device 3 an action described as 开风机, so the second row for
            // device 3 (重复) must not replace it; device 1 is both trigger and action.
            using (AppFixture f = new AppFixture(AppFixture.Fire(1) +
                "insert into 方案动作表 values (1, 1, 1, 2, '报警灯', '');" +
                "insert into 方案动作表 values (1, 3, 1, 5, '重复', '01 01');"))
            {
                Scheme scheme = f.mgr.GetScheme(1);
                Assert.True(scheme.triggerTab.Contains(1));
                Assert.Equal("报警灯", ((ActionInfo)scheme.actionTab[1]).desc);
                Assert.Equal("开风机", ((ActionInfo)scheme.actionTab[3]).desc);
            }
        }

        [Fact]
        public void StartStopsOnAnEmptyMap()
        {
            using (AppFixture f = new AppFixture(null, 3, false))
            {
                // With no map objects left, Start must fail before any manager is created, so mgr
                // stays null.
                f.mapObjects.Clear();
                List<string> messages = AppFixture.Messages(() => Assert.False(f.app.Start()));
                Assert.Equal(new[] { "获取设备对象失败，请检查配置是否准确，是否加载了图像" }, messages);
                Assert.True(f.HasLine("获取设备对象失败，请检查配置是否准确，是否加载了图像"));
                Assert.Null(f.mgr);
            }
        }

        /// <summary>
        /// 没有动作的方案执行后立即结束, 执行记录的行数就是执行的次数
        /// </summary>
        static int Runs(AppFixture f)
        {
            // Each row is one run, so comparing counts before and after an event shows whether the
            // scheme ran.
            return f.db.GetDataTable("select * from 方案执行记录表").Rows.Count;
        }

        [Theory]
        [InlineData(1, 0)]
        [InlineData(2, 1)]
        public void AllOrAnyTriggerRunsTheSchemeAndARepeatedTriggerWaitsForItsEnd(int relation, int runsAfterFirst)
        {
            // Trace for relation 2: the first event gives 1 run and the second gives 2. Repeating
            // both while still active stays at 2. After FiniEvent clears trigger 1, firing it
            // again gives 3. For relation 1 the counts are 0, 1, 1, 2, because both triggers must
            // be active.
            using (AppFixture f = new AppFixture("insert into 方案定义表 values (1, '火警联动', " + relation + ", 2, '');" +
                "insert into 方案触动表 values (1, 1, '', '');insert into 方案触动表 values (1, 2, '', '');"))
            {
                f.mgr.HasEvent(1, 1);
                Assert.Equal(runsAfterFirst, Runs(f));
                f.mgr.HasEvent(1, 2);
                Assert.Equal(runsAfterFirst + 1, Runs(f));

                f.mgr.HasEvent(1, 1);
                f.mgr.HasEvent(1, 2);
                Assert.Equal(runsAfterFirst + 1, Runs(f));
                f.mgr.FiniEvent(1, 1);
                f.mgr.HasEvent(1, 1);
                Assert.Equal(relation == 2 ? 3 : 2, Runs(f));
            }
        }

        [Fact]
        public void RequestPacketLayout()
        {
            using (AppFixture f = new AppFixture("insert into 方案定义表 values (258, 'AB', 2, 2, 'C');" +
                "insert into 方案触动表 values (258, 1, '', '');" +
                "insert into 方案动作表 values (258, 4, 2, 3, '开喷淋', '02 01');"))
            {
                // Scheme 258 is 0x0102 and appears as the little-endian bytes 02 01 00 00. The
                // name "AB" is 4 UTF-16 bytes, so 04 comes before 41 00 42 00.
                f.mgr.HasEvent(258, 1);
                // The action text joins the 3-second delay with the description. Its 8 UTF-16
                // characters give 16 bytes, so the length byte is 10.
                byte[] act = Encoding.Unicode.GetBytes("延时3秒,开喷淋");
                string expected = "SEND 1 2 03 00 01 01 02 01 00 00 04 41 00 42 00 02 00 43 00 01 "
                    + act.Length.ToString("X2") + " " + Hex.ToText(act);
                Assert.True(f.HasLine(expected));
            }
        }

        [Fact]
        public void ReplyIsTakenOnlyFromLinkSerial2ForARunningSchemeAndCancelEndsTheRun()
        {
            using (AppFixture f = new AppFixture(AppFixture.Fire(2)))
            {
                // This reply comes before any run, so it must leave no record. The two short
                // packets after it must be ignored without failing.
                f.Receive("01 00 01 02 01 00 00 00 01 E9 03 00 00");
                Assert.Equal("", f.Table("select * from 方案执行记录表"));
                f.Receive("01 00");
                f.Receive("01 00 02");

                f.mgr.HasEvent(1, 1);
                Predicate<string> notice = l => l.StartsWith("SEND 1 2 03 00 01 03");
                int notices = Array.FindAll(f.Lines(), notice).Length;
                // This reply differs only in its fourth byte (03 instead of 02), so it must send
                // no notice and leave the scheme running.
                f.Receive("01 00 01 03 01 00 00 00 01 E9 03 00 00");
                Assert.Equal(notices, Array.FindAll(f.Lines(), notice).Length);
                Assert.Equal(SchemeStat.SS_RUNNING, f.mgr.GetScheme(1).Status);

                // A 00 in place of 01 cancels the run. That sends the notice, records operator 0
                // and returns the scheme to SS_START.
                f.Receive("01 00 01 02 01 00 00 00 00 E9 03 00 00");
                Assert.True(f.HasLine("SEND 1 2 03 00 01 03 01 00 00 00"));
                Assert.Equal("1|0", f.Table("select 方案编号, 联动确认操作员 from 方案执行记录表"));
                Assert.Equal(SchemeStat.SS_START, f.mgr.GetScheme(1).Status);
            }
        }

        [Fact]
        public void NothingIsReceivedBeforeStart()
        {
            // The false argument leaves the app unstarted, so an incoming packet must produce no
            // line at all.
            using (AppFixture f = new AppFixture(AppFixture.Fire(2), 3, false))
            {
                f.Receive("01 00 01 02 01 00 00 00 01 E9 03 00 00");
                Assert.Empty(f.Lines());
            }
        }

        [Fact]
        public void NewSchemeNumberWrapsAndSkipsUsedNumbers()
        {
            // Numbers 0, 1 and 2147483599 are taken. The next number wraps past the highest and
            // skips 0 and 1, landing on 2.
            using (AppFixture f = new AppFixture("insert into 方案定义表 values (0, 'a', 1, 1, '');" +
                "insert into 方案定义表 values (1, 'b', 1, 1, '');insert into 方案定义表 values (2147483599, 'c', 1, 1, '');"))
            {
                f.mgr.CreateScheme("新方案", 1, "");
                Assert.Equal(2, f.mgr.curSchemeNo);
            }
        }

        [Fact]
        public void QuotesInTextsAreStored()
        {
            using (AppFixture f = new AppFixture(null))
            {
                // Single quotes in the name, description and trigger texts must reach the rows
                // unchanged.
                f.mgr.CreateScheme("O'Brien", 2, "it's");
                f.Device(1).ChangeScheme(1, new SchemePart(0, 0, "'报警'", "'"));
                Assert.Equal("1|O'Brien|2|1|it's", f.Table("select * from 方案定义表"));
                Assert.Equal("1|1|'报警'|'", f.Table("select * from 方案触动表"));
            }
        }

        [Fact]
        public void LoadSkipsABadRelationAndStopsAnUnknownStatus()
        {
            // Scheme 1 has relation 3 and is left out of the list. Scheme 2 has the unknown status
            // 7 and is loaded as stopped (停用).
            using (AppFixture f = new AppFixture("insert into 方案定义表 values (1, 'a', 3, 1, '');" +
                "insert into 方案定义表 values (2, 'b', 2, 7, '');"))
            {
                Assert.Equal(new[] { "b|停用|全或" }, f.Items("lvSchemes"));
                Assert.Equal(SchemeStat.SS_STOP, f.mgr.GetScheme(2).Status);
            }
        }

        [Fact]
        public void ARunningSchemeIsStoredAsStartedAndStopEndsTheManualRun()
        {
            using (AppFixture f = new AppFixture(AppFixture.Fire(2)))
            {
                f.Select(1);
                // Item 21.3 starts a manual run, yet the saved status is 2, the started value, not
                // running.
                f.Menu(21, 3).PerformClick();
                f.mgr.SaveScheme(1);
                Assert.Equal("2", f.Table("select 方案状态 from 方案定义表"));

                // Item 21.4 ends the run directly, so no acknowledgement dialog stays open.
                f.Menu(21, 4).PerformClick();
                Assert.Equal(SchemeStat.SS_START, f.mgr.GetScheme(1).Status);
                Assert.Null(AppFixture.Ack());

                f.Menu(21, 3).PerformClick();
                // Cancelling the acknowledgement dialog ends the run and writes 手动执行终止 as the
                // operator in the record.
                f.Control<System.Windows.Forms.Button>(AppFixture.Ack(), "btnCancel").PerformClick();
                Assert.Equal("1|手动执行终止", f.Table("select 方案编号, 联动确认操作员 from 方案执行记录表"));
                Assert.Equal(SchemeStat.SS_START, f.mgr.GetScheme(1).Status);
            }
        }

        [Theory]
        [InlineData(1, 2, "一楼烟感: 方案1的触动")]
        [InlineData(2, 4, "排烟风机: 模拟执行方案1的动作")]
        [InlineData(3, 2, "一楼烟感: 方案1的触动")]
        public void MapClickByPrivilegeAndStatus(int privilege, int status, string line)
        {
            // Status 4 stands for simulation. The scheme is defined started and then simulated
            // after selection.
            using (AppFixture f = new AppFixture(AppFixture.Fire(status == 4 ? 1 : status), privilege))
            {
                // Before a scheme is selected, a map click writes nothing.
                f.app.ShowWindow(f.Map(1));
                Assert.Empty(f.Lines());
                f.Select(1);
                if (status == 4)
                    f.mgr.SimulateScheme(1);
                f.app.ShowWindow(f.Map(1));
                // The expected line may appear after a delay, so the test polls for it. Any dialog
                // still open is then closed so it cannot affect later tests.
                Assert.True(AppFixture.WaitFor(() => Array.Exists(f.Lines(), l => l.StartsWith(line))));
                if (AppFixture.Ack() != null)
                    AppFixture.Ack().Close();
            }
        }

        [Theory]
        [InlineData(2, SchemeStat.SS_STOP, "21.1 22.1")]
        [InlineData(2, SchemeStat.SS_START, "21.2 21.3")]
        [InlineData(2, SchemeStat.SS_RUNNING, "21.4")]
        [InlineData(2, SchemeStat.SS_SIMULATE, "21.4 22.2")]
        [InlineData(3, SchemeStat.SS_STOP, "20.1 20.2 20.3 21.1 22.1")]
        [InlineData(3, SchemeStat.SS_START, "20.1 21.2 21.3")]
        [InlineData(3, SchemeStat.SS_RUNNING, "20.1 21.4")]
        [InlineData(3, SchemeStat.SS_SIMULATE, "20.1 21.4 22.2")]
        public void MenuItemsByPrivilegeAndStatus(int privilege, SchemeStat stat, string enabled)
        {
            using (AppFixture f = new AppFixture(null, privilege))
            {
                f.app.Control(stat);
                List<string> items = new List<string>();
                // Only menus 20 to 22 are collected, each sub-item as "menu.sub". Menu 20 appears
                // only with privilege 3, and 20.2 and 20.3 only while the scheme is stopped.
                for (int menu = 20; menu <= 22; menu++)
                {
                    for (int sub = 1; sub <= f.Menu(menu, 0).MenuItems.Count; sub++)
                    {
                        if (f.Menu(menu, sub).Enabled)
                            items.Add(menu + "." + sub);
                    }
                }
                Assert.Equal(enabled, string.Join(" ", items));
                // Item 23.1 stays enabled for every privilege and status in the table.
                Assert.True(f.Menu(23, 1).Enabled);
            }
        }
    }
}
