// Stand-in for a device's scheme part (the platform's devices are not rebuilt): it keeps what it is
// told, reports the operator's changes and its alarms to the scheme application, and sends its
// action data to the field network.
using System.Collections;
using System.Windows.Forms;
using Dalvelia.Monitor.Common;

namespace Dalvelia.Monitor.Frame
{
    /// <summary>
    /// 设备在一个方案中的作用: actType 0 触动, 1 自动执行, 2 联动执行
    /// </summary>
    public class SchemePart
    {
        public int actType;
        public int espTime;
        public string desc;
        public string data;
        public SchemePart(int type, int esp, string des, string dat)
        {
            actType = type;
            espTime = esp;
            desc = des;
            data = dat;
        }
    }

    public class SchemeDevice
    {
        private int m_objID;
        private int m_devType;
        private int m_devCode;
        private string m_name;
        private IAppScheme m_iAppScheme = null;
        private IShowEvent m_iShowEvent = null;
        private string m_optNo = "";
        private int m_privilege = 0;
        private bool m_isStarted = false;
        private int m_seconds = 0;
        /// <summary>
        /// [key] = 方案编号, [value] = SchemePart
        /// </summary>
        private Hashtable m_partTab = Hashtable.Synchronized(new Hashtable());

        public SchemeDevice(int objID, int devType, int devCode, string name)
        {
            m_objID = objID;
            m_devType = devType;
            m_devCode = devCode;
            m_name = name;
        }
        public void Init(IAppScheme iAppScheme, IShowEvent iShowEvent)
        {
            m_iAppScheme = iAppScheme;
            m_iShowEvent = iShowEvent;
        }
        public void Start()
        {
            m_isStarted = true;
        }
        public void SetUserRight(string optNo, int privilege)
        {
            m_optNo = optNo;
            m_privilege = privilege;
        }
        /// <summary>
        /// 加载方案时设置设备在方案中的作用
        /// </summary>
        public void SetSchemeCfg(int schemeNo, int actType, int espTime, string data)
        {
            m_partTab[schemeNo] = new SchemePart(actType, espTime, "", data);
        }
        /// <summary>
        /// 配置设备在方案中的作用
        /// </summary>
        public void SetScheme(int schemeNo)
        {
            FormDevScheme dlg = new FormDevScheme(m_name, schemeNo, (SchemePart)m_partTab[schemeNo]);
            if (dlg.ShowDialog() == DialogResult.OK)
                ChangeScheme(schemeNo, dlg.part);
        }
        /// <summary>
        /// 确定配置: part为null时设备不再属于该方案; 触动与动作互换时先删除原来的, 再增加新的
        /// </summary>
        public void ChangeScheme(int schemeNo, SchemePart part)
        {
            SchemePart old = (SchemePart)m_partTab[schemeNo];
            if (old != null && (part == null || (old.actType == 0) != (part.actType == 0)))
            {
                Report(schemeNo, old, Optype.OT_DEL);
                m_partTab.Remove(schemeNo);
                old = null;
            }
            if (part == null)
                return;
            m_partTab[schemeNo] = part;
            Report(schemeNo, part, old == null ? Optype.OT_ADD : Optype.OT_MOD);
        }
        private void Report(int schemeNo, SchemePart part, Optype opt)
        {
            if (part.actType == 0)
                m_iAppScheme.TriggerChanged(schemeNo, new TriggerArg { opt = opt, objID = m_objID, desc = part.desc, data = part.data });
            else
                m_iAppScheme.ActionsChanged(schemeNo, new ActionArg { opt = opt, objID = m_objID, execType = part.actType,
                    espTime = part.espTime, desc = part.desc, data = part.data });
        }
        public void ShowSheme(int schemeNo)
        {
            SchemePart part = (SchemePart)m_partTab[schemeNo];
            string text = "不属于方案" + schemeNo;
            if (part != null && part.actType == 0)
                text = "方案" + schemeNo + "的触动, 数据: " + part.data;
            else if (part != null)
                text = "方案" + schemeNo + "的动作, 执行类型" + part.actType + ", 延时" + part.espTime + "秒, 数据: " + part.data;
            m_iShowEvent.ShowEvent(m_name + ": " + text + ", 已运行" + m_seconds + "秒");
        }
        public void DelScheme(int schemeNo)
        {
            m_partTab.Remove(schemeNo);
        }
        /// <summary>
        /// 设备数据: 第一个字节不为0是报警, 为0是报警恢复
        /// </summary>
        public void ReceiveData(byte[] data)
        {
            if (!m_isStarted || data.Length == 0)
                return;
            foreach (int schemeNo in TriggerSchemes())
            {
                if (data[0] != 0)
                    m_iAppScheme.HasEvent(schemeNo, m_objID);
                else
                    m_iAppScheme.FiniEvent(schemeNo, m_objID);
            }
        }
        public void SimulateExec()
        {
            foreach (int schemeNo in TriggerSchemes())
                m_iAppScheme.HasEvent(schemeNo, m_objID);
        }
        private ArrayList TriggerSchemes()
        {
            ArrayList schemes = new ArrayList();
            foreach (DictionaryEntry de in m_partTab)
            {
                if (((SchemePart)de.Value).actType == 0)
                    schemes.Add(de.Key);
            }
            return schemes;
        }
        public void ExecAction(int schemeNo)
        {
            SchemePart part = (SchemePart)m_partTab[schemeNo];
            m_iAppScheme.SendToFrame(m_devType, m_devCode, Hex.Parse(part.data));
            m_iShowEvent.ShowEvent(m_name + ": 执行方案" + schemeNo + "的动作");
        }
        public void SimulateAction(int schemeNo)
        {
            m_iShowEvent.ShowEvent(m_name + ": 模拟执行方案" + schemeNo + "的动作");
        }
        public void StopSimulateExec()
        {
            m_iShowEvent.ShowEvent(m_name + ": 结束模拟");
        }
        public void SecondDeal()
        {
            m_seconds++;
        }
    }
}
