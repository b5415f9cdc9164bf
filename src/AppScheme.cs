/*
 * Connects the scheme application to the monitoring platform. Init prepares the timer, role and
 * wait events. Start builds the menus, the device tables, the scheme manager and its form, then
 * starts a one-second timer and a worker thread; Stop tears these down. Platform packets arrive in
 * SetReceiveData: link alarms go straight to the scheme manager, while device data is queued and
 * the worker thread routes each packet to the scheme devices registered under its type@code key.
 * Control and ShowMenuToolbarByPrivilege enable menu items from the scheme state and the
 * operator's privilege.
 */
using System.Collections;
using Dalvelia.Monitor.Frame; 

namespace Dalvelia.Monitor.AppScheme
{

    /// <summary>
    /// AppScheme类
    /// </summary>
    public class AppScheme : AppObject, IMenuControl
    {
        /// <summary>
        /// 方案编辑菜单MenuID
        /// </summary>
        private const int cSchemeEditMenuID = 20;
        /// <summary>
        /// 方案控制菜单MenuID
        /// </summary>
        private const int cSchemeControlMenuID = 21;
        /// <summary>        
        /// 方案模拟菜单MenuID
        /// </summary>
        private const int cSchemeSimulateMenuID = 22;
        /// <summary>
        /// 方案显示菜单MenuID
        /// </summary>
        private const int cSchemeShowMenuID = 23;

        /// <summary>
        /// 方案显示窗体
        /// </summary>
        private FormScheme m_formScheme =null;

        /// <summary>
        /// 1.负责方案管理(享元)
        /// 2.负责生成具体管理方案并接受方案消息
        /// 3.向deviceTab中的对象中传入信息(deviceTab对象由SchemeMgr中的SchemeObjMgr管理)
        /// </summary>
        private SchemeMgr m_schemeMgr = null;

        /// <summary>
        /// 登陆人员信息
        /// </summary>
        private Role m_role = null;

        /// <summary>
        /// 是否插入了权限卡
        /// </summary>
        private bool m_isLogin = false;

        /// <summary>
        /// 存储接收到的数据(线程控制queue)
        /// </summary>
        private Queue m_dataQueue = Queue.Synchronized(new Queue());

        /// <summary>
        /// 方案线程
        /// </summary>
        private System.Threading.Thread taskThread = null;

        /// <summary>
        /// 退出线程事件
        /// </summary>
        private System.Threading.AutoResetEvent quitSchemeEvent = null;

        /// <summary>
        /// 处理线(方案通讯)线程事件
        /// </summary>
        private System.Threading.AutoResetEvent dealSchemeEvent = null;

        /// <summary>
        /// Hashtbale
        /// [key] = deviceType@deviceCode 
        /// [value] = arraylist of devices
        /// </summary>
        private Hashtable m_devTab = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// Hashtable
        /// [key] = mapobject seq number
        /// [val] = Map Object
        /// </summary>
        private Hashtable m_tdevTab = new Hashtable();

        /// <summary>
        /// APP是否已经被激活，加载图像时和没有激活时不处理传过来的消息
        /// </summary>
        private bool m_isActivated = false;

        /// <summary>
        /// 秒定时
        /// </summary>
        private System.Timers.Timer devTimer = new System.Timers.Timer();

        /// <summary>
        /// 构造函数
        /// </summary>
        public AppScheme()
            : base()
        {
            // The same scheme ID is what InitDevObjects passes to each map object's GetAppObject
            // to fetch its scheme device.
            m_appObjID = AppObjID.cAOI_Scheme;
        }


        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="iFrame">平台接口iFrame</param>
        /// <param name="owner">平台窗体</param>
        /// <returns>void</returns>
        public override void Init(IFrame iFrame, System.Windows.Forms.Form owner)
        {
            base.Init(iFrame, owner);
            // Init only wires the handler and sets the one-second period; ticks begin when Start
            // calls devTimer.Start, and they run on a thread-pool thread.
            devTimer.Elapsed += new System.Timers.ElapsedEventHandler(devTimer_Elapsed);
            devTimer.Interval = 1000;
            // A fresh Role starts at the advisor privilege until SetUserRight fills it. This one
            // instance is later handed to SchemeMgr and FormScheme, so login updates reach them
            // through the shared reference.
            m_role = new Role();
            // Both events start unsignalled and auto-reset, so each Set releases one return from
            // WaitAny in the worker thread and then resets.
            quitSchemeEvent = new System.Threading.AutoResetEvent(false);
            dealSchemeEvent = new System.Threading.AutoResetEvent(false);
        }

        /// <summary>
        /// 设置权限信息
        /// </summary>
        /// <param name="user">人员编号</param>
        /// <param name="right">权限</param>
        /// <returns>void</returns>
        public override void SetUserRight(string user, string name,int right)
        {
            // Fills the shared Role and marks the session logged in, which ShowWindow requires.
            // Devices only get the rights when Active calls SetUserRightToDevice, and the name is
            // not passed to them.
            m_role.optNo = user;
            m_role.optName = name;
            m_role.privilege = right;
            m_isLogin = true;
        }

