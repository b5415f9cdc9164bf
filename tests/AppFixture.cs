using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Dalvelia.Monitor.Frame;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalvelia.Monitor.AppScheme.Tests
{
    /// <summary>
    /// 按平台的顺序在平台替身上启动方案应用: 数据库由AppScheme.sql建立, 标准输出记录发送的数据和事件
    /// </summary>
    public class AppFixture : IDisposable
    {
        /// <summary>
        /// 方案1(全与): 一楼烟感触动, 排烟风机自动执行, 喷淋阀联动执行; status 1停用 2启用
        /// </summary>
        public static string Fire(int status)
        {
            // Inserts scheme 1 with relation 1 and the given status, with object 1 as its trigger,
            // object 3 with execution type 1 and object 4 with execution type 2, both with delay
            // 0.
            return "insert into 方案定义表 values (1, '火警联动', 1, " + status + ", '一楼火警');" +
                "insert into 方案触动表 values (1, 1, '一楼烟感报警', '');" +
                "insert into 方案动作表 values (1, 3, 1, 0, '开风机', '01 01');" +
                "insert into 方案动作表 values (1, 4, 2, 0, '开喷淋', '02 01');";
        }

        /// <summary>
        /// GetTempFileName creates an empty, uniquely named file, so each fixture gets its own
        /// database, which Dispose deletes.
        /// </summary>
        public readonly string dbFile = Path.GetTempFileName();
        public readonly DBEngine db;
        public readonly ArrayList mapObjects = new ArrayList();
        public readonly FormFrame frame;
        public readonly AppScheme app = new AppScheme();
        private StringWriter m_output = new StringWriter();
        private TextWriter m_stdout = Console.Out;

        public AppFixture(string seedSql, int privilege = 3, bool start = true)
        {
            db = new DBEngine(dbFile);
            if (seedSql != null)
                db.ExecSQL(seedSql);
            // Object ids 1 to 5 follow list order, which Map relies on when it indexes with objID
            // - 1.
            mapObjects.Add(new MapObject(1, 1, 1, 1, "一楼烟感", "烟感探测器", "一楼大厅"));
            mapObjects.Add(new MapObject(2, 1, 1, 2, "二楼烟感", "烟感探测器", "二楼走廊"));
            mapObjects.Add(new MapObject(3, 1, 2, 1, "排烟风机", "风机", "一楼排烟"));
            mapObjects.Add(new MapObject(4, 1, 3, 1, "喷淋阀", "阀门", "二楼喷淋"));
            // A line element gets no SchemeDevice, so Device(5) returns null and only objects 1 to
            // 4 take part in schemes.
            mapObjects.Add(new MapObject(5, (int)GIS.ElementStyle.ST_LINE, 0, 0, "电缆", "线路", ""));
            frame = new FormFrame(mapObjects, db);
            // Output is redirected only after the frame is built, so anything the frame prints in
            // its constructor is not captured; Synchronized guards writes from timers or other
            // threads.
            Console.SetOut(TextWriter.Synchronized(m_output));
            frame.app = app;
            app.Init(frame, frame);
            app.SetUserRight("1001", "值班员", privilege);
            if (start)
            {
                Assert.True(app.Start());
                app.Active();
            }
        }
        public SchemeMgr mgr
        {
            get { return (SchemeMgr)Field(app, "m_schemeMgr"); }
        }
        public FormScheme panel
        {
            get { return (FormScheme)Field(app, "m_formScheme"); }
        }
        public static object Field(object obj, string name)
        {
            // Finds only fields declared on the runtime type; a wrong name gives a null FieldInfo
            // and so a NullReferenceException.
            return obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }
        public MapObject Map(int objID)
        {
            return (MapObject)mapObjects[objID - 1];
        }
        public SchemeDevice Device(int objID)
        {
            return (SchemeDevice)Map(objID).GetAppObject(AppObjID.cAOI_Scheme);
        }
        /// <summary>
        /// 平台菜单: mainCode为20至23, subCode为0时是主菜单
        /// </summary>
        public MenuItem Menu(int mainCode, int subCode)
        {
            MenuItem top = frame.Menu.MenuItems[mainCode - 20];
            return subCode == 0 ? top : top.MenuItems[subCode - 1];
        }
        public T Control<T>(Form form, string name) where T : System.Windows.Forms.Control
        {
            // Searches nested controls too; it throws IndexOutOfRangeException when no control has
            // that name.
            return (T)form.Controls.Find(name, true)[0];
        }
        public ListView list(string name)
        {
            return Control<ListView>(panel, name);
        }
        /// <summary>
        /// 方案面板中列表的各行: 列以|分隔
        /// </summary>
        public string[] Items(string name)
        {
            List<string> rows = new List<string>();
            foreach (ListViewItem item in list(name).Items)
            {
                List<string> cells = new List<string>();
                // SubItems[0] holds the item's own text, so the first cell is the row text, giving
                // rows such as 火警联动|启动|全与.
                foreach (ListViewItem.ListViewSubItem sub in item.SubItems)
                    cells.Add(sub.Text);
                rows.Add(string.Join("|", cells));
            }
            return rows.ToArray();
        }
        public Button Button(string name)
        {
            return Control<Button>(panel, name);
        }
        /// <summary>
        /// 现场网络收到的数据
        /// </summary>
        public void Receive(string hex)
        {
            app.SetReceiveData(0, Hex.Parse(hex));
        }
        /// <summary>
        /// 打开的方案执行确认窗口
        /// </summary>
        public static FormAck Ack()
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form is FormAck)
                    return (FormAck)form;
            }
            return null;
        }
        /// <summary>
        /// 在方案面板中选中方案
        /// </summary>
        public void Select(int schemeNo)
        {
            foreach (ListViewItem item in list("lvSchemes").Items)
                item.Selected = (int)item.Tag == schemeNo;
        }
        /// <summary>
        /// 平台替身写到标准输出的行
        /// </summary>
        public string[] Lines()
        {
            // Splits all output captured so far on each call and drops empty lines; HasLine needs
            // an exact whole-line match.
            return m_output.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }
        public bool HasLine(string line)
        {
            return Array.IndexOf(Lines(), line) >= 0;
        }
        /// <summary>
        /// 查询结果: 列以|分隔, 行以;分隔
        /// </summary>
        public string Table(string sql)
        {
            List<string> rows = new List<string>();
            foreach (System.Data.DataRow row in db.GetDataTable(sql).Rows)
                rows.Add(string.Join("|", row.ItemArray));
            return string.Join(";", rows);
        }
        /// <summary>
        /// 等待定时器和线程的结果, 最多5秒
        /// </summary>
        public static bool WaitFor(Func<bool> done)
        {
            // At most 100 rounds of 50 ms each. DoEvents runs pending timer ticks and BeginInvoke
            // calls on this thread, and done is checked once more afterwards, so a result from the
            // last round still counts.
            for (int i = 0; i < 100 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return done();
        }
        /// <summary>
        /// 执行act, 关闭其间弹出的消息框, 返回消息框的文字
        /// </summary>
        public static List<string> Messages(Action act)
        {
            List<string> texts = new List<string>();
            List<Form> seen = new List<Form>();
            bool finished = false;
            // act runs on the calling thread and stays blocked while a message box is modal, so a
            // second thread has to find and close the boxes.
            Thread closer = new Thread(delegate ()
            {
                while (!finished)
                {
                    foreach (Form form in new ArrayList(Application.OpenForms))
                    {
                        // Finds the message box form by its type name and reads its private text
                        // field; seen keeps a box whose close is still pending from being counted
                        // twice.
                        if (form.GetType().Name != "MessageBoxForm" || seen.Contains(form))
                            continue;
                        seen.Add(form);
                        texts.Add((string)Field(form, "msgbox_text"));
                        form.BeginInvoke(new MethodInvoker(form.Close));
                    }
                    Thread.Sleep(50);
                }
            });
            closer.Start();
            act();
            finished = true;
            closer.Join();
            return texts;
        }
        public void Dispose()
        {
            // The app is stopped before the frame it uses is disposed, and the console writer is
            // restored before the database file is deleted.
            app.Stop();
            frame.Dispose();
            Console.SetOut(m_stdout);
            File.Delete(dbFile);
        }
    }
}
