// Stand-in for the monitoring platform's frame API (a plain replacement, not the platform itself):
// only the types and members that the 方案 application calls.
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace Dalvelia.Monitor.Frame
{
    /// <summary>
    /// 平台接口
    /// </summary>
    public interface IFrame
    {
        IMap iMap { get; }
        IDBEngine iDBEngine { get; }
        IShowEvent iShowEvent { get; }
        IControlMenuTool iControlMenuTool { get; }
    }
    /// <summary>
    /// 地图与现场网络
    /// </summary>
    public interface IMap
    {
        ArrayList GetObjects();
        void SendToFrame(int type, int code, byte[] data);
        void GoToMapLayerByID(int objID);
        void SetEditerStatus(bool isEdit);
        void CreateMoveTool();
        void ShowMap(bool isShow);
    }
    /// <summary>
    /// 数据库引擎
    /// </summary>
    public interface IDBEngine
    {
        void ExecSQL(string sql);
        DataTable GetDataTable(string sql);
    }
    /// <summary>
    /// 事件显示
    /// </summary>
    public interface IShowEvent
    {
        void ShowEvent(string text);
    }
    /// <summary>
    /// 菜单与工具条
    /// </summary>
    public interface IControlMenuTool
    {
        void AddMenuItem(int mainCode, int subCode, string text, Shortcut shortcut, string name, System.EventHandler handler);
        void SetMenuItem(int mainCode, int subCode, bool bEnable);
        void AddToolBar(int mainCode, int subCode, string text, ToolBarButtonStyle style, string name, System.EventHandler handler);
        void SetToolBar(int mainCode, int subCode, bool bShow);
    }
    /// <summary>
    /// 设备通知方案应用的接口
    /// </summary>
    public interface IAppScheme
    {
        void HasEvent(int schemeNo, int objID);
        void FiniEvent(int schemeNo, int objID);
        void TriggerChanged(int schemeNo, TriggerArg eArg);
        void ActionsChanged(int schemeNo, ActionArg eArg);
        void SendToFrame(int type, int code, byte[] data);
    }
    /// <summary>
    /// 平台加载的应用
    /// </summary>
    public abstract class AppObject
    {
        protected int m_appObjID;
        protected Form m_owner;
        private IFrame m_iFrame;

        public IFrame iFrame
        {
            get { return m_iFrame; }
        }
        public virtual void Init(IFrame iFrame, Form owner)
        {
            m_iFrame = iFrame;
            m_owner = owner;
        }
        public abstract void SetUserRight(string user, string name, int right);
        public abstract bool Start();
        public abstract void Stop();
        public abstract bool Active();
        public abstract void DeActive();
        public abstract void SetReceiveData(int socketId, byte[] data);
        public abstract void ShowWindow(object obj);
    }
    public class AppObjID
    {
        public const int cAOI_Scheme = 5;
    }
    /// <summary>
    /// 平台自身的菜单编码(与方案应用的20至23不同)
    /// </summary>
    public class AppType
    {
        public const int cAppSystem = 1;
        public const int cAppDefine = 2;
        public const int cAppScheme = 5;
    }
    public class ElementStyle
    {
        /// <summary>
        /// 元件(不是图上的实例)
        /// </summary>
        public const int cIsElement = 0;
    }
    public enum Privilege
    {
        PVL_USER = 1,
        PVL_ENGINEER = 2,
        PVL_ADMIN = 3,
    }
    public enum NetDef
    {
        OTE_DEFINE = 3,
        ODD_SCHEME = 2,
    }
    public class TriggerArg
    {
        public Common.Optype opt;
        public int objID;
        public string desc;
        public string data;
    }
    public class ActionArg
    {
        public Common.Optype opt;
        public int objID;
        public int execType;
        public int espTime;
        public string desc;
        public string data;
    }
}

namespace Dalvelia.Monitor.Common
{
    public enum Optype
    {
        OT_ADD,
        OT_MOD,
        OT_DEL,
    }
}

namespace Dalvelia.Monitor.GIS
{
    public enum ElementStyle
    {
        ST_LINE = 2,
    }
}

namespace Dalvelia.Monitor.CoreData
{
    public enum NAppID
    {
        AI_SCHEME = Frame.AppObjID.cAOI_Scheme,
    }
}