        /// <summary>
        /// 启动方案
        /// </summary>
        /// <returns>void</returns>
        public override bool Start()
        {
            //创建平台菜单
            CreateMenu();
            //创建平台工具条
            CreateToolbar();
            //初始化图元对象
            if (!InitDevObjects())
            {     
                // InitDevObjects returns false only when the map yields no objects. Start then
                // returns false with the menus and toolbar already added and no timer or thread
                // running.
                System.Windows.Forms.MessageBox.Show("获取设备对象失败，请检查配置是否准确，是否加载了图像");
                iFrame.iShowEvent.ShowEvent("获取设备对象失败，请检查配置是否准确，是否加载了图像");
                return false;
            }
            //创建方案管理者
            if (!CreateSchemeMgr())
            {
                System.Windows.Forms.MessageBox.Show("创建方案管理失败");
                iFrame.iShowEvent.ShowEvent("创建方案管理失败");
                return false;
            }
            //创建方案显示窗口
            if (!CreateSchemeShow())
            {
                // CreateSchemeShow needs the manager built in the step before, since the form is
                // constructed with it.
                System.Windows.Forms.MessageBox.Show("创建方案显示窗口失败");
                iFrame.iShowEvent.ShowEvent("创建方案显示窗口失败");
                return false;
            }
            //启动定时器
            devTimer.Start();
            //开启线程
            taskThread = new System.Threading.Thread(new System.Threading.ThreadStart(taskSchemeThreadProc));
            // The thread starts only after the device tables, manager and form exist, because it
            // reads m_devTab when it first wakes. m_isActivated is set last, so SetReceiveData
            // ignores packets until everything is in place.
            taskThread.Name = "方案消息处理线程";
            taskThread.Start(); 
            m_isActivated = true;
            return true;
        }

        /// <summary>
        /// 关闭平台时，关闭运行的程序
        /// </summary>
        /// <returns></returns>
        public override void Stop()
        {
            // Hides the four top-level scheme menus and the toolbar before the objects their
            // handlers use are freed.
            ShowMTAll(false);
            ShowToolbar(false);
            //关闭线程
            if (taskThread != null)
            {
                // The quit event is set first so a worker blocked in WaitAny can return. Join then
                // waits for the thread to end before the tables it reads are cleared.
                quitSchemeEvent.Set();
                taskThread.Abort();
                taskThread.Join();
            }
            // Stopping the timer first means no new tick starts once the device tables are cleared
            // below.
            devTimer.Stop();
            FreeSchemeShow();
            FreeDevObjects();
            FreeSchemeMgr();
            // Cleared last; while it is false, SetReceiveData and ShowWindow return at once.
            m_isActivated = false;
        }

        /// <summary>
        /// 当前应用程序被激活
        /// </summary>
        /// <returns></returns>
        public override bool Active()
        {
            //将地图编辑状态置为非编辑状态
            iFrame.iMap.SetEditerStatus(false);
            iFrame.iMap.CreateMoveTool();
            //显示地图
            iFrame.iMap.ShowMap(true);
            //显示菜单
            iFrame.iControlMenuTool.SetMenuItem(AppType.cAppScheme, 1, true);
            iFrame.iControlMenuTool.SetMenuItem(AppType.cAppScheme, 2, true);
            iFrame.iControlMenuTool.SetMenuItem(AppType.cAppScheme, 3, true);
            iFrame.iControlMenuTool.SetMenuItem(AppType.cAppDefine, 3, true);
            iFrame.iControlMenuTool.SetToolBar(AppType.cAppScheme, 1, true);
            iFrame.iControlMenuTool.SetToolBar(AppType.cAppScheme, 2, true);
            iFrame.iControlMenuTool.SetToolBar(AppType.cAppScheme, 3, true);
            iFrame.iControlMenuTool.SetToolBar(AppType.cAppSystem, 18, true);
            // Pushes the operator's number and privilege to every scheme device, then shows or
            // hides the top-level menus for that privilege; both read m_role as set by
            // SetUserRight.
            SetUserRightToDevice();
            ShowMenuToolbarByPrivilege();
            ShowToolbar(true);
            //Schemedemo中用的是Form自己实现的Show方法，该类中不能够直接用
            m_formScheme.Show();        //显示方案面板
            return true;
        }

