/*
 * Keeps every scheme in memory, along with the scheme devices bound to map objects, and routes
 * user commands, device events and network messages to them. Initialize must run first: it builds
 * the device table, then loads the scheme, trigger and action tables from the database, in that
 * order, because triggers and actions attach to schemes and devices that already exist.
 * m_schemeDevTab is shared by reference with every Scheme created here. What each command does
 * depends on the role's privilege and on the target scheme's SchemeStat. Most commands that name
 * an unknown scheme number only fail a debug assertion and otherwise do nothing.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Data;
using System.Windows.Forms;
using Dalvelia.Monitor.Frame;

namespace Dalvelia.Monitor.AppScheme
{
    #region 接口定义
    /// <summary>
    /// 方案管理
    /// </summary>
    public enum SchemeStat
    {
        /// <summary>
        /// Statuses are stored in the database as these integer values (0 to 4 in this order), so
        /// reordering members changes how LoadScheme reads saved rows.
        /// </summary>
        SS_NONE,						// 未定义
        SS_STOP,						// 方案停用
        SS_START,						// 方案启用, 等待运行
        SS_RUNNING,					    // 方案正在运行
        SS_SIMULATE,					// 方案模拟状态
    }
    /// <summary>
    /// 触动关系: 1全与, 2全或
    /// </summary>
    public enum SchemeRelation
    {
        /// <summary>
        /// CreateScheme accepts a relation only in the range SRL_AND to SRL_OR, so these two values
        /// must stay adjacent and in this order.
        /// </summary>
        SRL_AND = 1,
        SRL_OR = 2,
    }
    public enum ExecType
    {
        ET_NONE,
		ET_REAL,						// 正式执行
		ET_SIMULATE,					// 模拟
        ET_HAND,						// 手动执行
    }
    public interface IFormScheme
    {
        Form ownerForm{ get; }
        void AddScheme(Scheme scheme);
        void DelScheme(int schemeNo);
        void ChangeStat(int schemeNo, SchemeStat stat);
        void AddTrigger(int schemeNo, int objID);
        void TriggerChanged(int schemeNo, int objID);
        void DelTrigger(int schemeNo, int objID);
        void AddAction(int schemeNo, int objID);
        void ActionChanged(int schemeNo, int objID);
        void DelAction(int schemeNo, int objID);
    }
    public interface ISchemeMgr
    {
        void CreateScheme(string name, int relate, string sDesc);
        void DelScheme(int schemeNo);
        void SaveScheme(int schemeNo);
        void SaveAllScheme();
        void StartScheme(int schemeNo);
        void StopScheme(int schemeNo);
        void ExecScheme(int schemeNo);
        void StopExecScheme(int schemeNo);
        void SimulateScheme(int schemeNo);
        void StopSimulate(int schemeNo);
        void First();
        bool Next();
        Scheme Current();
        void SetCurScheme(int schemeNo);
        Scheme GetScheme(int schemeNo);
        void SetIFormScheme(IFormScheme iFormScheme);
        void ControlDevScheme(int objID);
    }
    public interface IMenuControl
    {
        void Control(SchemeStat stat);
    }
    public interface ISchemeExec
    {
        //现场中已经存在所有的方案配置信息
        bool Execute();
        void StopExec();
        void AckExec(bool isEnable, byte[] data);
    }
    #endregion
    /// <summary>
    /// Also acts as the IAppScheme callback target for devices, which are handed this instance in
    /// InitDevObjects.
    /// </summary>
    public class SchemeMgr: IAppScheme, ISchemeMgr
    {
        private IFrame m_iFrame;
        private IFormScheme m_iFormScheme;
        /// <summary>
        /// Set by First and advanced by Next; it is null until First is called.
        /// </summary>
        private IDictionaryEnumerator m_iDicEnum;
        private Hashtable m_schemeTab = new Hashtable();
        private Scheme m_curScheme = null;
        private Role m_role = null;
        /// <summary>
        /// Keyed by map ObjectId; the same synchronized table is passed into every Scheme, so
        /// removing a device here also removes it for all schemes.
        /// </summary>
        private Hashtable m_schemeDevTab = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Highest scheme number seen so far; GenSchemeNo counts on from it.
        /// </summary>
        private int m_lastNo = 0;

        public SchemeMgr(IFrame iFrame, Role role)
        {
            Debug.Assert(role != null);
            m_iFrame = iFrame;
            m_role = role;
        }
        /// <summary>
        /// Returns -1 when no scheme is selected, for example after the current scheme is deleted.
        /// </summary>
        public int curSchemeNo
        {
            get
            {
                if (m_curScheme != null)
                    return m_curScheme.No;
                else
                    return -1;
            }
        }
        /// <summary>
        /// Returns false at once if there are no devices or the scheme table cannot be read.
        /// </summary>
        public bool Initialize()
        {
            bool retVal = true;

            if (!InitDevObjects())
                return false;
            if (!LoadScheme())
                return false;
            retVal = LoadTriggers();
            // LoadActions is evaluated before retVal, so actions still load when triggers failed;
            // the result is false if either failed.
            retVal = LoadActions() && retVal;
            return retVal;
        }
        public void UnInitialize()
        {
            // With a PVL_USER role, SaveAllScheme returns without saving, so the clear below
            // discards any unsaved changes.
            SaveAllScheme();
            m_schemeTab.Clear();
            m_schemeDevTab.Clear();
        }

        /// <summary>
        /// Returns false only when the map has no objects; an object whose application object
        /// cannot be fetched as a SchemeDevice is skipped without failing.
        /// </summary>
        private bool InitDevObjects()
        {
            ArrayList objArray = m_iFrame.iMap.GetObjects();
            if (objArray == null || objArray.Count == 0)
                return false;
            bool getValue = true;
            SchemeDevice iSchemeDev = null;
            for (int i = 0; i < objArray.Count; i++)
            {
                MapObject mObj = (MapObject)objArray[i];
                // Line elements never carry a scheme device.
                if (mObj.ElementStyle == (int)GIS.ElementStyle.ST_LINE)
                {
                    continue;
                }
                getValue = true;
                try
                {
                    iSchemeDev = (SchemeDevice)mObj.GetAppObject((int)CoreData.NAppID.AI_SCHEME);
                }
                catch
                {
                    getValue = false;
                }
                if (getValue)
                {
                    try
                    {
                        // Failures in Init or Start are swallowed, and the device is still
                        // registered below.
                        iSchemeDev.Init(this, m_iFrame.iShowEvent);
                    }
                    catch
                    {
                    }
                    try
                    {
                        iSchemeDev.Start();
                    }
                    catch
                    {
                    }
                    if (iSchemeDev != null)
                        m_schemeDevTab.Add(mObj.ObjectId, iSchemeDev);
                }
            }
            return true;
        }
        private void FreeDevObjects()
        {
            if (m_schemeDevTab.Count > 0)
                m_schemeDevTab.Clear();
        }
        private bool LoadScheme()
        {
            // Assumes a single load; a second call would hit duplicate keys in m_schemeTab.Add.
            Debug.Assert(m_schemeTab.Count == 0);
            string sqlText = "select * from 方案定义表";

            DataTable dt = m_iFrame.iDBEngine.GetDataTable(sqlText);
            if (dt == null)
                return false;

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Columns are read by position (number, name, relation, status, description) and
                // must hold int and string values, or the casts throw.
                int intNo = (int)dt.Rows[i][0];
                string strName = (string)dt.Rows[i][1];
                int iRelation = (int)dt.Rows[i][2];
                int iStat = (int)dt.Rows[i][3];
                string strDesc = (string)dt.Rows[i][4];
                Debug.Assert(iRelation == (int)SchemeRelation.SRL_OR || iRelation == (int)SchemeRelation.SRL_AND);
                switch (iRelation)
                {
                    case (int)SchemeRelation.SRL_OR:
                    case (int)SchemeRelation.SRL_AND:
                        break;
                    default:
                        // In release builds a row with a relation other than 1 or 2 is skipped
                        // silently, after the assertion above.
                        continue;
                }
                strName = strName.Trim();
                strDesc = strDesc.Trim();
                Debug.Assert(!m_schemeTab.Contains(intNo));
                Scheme scheme = new Scheme(intNo, strName, strDesc, m_iFrame, m_schemeDevTab);
                scheme.Relation = iRelation;
                switch (iStat)
                {
                    case (int)SchemeStat.SS_STOP:
                        scheme.Status = SchemeStat.SS_STOP;
                        break;
                    case (int)SchemeStat.SS_START:
                        scheme.Status = SchemeStat.SS_START;
                        break;
                    case (int)SchemeStat.SS_RUNNING:
                        scheme.Status = SchemeStat.SS_RUNNING;
                        break;
                    case (int)SchemeStat.SS_SIMULATE:
                        scheme.Status = SchemeStat.SS_SIMULATE;
                        break;
                    // Any other stored value, including SS_NONE (0), loads as stopped.
                    default:
                        scheme.Status = SchemeStat.SS_STOP;
                        break;
                }
                m_schemeTab.Add(intNo, scheme);
                // For rows numbered 3, 7 and 5, m_lastNo ends at 7, so the next created scheme
                // gets 8.
                if (intNo > m_lastNo)
                    m_lastNo = intNo;
            }
            return true;
        }
        private bool LoadTriggers()
        {
            string sqlText = "select * from 方案触动表";
            DataTable dt = m_iFrame.iDBEngine.GetDataTable(sqlText);
            if (dt == null)
                return false;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                int schemeNo = (int)dt.Rows[i][0];
                int iObjID = (int)dt.Rows[i][1];
                string strValue = (string)dt.Rows[i][2];
                string sDesc = (string)dt.Rows[i][3];
                // Rows for unknown scheme numbers are ignored.
                if (!m_schemeTab.Contains(schemeNo))
                {
                    continue;
                }
                Scheme scheme = (Scheme)m_schemeTab[schemeNo];
                strValue = strValue.Trim();
                // The trigger is added to the scheme even when its object has no registered
                // device; only the device configuration is skipped.
                scheme.AddTrigger(iObjID, strValue);

                if (!m_schemeDevTab.Contains(iObjID))
                    continue;

                SchemeDevice iSchemeDev = (SchemeDevice)m_schemeDevTab[iObjID];
                sDesc = sDesc.Trim();
                // Triggers pass 0 for both action type and action number, which sets their
                // configuration apart from action rows.
                iSchemeDev.SetSchemeCfg(schemeNo, 0, 0, sDesc);
            }
            return true;
        }
        private bool LoadActions()
        {
            string sqlText = "select * from 方案动作表";
            DataTable dt = m_iFrame.iDBEngine.GetDataTable(sqlText);
            if (dt == null)
                return false;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                int schemeNo = (int)dt.Rows[i][0];
                int iObjID = (int)dt.Rows[i][1];
                int iActType = (int)dt.Rows[i][2];
                int iActNo = (int)dt.Rows[i][3];
                string strValue = (string)dt.Rows[i][4];
                string sDesc = (string)dt.Rows[i][5];
                if (!m_schemeTab.Contains(schemeNo))
                {
                    continue;
                }
                Scheme scheme = (Scheme)m_schemeTab[schemeNo];
                strValue = strValue.Trim();
                scheme.AddAction(iObjID, iActType, iActNo, strValue);

                if (!m_schemeDevTab.Contains(iObjID))
                    continue;

                SchemeDevice iSchemeDev = (SchemeDevice)m_schemeDevTab[iObjID];
                sDesc = sDesc.Trim();
                iSchemeDev.SetSchemeCfg(schemeNo, iActType, iActNo, sDesc);
            }
            return true;
        }

        /// <summary>
        /// Forwarded whatever the scheme's status is, unlike FiniEvent.
        /// </summary>
        public void HasEvent(int schemeNo, int objID)
        {
            if (!m_schemeTab.Contains(schemeNo))
                Debug.Assert(false, "scheme not exist");
            else
            {
                Scheme scheme = (Scheme)m_schemeTab[schemeNo];
                scheme.HasEvent(objID);
            }
        }
        public void FiniEvent(int schemeNo, int objID)
        {
            if (!m_schemeTab.Contains(schemeNo))
                Debug.Assert(false, "scheme not exist");
            else
            {
                Scheme scheme = (Scheme)m_schemeTab[schemeNo];
                // Only a started scheme that is waiting to run handles the end of an event.
                if (scheme.Status == SchemeStat.SS_START)
                    scheme.FiniEvent(objID);
            }
        }
        //IAppScheme
        public void TriggerChanged(int schemeNo, TriggerArg eArg)
        {
            if (!m_schemeTab.Contains(schemeNo))
                Debug.Assert(false, "scheme not exist");
            else
            {
                Scheme scheme = (Scheme)m_schemeTab[schemeNo];
                // Editing is allowed only on a stopped scheme; debug builds assert, and release
                // builds ignore the change.
                Debug.Assert(scheme.Status == SchemeStat.SS_STOP);
                if (scheme.Status != SchemeStat.SS_STOP)
                    return;
                scheme.TriggerChanged(eArg);
            }
        }
        public void ActionsChanged(int schemeNo, ActionArg eArg)
        {
            if (!m_schemeTab.Contains(schemeNo))
                Debug.Assert(false, "scheme not exist");
            else
            {
                Scheme scheme = (Scheme)m_schemeTab[schemeNo];
                Debug.Assert(scheme.Status == SchemeStat.SS_STOP);
                if (scheme.Status != SchemeStat.SS_STOP)
                    return;
                scheme.ActionChanged(eArg);
            }
        }
        /// <summary>
        /// Prepends a 7-byte header: three fixed bytes, then type and code each as two big-endian
        /// bytes. For type 300 the bytes are 1 and 44. Only the low 16 bits of each value are kept.
        /// </summary>
        public void SendToFrame(int type, int code, byte[] sdata)
        {
            byte[] buf = new byte[sdata.Length + 7];
            int index = 0;
            buf[index++] = 0x03;
            buf[index++] = 0x00;
            buf[index++] = 0x02;
            buf[index++] = (byte)(type / 256);
            buf[index++] = (byte)(type % 256);
            buf[index++] = (byte)(code / 256);
            buf[index++] = (byte)(code % 256);
            Array.Copy(sdata, 0, buf, index, sdata.Length);
            m_iFrame.iMap.SendToFrame((int)NetDef.OTE_DEFINE, (int)NetDef.ODD_SCHEME, buf);
        }
        public void CreateScheme(string name, int relate, string sDesc)
        {
            // The range check below does the same test in release builds.
            Debug.Assert(relate == (int)SchemeRelation.SRL_OR || relate == (int)SchemeRelation.SRL_AND);
            // SetIFormScheme must have been called first, because m_iFormScheme is used at the end
            // of this method.
            Debug.Assert(m_iFormScheme != null);
            if (relate < (int)SchemeRelation.SRL_AND || relate > (int)SchemeRelation.SRL_OR)
                return;
            //权限判断
            if (m_role.privilege != (int)Frame.Privilege.PVL_ADMIN)
                return;
            int intNo = GenSchemeNo();
            Scheme scheme = new Scheme(intNo, name, sDesc, m_iFrame, m_schemeDevTab);
            scheme.Relation = relate;
            scheme.SetIFormScheme(m_iFormScheme);
            scheme.Status = SchemeStat.SS_STOP;
            // Saved before it goes into the table, and then selected as the current scheme.
            scheme.Save();
            m_schemeTab.Add(intNo, scheme);
            m_curScheme = scheme;
            m_iFormScheme.AddScheme(scheme);
        }
        /// <summary>
        /// Counts up from m_lastNo. Near the int limit it wraps to 0 and then skips numbers in use:
        /// if 0 and 1 exist after the wrap, the result is 2. The number 0 itself can be returned.
        /// </summary>
        private int GenSchemeNo()
        {
            m_lastNo++;
            if (m_lastNo >= 2147483600)
                m_lastNo = 0;
            while (m_schemeTab.Contains(m_lastNo))
                ++m_lastNo;
            return m_lastNo;
        }
        public void DelScheme(int schemeNo)
        {
            //权限判断
            if (m_role.privilege != (int)Frame.Privilege.PVL_ADMIN)
                return;
            if (!m_schemeTab.Contains(schemeNo))
                return;
            Scheme scheme = (Scheme)m_schemeTab[schemeNo];
            scheme.Delete();
            m_schemeTab.Remove(scheme.No);
            // Clears the selection so curSchemeNo and ControlDevScheme do not keep using a removed
            // scheme.
            if (m_curScheme == scheme)
                m_curScheme = null;
        }
        public void SaveScheme(int schemeNo)
        {
            //权限判断
            if (m_role.privilege == (int)Frame.Privilege.PVL_USER)
                return;
            if (!m_schemeTab.Contains(schemeNo))
                Debug.Assert(false, "保存不存在的方案");
            else
            {
                Scheme scheme = (Scheme)m_schemeTab[schemeNo];
                scheme.Save();
            }
        }
        public void SaveAllScheme()
        {
            //权限判断
            if (m_role.privilege == (int)Frame.Privilege.PVL_USER)
                return;
            foreach (Scheme scheme in m_schemeTab.Values)
            {
                scheme.Save();
            }
        }
        /// <summary>
        /// No privilege check is made here; the status assertion is debug-only, so Start is called
        /// whatever the status is.
        /// </summary>
        public void StartScheme(int schemeNo)
        {
            if (!m_schemeTab.Contains(schemeNo))
                Debug.Assert(false, "启动了不存在的方案");
            else
            {
                Scheme scheme = (Scheme)m_schemeTab[schemeNo];
                Debug.Assert(scheme.Status == SchemeStat.SS_STOP);
                scheme.Start();
            }
        }
        public void StopScheme(int schemeNo)
        {
            if (!m_schemeTab.Contains(schemeNo))
                Debug.Assert(false, "停用了不存在的方案");
            else
            {
                Scheme scheme = (Scheme)m_schemeTab[schemeNo];
                Debug.Assert(scheme.Status == SchemeStat.SS_START);
                scheme.Stop();
            }
        }
        /// <summary>
        /// The scheme runs as a manual execution (ET_HAND), which is allowed to engineers and
        /// administrators.
        /// </summary>
        public void ExecScheme(int schemeNo)
        {
            //权限判断
            if (m_role.privilege == (int)Frame.Privilege.PVL_USER)
                return;
            if (!m_schemeTab.Contains(schemeNo))
                Debug.Assert(false, "not exist scheme");
            else
            {
                Scheme scheme = (Scheme)m_schemeTab[schemeNo];
                Debug.Assert(scheme.Status == SchemeStat.SS_START);
                scheme.Execute(ExecType.ET_HAND);
            }
        }
        public void StopExecScheme(int schemeNo)
        {
            //权限判断
            if (m_role.privilege == (int)Frame.Privilege.PVL_USER)
                return;
            if (!m_schemeTab.Contains(schemeNo))
                Debug.Assert(false, "not exist scheme");
            else
            {
                Scheme scheme = (Scheme)m_schemeTab[schemeNo];
                Debug.Assert(scheme.Status == SchemeStat.SS_RUNNING);
                scheme.StopExec();
            }
        }
        public void SimulateScheme(int schemeNo)
        {
            //权限判断
            if (m_role.privilege == (int)Frame.Privilege.PVL_USER)
                return;
            if (!m_schemeTab.Contains(schemeNo))
                Debug.Assert(false, "not exist scheme");
            else
            {
                Scheme scheme = (Scheme)m_schemeTab[schemeNo];
                Debug.Assert(scheme.Status == SchemeStat.SS_STOP);
                scheme.StartSimulate();
            }
        }
        public void StopSimulate(int schemeNo)
        {
            //权限判断
            if (m_role.privilege == (int)Frame.Privilege.PVL_USER)
                return;
            if (!m_schemeTab.Contains(schemeNo))
                Debug.Assert(false, "not exist scheme");
            else
            {
                Scheme scheme = (Scheme)m_schemeTab[schemeNo];
                Debug.Assert(scheme.Status == SchemeStat.SS_SIMULATE);
                scheme.StopSimulate();
            }
        }

        /// <summary>
        /// Iteration protocol: call First, then Next, and read Current only after Next returns
        /// true. Creating or deleting a scheme during iteration invalidates the Hashtable
        /// enumerator, and the next Next throws.
        /// </summary>
        public void First()
        {
            m_iDicEnum = m_schemeTab.GetEnumerator();
            m_iDicEnum.Reset();
        }
        public bool Next()
        {
            return m_iDicEnum.MoveNext();
        }
        public Scheme Current()
        {
            return (Scheme)m_iDicEnum.Value;
        }
        public void SetCurScheme(int schemeNo)
        {
            if (!m_schemeTab.Contains(schemeNo))
                Debug.Assert(false, "scheme not exist");
            else
            {
                Scheme scheme = (Scheme)m_schemeTab[schemeNo];
                m_curScheme = scheme;
            }
        }
        /// <summary>
        /// Returns null for an unknown number, so callers must check the result.
        /// </summary>
        public Scheme GetScheme(int schemeNo)
        {
            if (!m_schemeTab.Contains(schemeNo))
            {
                Debug.Assert(false, "scheme not exist");
                return null;
            }
            else
                return (Scheme)m_schemeTab[schemeNo];
        }
        public void SetIFormScheme(IFormScheme iFormScheme)
        {
            Debug.Assert(iFormScheme != null);
            m_iFormScheme = iFormScheme;
        }

        /// <summary>
        /// Decides what a click on a device does from the privilege and the current scheme's
        /// status. Users only view; engineers view, or simulate while the scheme is in simulation;
        /// administrators may also edit while the scheme is stopped. Any other privilege does
        /// nothing. For example, an administrator with a stopped scheme calls SetScheme.
        /// </summary>
        public void ControlDevScheme(int objID)
        {
            if (!m_schemeDevTab.Contains(objID))
                return;
            // Without a selected scheme there is nothing to show or edit.
            if (m_curScheme == null)
                return;
            SchemeDevice iSchemeDev = (SchemeDevice)m_schemeDevTab[objID];
            switch (m_role.privilege)
            {
                case (int)Frame.Privilege.PVL_USER:
                    iSchemeDev.ShowSheme(m_curScheme.No);
                    break;
                case (int)Frame.Privilege.PVL_ENGINEER:
                    switch (m_curScheme.Status)
                    {
                        case SchemeStat.SS_STOP:
                        case SchemeStat.SS_START:
                        case SchemeStat.SS_RUNNING:
                            iSchemeDev.ShowSheme(m_curScheme.No);
                            break;
                        case SchemeStat.SS_SIMULATE:
                            iSchemeDev.SimulateExec();
                            break;
                    }
                    break;
                case (int)Frame.Privilege.PVL_ADMIN:
                    switch (m_curScheme.Status)
                    {
                        case SchemeStat.SS_STOP:
                            iSchemeDev.SetScheme(m_curScheme.No);
                            break;
                        case SchemeStat.SS_START:
                        case SchemeStat.SS_RUNNING:
                            iSchemeDev.ShowSheme(m_curScheme.No);
                            break;
                        case SchemeStat.SS_SIMULATE:
                            iSchemeDev.SimulateExec();
                            break;
                    }
                    break;
            }
        }

        //主框架控制导航条
        public void ShowDevWindow(object obj)
        {
            Debug.Assert(m_role != null);
            MapObject mapObj;
            try
            {
                // Any object that is not a MapObject is ignored.
                mapObj = (MapObject)obj;
            }
            catch
            {
                return;
            }

            ControlDevScheme(mapObj.ObjectId);
        }

        //IAppApChange消息处理
        public void RecvHandler(byte[] data)
        {
            // The first byte selects the message; only 0x02 is handled, and other messages are
            // ignored.
            int index = data[0];
            int iMsgOffset = 1;
            switch (index)
            {
                case 0x02:
                    // Bytes 1 to 4 hold the scheme number, low byte first: 05 00 00 00 gives 5.
                    // The message must be at least 10 bytes long.
                    int iSchemeNo = data[iMsgOffset++] | (data[iMsgOffset++] << 8) |
                                        (data[iMsgOffset++] << 16) |
                                        (data[iMsgOffset++] << 24);
                    if (!m_schemeTab.Contains(iSchemeNo))
                        return;
                    Scheme scheme = (Scheme)m_schemeTab[iSchemeNo];
                    byte[] sdata = new byte[9];
                    // The 9 bytes passed on start at offset 1, so they include the scheme number.
                    Array.Copy(data, 1, sdata, 0, 9);
                    // Messages for a scheme that is not running are dropped.
                    if (scheme.Status == SchemeStat.SS_RUNNING)
                        scheme.RecvHandler(sdata);
                    break;
            }
        }
    }
}