        /// <summary>
        /// 当前应用程序去激活
        /// </summary>
        /// <returns></returns>
        public override void DeActive()
        {
            //Hide Menu
            iFrame.iControlMenuTool.SetMenuItem(AppType.cAppScheme, 1, false);
            iFrame.iControlMenuTool.SetMenuItem(AppType.cAppScheme, 2, false);
            iFrame.iControlMenuTool.SetMenuItem(AppType.cAppScheme, 3, false);
            iFrame.iControlMenuTool.SetMenuItem(AppType.cAppDefine, 3, false);
            iFrame.iControlMenuTool.SetToolBar(AppType.cAppScheme, 1, false);
            iFrame.iControlMenuTool.SetToolBar(AppType.cAppScheme, 2, false);
            iFrame.iControlMenuTool.SetToolBar(AppType.cAppScheme, 3, false);
            // The null check lets DeActive run even when Start stopped before the form was
            // created.
            if (m_formScheme != null)
                m_formScheme.Hide();
        }

        /// <summary>
        /// 接受应用层通讯数据
        /// </summary>
        /// <param name="socketId">连接通道号</param>
        /// <param name="data">数据</param>
        /// <returns>void</returns>
        public override void SetReceiveData(int socketId, byte[] data)
        {
            //如果方案应用没有启动，不接受数据的传入
            if (!m_isActivated)
                return;
            if(m_devTab==null)
                InitDevObjects();
            // Byte 0 is read as the source node, byte 1 is skipped and byte 2 selects the command,
            // so anything shorter than three bytes is dropped.
            if (data == null || data.Length < 3)
                return;
            //0－m_ownerCode
            int srcNodeCode = data[0];
            int index = 2;
            byte[] devData;
            //2－bloadType
            switch (data[index++])
            {
                case 1://链路报警命令
                    // Eight bytes are the minimum because CloseAllReqDlg copies bytes 4 to 7 of
                    // this packet.
                    if (data.Length < 8)
                        return;
                    byte linkSerial = data[index++];//链路序列号
                    if (linkSerial != 2)//方案上位机工作站序列号是2
                    {
                        return;
                    }
                    // The matching password dialogs are closed before the alarm itself is handed
                    // on.
                    CloseAllReqDlg(data);
                    // Both commands strip the three header bytes. For example, a 10-byte alarm
                    // yields a 7-byte payload that starts with the link serial byte.
                    devData = new byte[data.Length - 3];
                    System.Array.Copy(data, 3, devData, 0, data.Length - 3);
                    // Stop may set the field to null on the UI thread, so it is read once.
                    SchemeMgr schemeMgr = m_schemeMgr;
                    // Link alarms are handled synchronously on the caller's thread, unlike device
                    // data.
                    if (schemeMgr != null)
                        schemeMgr.RecvHandler(devData);
                    break;
                case 2://设备通讯数据
                    devData = new byte[data.Length - 3];
                    System.Array.Copy(data, 3, devData, 0, data.Length - 3);
                    // Device data goes onto the synchronized queue and the worker is woken.
                    // Several packets may pile up before it runs, and it drains them all on one
                    // wake.
                    m_dataQueue.Enqueue(devData);
                    dealSchemeEvent.Set();
                    break;
            }
            // Command bytes other than 1 and 2 fall through and are ignored.
            return;

        }

        /// <summary>
        /// 用用消息,关闭链路通讯启动的所有密码输入窗体
        /// </summary>
        /// <param name="data">链路，管道，序列号信息</param>
        /// <returns></returns>
        private void CloseAllReqDlg(byte[] data)
        {
            //将链路(指管路对话框)销毁通知发送给链路
            byte[] copyData = new byte[8];
            // Builds an eight-byte message: four fixed header bytes followed by the four bytes at
            // offsets 4 to 7 of the incoming alarm.
            int index = 0;
            copyData[index++] = 3;
            copyData[index++] = 0;//1字节，切断应用标志
            copyData[index++] = 1;//1字节，切断通道
            copyData[index++] = 3;//1字节，切断密码窗体编号所在的数据位置
            // Precondition: data has at least eight bytes, which SetReceiveData checks before
            // calling.
            System.Array.Copy(data, 4, copyData, index, 4);//4字节，切断密码窗体编号
            iFrame.iMap.SendToFrame(1, 2, copyData);
        }

        /// <summary>
        /// 根据状态显示方案面板
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override void ShowWindow(object obj)
        {
            // Needs both a login and a completed Start; otherwise the request is dropped without a
            // message.
            if (!m_isLogin)
                return;
            //如果方案应用没有启动，不接受数据的传入
            if (!m_isActivated)
                return;
            if (m_schemeMgr != null)
                m_schemeMgr.ShowDevWindow(obj);
        }

        /// <summary>
        /// 初始化图元对象
        /// </summary>
        /// <returns></returns>
        private bool InitDevObjects()
        {
            // Returns false only for an empty or missing object list. Objects that yield no scheme
            // device are skipped and do not cause failure.
            ArrayList mapObjects = iFrame.iMap.GetObjects();
            if ((mapObjects == null) || (mapObjects.Count == 0))
                return false;
            bool checkHr = true;
            //只有图元实例才取，元件不取
            SchemeDevice devObj = null;
            for (int i = 0; i < mapObjects.Count; i++)
            {
                MapObject mapObj = (MapObject)mapObjects[i];
                if (mapObj.ElementStyle == ElementStyle.cIsElement)
                {
                    continue;
                }
                checkHr = true;
                try
                {
                    // Any exception from the lookup or the cast to SchemeDevice marks the object
                    // as skipped.
                    devObj = (SchemeDevice)(mapObj.GetAppObject(AppObjID.cAOI_Scheme));
                }
                catch
                {
                    checkHr = false;
                }
                //如果自定义对象在图元对象中没有加载，使用缺省处理
                if (checkHr)
                {
                    if (devObj == null)
                    {          //如果图元对象的属性中没有AppObject对象，不管
                        continue;
                    }
                    // Hashtable.Add throws on a duplicate object ID, and that is not caught here,
                    // so each ID is registered once per fill of the table.
                    m_tdevTab.Add(mapObj.ObjectId, devObj);
                    if (m_devTab == null) m_devTab = Hashtable.Synchronized(new Hashtable());
                    //固有属性名称修改
                    string key = mapObj.GetDeviceType().ToString() + "@" + mapObj.GetDeviceCode().ToString();
                    // Several map objects may share one key, so each key holds a list, and a
                    // packet for that key reaches all of them.
                    if (m_devTab.Contains(key))
                    {  
                        ArrayList tmpArray = (ArrayList)(m_devTab[key]);
                        tmpArray.Add(devObj);
                    }
                    else
                    {
                        //并发使用,防止同时写,线程同步
                        ArrayList tmpArray = ArrayList.Synchronized(new ArrayList());
                        tmpArray.Add(devObj);
                        m_devTab.Add(key, tmpArray);
                    }
                }
            }//end-for() 
            return true;
        }

        /// <summary>
        /// 设置设备的权限
        /// </summary>
        private void SetUserRightToDevice()
        {
            ArrayList tmpArrayList;
            // Each device sits in exactly one list, because InitDevObjects adds it under a single
            // key, so each device is visited once.
            foreach (object listObj in m_devTab.Values)
            {
                tmpArrayList = (ArrayList)listObj;
                foreach (SchemeDevice device in tmpArrayList)
                    device.SetUserRight(m_role.optNo, m_role.privilege);
            }
        }

        /// <summary>
        /// 释放图元对象
        /// </summary>
        /// <returns>void</returns>
        private void FreeDevObjects()
        {
            // Cleared under the same lock devTimer_Elapsed holds, so a tick already enumerating
            // finishes before the table empties.
            if (m_tdevTab != null)
                lock (m_tdevTab)
                    m_tdevTab.Clear();
            if (m_devTab == null)
                return;
            m_devTab.Clear();
        }

        /// <summary>
        /// 创建方案管理
        /// </summary>
        /// <returns>bool;方案管理对象m_schemeMgr</returns>
        private bool CreateSchemeMgr()
        {
            // An existing manager is reused and initialized again. FreeSchemeMgr nulls the field,
            // so a later Start builds a new one.
            if (m_schemeMgr == null)
                m_schemeMgr = new SchemeMgr(iFrame, m_role);
            if (!m_schemeMgr.Initialize())
                return false;
            return true;
        }

        /// <summary>
        /// 释放方案管理
        /// </summary>
        /// <returns>void</returns>
        private void FreeSchemeMgr()
        {
            if (m_schemeMgr != null)
                m_schemeMgr.UnInitialize();
            m_schemeMgr = null;
        }

        /// <summary>
        /// 创建方案显示窗口
        /// </summary>
        /// <returns>bool;方案显示窗口</returns>
        private bool CreateSchemeShow()
        {
            // The manager and the form are linked both ways: through the form's constructor and
            // through SetIFormScheme.
            if (m_formScheme == null)
                m_formScheme = new FormScheme(iFrame, m_schemeMgr, m_role, this);
            m_formScheme.Owner = m_owner;
            m_schemeMgr.SetIFormScheme(m_formScheme);
            // The form is created hidden; Active shows it. The method always returns true.
            m_formScheme.Hide();
            return true;
        }

        /// <summary>
        /// 释放方案显示窗口
        /// </summary>
        /// <returns>void</returns>
        private void FreeSchemeShow()
        {
            if (m_formScheme != null)
            {
                m_formScheme.Close();
                m_formScheme = null;
            }
        }

        /// <summary>
        /// 检查时间
        /// </summary>
        public void CheckTime()
        {
            // Builds an eight-byte time message from local time: a command byte, two year bytes,
            // then month, day, hour, minute and second in one byte each.
            byte[] dataTime = new byte[8];
            System.DateTime time = System.DateTime.Now;
            //1.命令类型(5-时间校对)
            dataTime[0] = 5;
            //2.年(6-7)
            dataTime[1] = (byte)(time.Year / 255);
            // The year is split into quotient and remainder by 255, so a receiver recombines it as
            // high*255+low. For a year value of 1000 the bytes are 3 and 235.
            dataTime[2] = (byte)(time.Year % 255);
            //3.月(8)
            dataTime[3] = (byte)(time.Month);
            //4.日(9)
            dataTime[4] = (byte)(time.Day);
            //5.时(10)
            dataTime[5] = (byte)(time.Hour);
            //6.分(11)
            dataTime[6] = (byte)(time.Minute);
            //7.秒(12)
            dataTime[7] = (byte)(time.Second);
            iFrame.iMap.SendToFrame(0, 0, dataTime);
        }

        /// <summary>
        /// 方案消息接收线程
        /// </summary>
        /// <returns>void</returns>
        private void taskSchemeThreadProc()
        {
            // The order matters: when several events are signalled, WaitAny returns the lowest
            // index, so a pending quit wins over pending data.
            System.Threading.WaitHandle[] waitEvents = new System.Threading.WaitHandle[2];
            waitEvents[0] = quitSchemeEvent;
            waitEvents[1] = dealSchemeEvent;
            while (true)
            {
                System.Diagnostics.Debug.WriteLine("方案线程...");
                int waitRet = System.Threading.WaitHandle.WaitAny(waitEvents);
                if (waitRet == 0)
                    return;
                else if (waitRet == 1)
                {
                    // Drains the whole queue on each wake, since one auto-reset signal may stand
                    // for several enqueued packets.
                    while (m_dataQueue.Count > 0)
                    {
                        byte[] originalData = (byte[])m_dataQueue.Dequeue();
                        // Payloads under four bytes lack the type and code bytes and are dropped.
                        if (originalData == null || originalData.Length < 4)
                            continue;
                        // Example: bytes 0, 12, 0, 7 give type 12, code 7 and the key "12@7". The
                        // high byte is weighted by 255.
                        int devType = originalData[0] * 255 + originalData[1];
                        int devCode = originalData[2] * 255 + originalData[3];
                        string key = devType + "@" + devCode;
                        // The Hashtable indexer returns null for an unknown key, so packets for
                        // devices not on this map are dropped.
                        ArrayList tmpArray = (ArrayList)m_devTab[key];
                        if (tmpArray == null)
                        {
                            continue;//该方案中没有此设备
                        }
                        else
                        {
                            //传给设备
                            byte[] copyData = new byte[originalData.Length - 4];
                            System.Array.Copy(originalData, 4, copyData, 0, originalData.Length - 4);
                            //收到的数据转向op对应的dev
                            for (int i = 0; i < tmpArray.Count; i++)
                            {
                                SchemeDevice device = (SchemeDevice)tmpArray[i];
                                try
                                {
                                    // An exception from one device is swallowed, so the rest of
                                    // the list and the queue are still processed.
                                    device.ReceiveData(copyData);
                                }
                                catch
                                {
                                }
                            }
                        }

                    }//end-while(m_dataQueue.Count)
                }
            }
        }

        /// <summary>
        /// 调用sencond的deal函数,监控带有scheme的图元
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void devTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // This runs on a timer pool thread every second, visiting each registered map object
            // once even if several share one key; the lock keeps Stop from clearing the table
            // while it is enumerated.
            lock (m_tdevTab)
                foreach (SchemeDevice device in m_tdevTab.Values)
                    device.SecondDeal();
        }

        /// <summary>
        /// 创建方案
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CreateScheme(object sender, System.EventArgs e)
        {
            //创建方案窗口
            FormCreateScheme fmCreateScheme = new FormCreateScheme(true, 0, null);
            // Opens the dialog in create mode with no scheme number and no manager. Only an OK
            // result passes the entered name, relation and description on.
            fmCreateScheme.Owner = m_owner;
            if (fmCreateScheme.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                m_schemeMgr.CreateScheme(fmCreateScheme.schName, fmCreateScheme.schRelation, fmCreateScheme.schDesc);
            }
        }

        /// <summary>
        /// 删除方案
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelScheme(object sender, System.EventArgs e)
        {
            // A curSchemeNo of -1 means no scheme is selected; each handler that acts on the
            // selected scheme returns early on it.
            int schemeNo = m_schemeMgr.curSchemeNo;
            if (schemeNo == -1)
                return;
            m_schemeMgr.DelScheme(schemeNo);
        }

        /// <summary>
        /// 启动方案
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartScheme(object sender, System.EventArgs e)
        {
            int schemeNo = m_schemeMgr.curSchemeNo;
            if (schemeNo == -1)
                return;
            m_schemeMgr.StartScheme(schemeNo);
        }

        /// <summary>
        /// 停用方案
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StopScheme(object sender, System.EventArgs e)
        {
            int schemeNo = m_schemeMgr.curSchemeNo;
            if (schemeNo == -1)
                return;
            m_schemeMgr.StopScheme(schemeNo);
        }

        /// <summary>
        /// 编辑方案
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditScheme(object sender, System.EventArgs e)
        {
            int schemeNo = m_schemeMgr.curSchemeNo;
            if (schemeNo == -1)
                return;
            //创建方案窗口,Editer
            FormCreateScheme fmCreateScheme = new FormCreateScheme(false, schemeNo, m_schemeMgr);
            // Opens the dialog in edit mode with the selected number and the manager. Only OK
            // marks the scheme stopped in the form.
            fmCreateScheme.Owner = m_owner;
            if (fmCreateScheme.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                m_formScheme.ChangeStat(schemeNo, SchemeStat.SS_STOP);
        }


        /// <summary>
        /// 执行方案
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecScheme(object sender, System.EventArgs e)
        {
            int schemeNo = m_schemeMgr.curSchemeNo;
            if (schemeNo == -1)
                return;
            m_schemeMgr.ExecScheme(schemeNo);
        }

        /// <summary>
        /// 停止方案
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StopExecScheme(object sender, System.EventArgs e)
        {
            int schemeNo = m_schemeMgr.curSchemeNo;
            if (schemeNo == -1)
                return;
            m_schemeMgr.StopExecScheme(schemeNo);
        }

        /// <summary>
        /// 方案模拟
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SimulateScheme(object sender, System.EventArgs e)
        {
            int schemeNo = m_schemeMgr.curSchemeNo;
            if (schemeNo == -1)
                return;
            m_schemeMgr.SimulateScheme(schemeNo);
        }

        /// <summary>
        /// 方案模拟停止
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StopSimulateScheme(object sender, System.EventArgs e)
        {
            int schemeNo = m_schemeMgr.curSchemeNo;
            if (schemeNo == -1)
                return;
            m_schemeMgr.StopSimulate(schemeNo);
        }

        /// <summary>
        /// 显示方案
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowScheme(object sender, System.EventArgs e)
        {
            // Toggles the form's visibility; both the menu item and the toolbar button are bound
            // to this handler.
            if (m_formScheme.Visible)
                m_formScheme.Visible = false;
            else
                m_formScheme.Visible = true;
        }

        /// <summary>
        /// 方案管理菜单显示
        /// </summary>
        /// <param name="stat">方案运行控制类型</param>
        /// <returns></returns>
        public void Control(SchemeStat stat)
        {
            // The show item is enabled first for every privilege. Link and platform roles then set
            // the other items, and any other privilege leaves them as they were.
            EnableMTItem(cSchemeShowMenuID, 1, true);

            // For a link operator everything is disabled, then only the actions valid in the state
            // come back. For example, SS_STOP leaves start and simulate.
            if (m_role.privilege == PrivilegeType.cLink)
            {
                switch (stat)
                {
                    case SchemeStat.SS_STOP:
                        EnableAll(false);
                        EnableMTItem(cSchemeControlMenuID, 1, true);
                        EnableMTItem(cSchemeSimulateMenuID, 1, true);
                        break;
                    case SchemeStat.SS_START:
                        EnableAll(false);
                        EnableMTItem(cSchemeControlMenuID, 2, true);
                        EnableMTItem(cSchemeControlMenuID, 3, true);
                        break;
                    case SchemeStat.SS_RUNNING:
                        EnableAll(false);
                        EnableMTItem(cSchemeControlMenuID, 4, true);
                        break;
                    case SchemeStat.SS_SIMULATE:
                        EnableAll(false);
                        EnableMTItem(cSchemeControlMenuID, 4, true);
                        EnableMTItem(cSchemeSimulateMenuID, 2, true);
                        break;
                }
                // EnableAll(false) also disabled the show item, so it is turned back on here.
                EnableMTItem(cSchemeShowMenuID, 1, true);
            }

            // The platform role starts from all enabled and removes items. In SS_START, delete,
            // properties, start, terminate and both simulate items go off, leaving create,
            // stop-use and manual execute.
            if (m_role.privilege == PrivilegeType.cPlatform)
                switch (stat)
                {
                    case SchemeStat.SS_STOP:
                        EnableAll(true);
                        EnableMTItem(cSchemeControlMenuID, 2, false);
                        EnableMTItem(cSchemeControlMenuID, 3, false);
                        EnableMTItem(cSchemeControlMenuID, 4, false);
                        EnableMTItem(cSchemeSimulateMenuID, 2, false);
                        break;
                    case SchemeStat.SS_START:
                        EnableAll(true);
                        EnableMTItem(cSchemeEditMenuID, 2, false);//删除
                        EnableMTItem(cSchemeEditMenuID, 3, false);//属性
                        EnableMTItem(cSchemeControlMenuID, 1, false);
                        EnableMTItem(cSchemeControlMenuID, 4, false);
                        EnableMTItem(cSchemeSimulateMenuID, 1, false);
                        EnableMTItem(cSchemeSimulateMenuID, 2, false);
                        break;
                    case SchemeStat.SS_RUNNING:
                        EnableAll(true);
                        EnableMTItem(cSchemeEditMenuID, 2, false);
                        EnableMTItem(cSchemeEditMenuID, 3, false);
                        EnableMTItem(cSchemeControlMenuID, 1, false);
                        EnableMTItem(cSchemeControlMenuID, 2, false);
                        EnableMTItem(cSchemeControlMenuID, 3, false);
                        EnableMTItem(cSchemeSimulateMenuID, 1, false);
                        EnableMTItem(cSchemeSimulateMenuID, 2, false);
                        break;
                    case SchemeStat.SS_SIMULATE:
                        EnableAll(true);
                        EnableMTItem(cSchemeEditMenuID, 2, false);
                        EnableMTItem(cSchemeEditMenuID, 3, false);
                        EnableMTItem(cSchemeControlMenuID, 1, false);
                        EnableMTItem(cSchemeControlMenuID, 2, false);
                        EnableMTItem(cSchemeControlMenuID, 3, false);
                        EnableMTItem(cSchemeSimulateMenuID, 1, false);
                        break;
                }
        }

        /// <summary>
        /// 设置菜单项有效性
        /// </summary>
        /// <param name="mainCode">菜单项主编码</param>
        /// <param name="subCode">菜单项子编码</param>
        /// <param name="bEnable">菜单项有效标识</param>
        /// <returns>void</returns>
        private void EnableMTItem(int mainCode, int subCode, bool bEnable)
        {
            // Sub-code 0 addresses a whole top-level menu, as ShowMTAll and
            // ShowMenuToolbarByPrivilege use it; higher sub-codes address single items.
            iFrame.iControlMenuTool.SetMenuItem(mainCode, subCode, bEnable);
        }

        /// <summary>
        /// 显示工具条
        /// </summary>
        /// <param name="bEnabled">工具条有效标识</param>
        /// <returns>void</returns>
        private void ShowToolbar(bool bEnabled)
        {
            // Item 0 is the separator and item 1 the show button, both added in CreateToolbar.
            iFrame.iControlMenuTool.SetToolBar(cSchemeShowMenuID, 0, bEnabled);
            iFrame.iControlMenuTool.SetToolBar(cSchemeShowMenuID, 1, bEnabled);
        }

        /// <summary>
        /// 创建菜单
        /// </summary>
        /// <returns>void</returns>
        private void CreateMenu()
        {
            //编辑菜单
            iFrame.iControlMenuTool.AddMenuItem(cSchemeEditMenuID, 0, "方案编辑(&E)", System.Windows.Forms.Shortcut.None, null, null);
            // Sub-code 0 above is the top-level entry with no handler. Items 1 and up are the ones
            // Control and EnableAll switch, numbered as added here.
            iFrame.iControlMenuTool.AddMenuItem(cSchemeEditMenuID, 1, "创建方案", System.Windows.Forms.Shortcut.CtrlC, "createScheme", new System.EventHandler(CreateScheme));
            iFrame.iControlMenuTool.AddMenuItem(cSchemeEditMenuID, 2, "删除方案", System.Windows.Forms.Shortcut.CtrlD, "Delete", new System.EventHandler(DelScheme));
            iFrame.iControlMenuTool.AddMenuItem(cSchemeEditMenuID, 3, "方案属性", System.Windows.Forms.Shortcut.CtrlS, "editScheme", new System.EventHandler(EditScheme));

            //控制菜单
            iFrame.iControlMenuTool.AddMenuItem(cSchemeControlMenuID, 0, "方案控制(&C)", System.Windows.Forms.Shortcut.None, null, null);
            iFrame.iControlMenuTool.AddMenuItem(cSchemeControlMenuID, 1, "启动方案", System.Windows.Forms.Shortcut.CtrlB, "StartScheme", new System.EventHandler(StartScheme));
            iFrame.iControlMenuTool.AddMenuItem(cSchemeControlMenuID, 2, "停用方案", System.Windows.Forms.Shortcut.CtrlP, "StopScheme", new System.EventHandler(StopScheme));
            iFrame.iControlMenuTool.AddMenuItem(cSchemeControlMenuID, 3, "手动执行方案", System.Windows.Forms.Shortcut.CtrlA, "execScheme", new System.EventHandler(ExecScheme));
            iFrame.iControlMenuTool.AddMenuItem(cSchemeControlMenuID, 4, "终止方案执行", System.Windows.Forms.Shortcut.CtrlF, "stopExecScheme", new System.EventHandler(StopExecScheme));

            //调度菜单
            iFrame.iControlMenuTool.AddMenuItem(cSchemeSimulateMenuID, 0, "方案模拟(&M)", System.Windows.Forms.Shortcut.None, null, null);
            iFrame.iControlMenuTool.AddMenuItem(cSchemeSimulateMenuID, 1, "模拟方案", System.Windows.Forms.Shortcut.AltF3, "simulateScheme", new System.EventHandler(SimulateScheme));
            iFrame.iControlMenuTool.AddMenuItem(cSchemeSimulateMenuID, 2, "结束模拟", System.Windows.Forms.Shortcut.AltF5, "stopSimulateScheme", new System.EventHandler(StopSimulateScheme));

            //视图菜单
            iFrame.iControlMenuTool.AddMenuItem(cSchemeShowMenuID, 0, "方案显示(&T)", System.Windows.Forms.Shortcut.None, null, null);
            iFrame.iControlMenuTool.AddMenuItem(cSchemeShowMenuID, 1, "显示方案", System.Windows.Forms.Shortcut.F2, "showScheme", new System.EventHandler(ShowScheme));
        }

        /// <summary>
        /// 创建工具条
        /// </summary>
        /// <returns>void</returns>
        private void CreateToolbar()
        {
            // The separator and the button share the show menu's main code, which ShowToolbar uses
            // to toggle them together.
            iFrame.iControlMenuTool.AddToolBar(cSchemeShowMenuID, 0, null, System.Windows.Forms.ToolBarButtonStyle.Separator, null, null);
            iFrame.iControlMenuTool.AddToolBar(cSchemeShowMenuID, 1, "显示方案", System.Windows.Forms.ToolBarButtonStyle.PushButton, "showScheme", new System.EventHandler(ShowScheme));
        }

        /// <summary>
        /// 设置全部菜单有效性
        /// </summary>
        /// <param name="bEnable">有效标志</param>
        /// <returns>void</returns>
        private void EnableAll(bool bEnable)
        {
            // The ranges match the items added in CreateMenu: three edit, four control, two
            // simulate and one show item.
            for (int i = 1; i <= 3; i++)
                EnableMTItem(cSchemeEditMenuID, i, bEnable);
            for (int i = 1; i <= 4; i++)
                EnableMTItem(cSchemeControlMenuID, i, bEnable);
            for (int i = 1; i <= 2; i++)
                EnableMTItem(cSchemeSimulateMenuID, i, bEnable);
            EnableMTItem(cSchemeShowMenuID, 1, bEnable);
        }

        /// <summary>
        /// 菜单可见性设置
        /// </summary>
        /// <param name="bEnable">可见标志</param>
        /// <returns>void</returns>
        private void ShowMTAll(bool bEnable)
        {
            // Sub-code 0 toggles each whole top-level menu rather than single items.
            EnableMTItem(cSchemeEditMenuID, 0, bEnable);
            EnableMTItem(cSchemeControlMenuID, 0, bEnable);
            EnableMTItem(cSchemeSimulateMenuID, 0, bEnable);
            EnableMTItem(cSchemeShowMenuID, 0, bEnable);
        }

        /// <summary>
        /// 平台菜单可见性设置
        /// </summary>
        /// <returns>void</returns>
        private void ShowMenuToolbarByPrivilege()
        {
            // Advisor sees only the show menu, link adds control and simulate, and platform sees
            // all four. Any other value changes nothing.
            switch (m_role.privilege)
            {
                case PrivilegeType.cAdvisor:
                    iFrame.iControlMenuTool.SetMenuItem(cSchemeEditMenuID, 0, false);
                    iFrame.iControlMenuTool.SetMenuItem(cSchemeControlMenuID, 0, false);
                    iFrame.iControlMenuTool.SetMenuItem(cSchemeSimulateMenuID, 0, false);
                    iFrame.iControlMenuTool.SetMenuItem(cSchemeShowMenuID, 0, true);
                    break;
                case PrivilegeType.cLink:
                    iFrame.iControlMenuTool.SetMenuItem(cSchemeEditMenuID, 0, false);
                    iFrame.iControlMenuTool.SetMenuItem(cSchemeControlMenuID, 0, true);
                    iFrame.iControlMenuTool.SetMenuItem(cSchemeSimulateMenuID, 0, true);
                    iFrame.iControlMenuTool.SetMenuItem(cSchemeShowMenuID, 0, true);
                    break;
                case PrivilegeType.cPlatform:
                    iFrame.iControlMenuTool.SetMenuItem(cSchemeEditMenuID, 0, true);
                    iFrame.iControlMenuTool.SetMenuItem(cSchemeControlMenuID, 0, true);
                    iFrame.iControlMenuTool.SetMenuItem(cSchemeSimulateMenuID, 0, true);
                    iFrame.iControlMenuTool.SetMenuItem(cSchemeShowMenuID, 0, true);
                    break;
                default:
                    break;
            }
        }

    }
}
