/*
 * Holds one scheme's definition in memory: its number, name, trigger relation and status, plus
 * tables of triggers and actions keyed by object ID. It keeps that definition in step with the
 * definition, trigger and action tables in the database, and with the form through IFormScheme.
 * Start, Stop, StartSimulate and StopSimulate move the status between stopped, started and
 * simulating, and clear the trigger flags. HasEvent marks a trigger, and once the relation is met,
 * Execute builds an ISchemeExec that matches the status and runs it. Replies reach that executor
 * through RecvHandler, and StopExec or FiniEvent halt it. TriggerChanged and ActionChanged apply
 * add, modify and delete edits to memory, then the database, then the form.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using Dalvelia.Monitor.Common;
using Dalvelia.Monitor.Frame;
using System.Data;

namespace Dalvelia.Monitor.AppScheme
{
	/// <summary>
	/// Per-trigger flags. isTriggered is set by the first HasEvent for its object, and isRepeat by
	/// any later one while the object is still triggered. Both start false, and FiniEvent or the
	/// Clear methods reset them.
	/// </summary>
	public class TriggerInfo
	{
		public bool isTriggered;
		public bool isRepeat;
		public string desc;
		public TriggerInfo( string tDesc)
		{
			isRepeat = false;
			isTriggered = false;
			desc = tDesc;
		}
	}
	/// <summary>
	/// One action of a scheme. execType is asserted to be 1 or 2 when it is added, and espTime is
	/// compared against a once-per-second tick count in SchemeExec, so it acts as a delay in
	/// seconds.
	/// </summary>
	public class ActionInfo
	{
		public int execType;
		public int espTime;
		public string desc;
		public ActionInfo(int eType, int esp, string des)
		{
			execType = eType;
			espTime = esp;
			desc = des;
		}
	}

	public class Scheme
	{
		private int m_No;
		private string m_name;
		/// <summary>
		/// HasEvent compares this against SchemeRelation.SRL_AND and SRL_OR; any other value makes
		/// an event set its flag without executing anything.
		/// </summary>
		private int m_triggerRelation;
		private SchemeStat m_status;
		/// <summary>
		/// Keys are object IDs stored as boxed ints, and values are TriggerInfo; the same IDs index
		/// m_devTab to reach the matching SchemeDevice.
		/// </summary>
		private Hashtable m_triggerTab = new Hashtable();
		/// <summary>
		/// Keys are object IDs and values are ActionInfo; SchemeExec reads this table directly when
		/// it starts a run.
		/// </summary>
		private Hashtable m_actionTab = new Hashtable();
		private string m_defDesc;
		private IFrame   m_iFrame;
		private IFormScheme m_iFormScheme = null;
		/// <summary>
		/// Executor from the latest Execute call; it stays here after the run ends and is replaced
		/// on the next Execute.
		/// </summary>
		private ISchemeExec m_iSchemeExec = null;
		private Hashtable m_devTab = null;

		/// <summary>
		/// 方案编号
		/// </summary>
		public int No
		{
			get { return m_No; }
		}
		/// <summary>
		/// 方案名称
		/// </summary>
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}
		/// <summary>
		///  方案触动关系
		/// </summary>
		public int Relation
		{
			get { return m_triggerRelation; }
			set
			{
				// The check runs only in debug builds; release builds store any value.
				Debug.Assert(value >= 0 && value <= 2);
				m_triggerRelation = value;
			}
		}
		/// <summary>
		/// 方案描述
		/// </summary>
		public string Desc
		{
			get { return m_defDesc; }
			set { m_defDesc = value; }
		}
		/// <summary>
		///  方案状态
		/// </summary>
		public SchemeStat Status
		{
			get { return m_status; }
			set 
			{
				// Relies on SchemeStat ordering, with SS_NONE lowest and SS_SIMULATE highest; the
				// check runs only in debug builds.
				Debug.Assert(value >= SchemeStat.SS_NONE && value <= SchemeStat.SS_SIMULATE);
				m_status = value; 
			}
		}
		/// <summary>
		/// Returns the field itself, so executors and callers see and change the same entries this
		/// class uses.
		/// </summary>
		public Hashtable triggerTab
		{
			get { return m_triggerTab; }
		}
		public Hashtable actionTab
		{
			get { return m_actionTab;}
		}

		/// <summary>
		/// 读取数据库创建 scheme时的构造函数
		/// </summary>
		/// <param name="iFrame">应用平台</param>
		/// <param name="iFormScheme">主界面</param>
		/// <param name="devTab">配置文件中定义的所有设备列表</param>
		public Scheme(IFrame iFrame, IFormScheme iFormScheme, Hashtable devTab)
		{
			Debug.Assert(iFormScheme != null);
			Debug.Assert(devTab   != null);
			m_iFrame = iFrame;
			m_iFormScheme = iFormScheme;
			m_devTab = devTab;
		}
		/// <summary>
		/// 新增方案时的构造函数
		/// </summary>
		/// <param name="no"> 方案编号 </param>
		/// <param name="name"> 方案名称 </param>
		/// <param name="desc"> 方案描述 </param>
		/// <param name="iFrame"> 应用平台 </param>
		/// <param name="devTab"> 配置文件中定义的所有设备列表 </param>
		public Scheme( int no, string name, string desc, IFrame iFrame, Hashtable devTab )
		{
			m_No   = no;
			m_name = name;
			m_iFrame = iFrame;
			m_devTab = devTab;
			m_defDesc = desc;
		}
		/// <summary>
		/// 设置主界面，正常情况下该函数没用到，只有框架启动过程中才用，
		/// 因为主界面还未显示，先构造scheme对象，等主界面显示后再调用该函数
		/// </summary>
		/// <param name="iFormScheme">主界面</param>
		public void SetIFormScheme(IFormScheme iFormScheme)
		{
			m_iFormScheme = iFormScheme;
		}
		#region Execute Scheme
		/// <summary>
		/// Picks the executor from the current status and the requested type. Started with ET_REAL
		/// gives SchemeRealExec, and started with ET_HAND gives SchemeHandExec. Simulating gives
		/// SchemeSimulateExec whatever eType is, and every other combination returns null.
		/// </summary>
		private ISchemeExec MakeExecObj(ExecType eType)
		{
			ISchemeExec iExec = null;
			switch(Status)
			{
				case SchemeStat.SS_START:
					switch(eType)
					{
						case ExecType.ET_REAL:	//联动执行
							iExec = new SchemeRealExec(this, m_iFrame, m_iFormScheme, m_devTab);
							break;
						case ExecType.ET_HAND:	// 人工执行
							iExec = new SchemeHandExec(this, m_iFrame, m_iFormScheme, m_devTab);
							break;
					}
					break;
				case SchemeStat.SS_SIMULATE:	// 模拟执行
					iExec = new SchemeSimulateExec(this, m_iFrame, m_iFormScheme, m_devTab);
					break;
			}
			return iExec;
		}
		/// <summary>
		/// Each type runs only in its matching status: ET_REAL and ET_HAND need SS_START, and
		/// ET_SIMULATE needs SS_SIMULATE. A running scheme or an unknown type returns false.
		/// Returns true once the executor's Execute has been called, ignoring that call's own
		/// result.
		/// </summary>
		public bool Execute(ExecType eType)
		{
			// Writes the scheme's state to debug output; this has no other effect.
			Dump();
			if(Status == SchemeStat.SS_RUNNING)
				return false;
			switch(eType)
			{
				case ExecType.ET_REAL:
				case ExecType.ET_HAND:	// 人工执行
					if(Status != SchemeStat.SS_START)
						return false;
					break;
				case ExecType.ET_SIMULATE:	// 模拟执行
					if(Status != SchemeStat.SS_SIMULATE )
						return false;
					break;
				default:
					return false;
			}
			m_iSchemeExec = MakeExecObj(eType);
			Debug.Assert(m_iSchemeExec != null);
			m_iSchemeExec.Execute();

			return true;
		}
		/// <summary>
		/// 强制停止方案执行
		/// </summary>
		/// <returns></returns>
		public bool StopExec()
		{
			Dump();
			if(Status != SchemeStat.SS_RUNNING )
				return false;
			if(m_iSchemeExec == null)
				return false;
			m_iSchemeExec.StopExec();
			return true;
		}
		/// <summary>
		/// 收到的数据处理函数
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public bool RecvHandler( byte[] data)
		{
			Dump();
			if(Status != SchemeStat.SS_RUNNING)
				return false;
			if( m_iSchemeExec != null)
			{
				if(data[4] == 1)
					m_iSchemeExec.AckExec(true, data);
				else
					m_iSchemeExec.AckExec(false, data);
			}
			return true;
		}
		#endregion
		#region default operate
		/// <summary>
		/// Allowed only from SS_STOP. Flags are cleared before the status changes, so the first
		/// event after starting counts as a new trigger. The status is written to the database
		/// before the form is told.
		/// </summary>
		public bool Start()
		{
			Dump();
			if(Status != SchemeStat.SS_STOP)
			{
				MessageBox.Show("只能启动停用的方案");
				return false;
			}
			// 将所有触动清除
			ClearRepeatFlag();
			ClearTriggerFlag();
			// Assigned through the field, so the Status setter's assertion is not applied.
			m_status = SchemeStat.SS_START;
			UpdateStatToDB();
			m_iFormScheme.ChangeStat(No, Status);
			return true;
		}
		/// <summary>
		/// Allowed only from SS_START, so a running or simulating scheme is refused with a message
		/// box. Here the status is stored before the flags are cleared.
		/// </summary>
		public bool Stop()
		{
			Dump();
			if( Status != SchemeStat.SS_START)
			{
				MessageBox.Show("只能停用启动的方案");
				return false;
			}
			m_status = SchemeStat.SS_STOP;
			UpdateStatToDB();
			// 将所有触动清除
			ClearRepeatFlag();
			ClearTriggerFlag();
			m_iFormScheme.ChangeStat(No, Status);
			return true;
		}
		/// <summary>
		/// Unlike Start, this shows no message and does not write to the database, so the stored
		/// status stays as it was.
		/// </summary>
		public bool StartSimulate()
		{
			Dump();
			if(Status != SchemeStat.SS_STOP)
				return false;
			ClearRepeatFlag();
			ClearTriggerFlag();
			m_status = SchemeStat.SS_SIMULATE;
			m_iFormScheme.ChangeStat(No, SchemeStat.SS_SIMULATE);
			return true;
		}
		/// <summary>
		/// When running, it only stops the executor and leaves the status change to that executor.
		/// In any other status, it asks each action's device to stop its simulation, then sets
		/// SS_STOP, reports it and clears the flags.
		/// </summary>
		public void StopSimulate()
		{
			Dump();
			if(Status == SchemeStat.SS_RUNNING)
			{
				m_iSchemeExec.StopExec();
			}
			else
			{
				// 停止方案中的图素模拟执行
				foreach( int iD in actionTab.Keys)
				{
					// A missing device or a failed call is swallowed by the empty catch, so the
					// remaining devices are still stopped.
					try
					{
						SchemeDevice sDev = (SchemeDevice)m_devTab[iD];
						sDev.StopSimulateExec();
					}
					catch{}
				}
				m_status = SchemeStat.SS_STOP;
				m_iFormScheme.ChangeStat(No, SchemeStat.SS_STOP);
				// 将所有触动清除
				ClearRepeatFlag();
				ClearTriggerFlag();
			}
		}
		/// <summary>
		/// Updates the row when one exists for this number, and otherwise inserts all five columns
		/// in table order. Text goes through SqlText, numbers are written as they are, and status
		/// goes through StatusNum. Returns true unless the engine throws.
		/// </summary>
		public bool Save()
		{
			string sql = "";
			if(IsExistInDB())
			{
				sql = "Update 方案定义表 set 方案名称 = '" 
					      + SqlText(Name) + "',触动关系 = " + Relation.ToString() + ",方案状态 ="
						  + StatusNum().ToString() + ",默认动作描述 = '" + SqlText(Desc) + "' where 方案编号 = " + No.ToString();
			}
			else
			{
				sql = "insert into 方案定义表 values( " + No.ToString() + ",'" + SqlText(Name) + "'," + Relation.ToString() + "," 
					+ StatusNum().ToString() + ",'" + SqlText(Desc) + "')";
			}
			m_iFrame.iDBEngine.ExecSQL(sql);
			return true;
		}
		/// <summary>
		/// 将方案的当前状态写入数据库
		/// </summary>
		private void UpdateStatToDB()
		{
			string sql = "Update 方案定义表 set 方案状态 =" + StatusNum().ToString() + " where 方案编号 = " + No.ToString();
			m_iFrame.iDBEngine.ExecSQL(sql);
		}

		/// <summary>
		/// Every status whose value exceeds SS_START is stored as SS_START, which relies on
		/// SchemeStat's numeric order; lower values are stored unchanged.
		/// </summary>
		private int StatusNum()
		{
			int iSta = (int)Status;
			// 数据库中不会出现启动执行和停止执行状态，遇到这两种状态应该写成方案状态
			if(iSta > (int)SchemeStat.SS_START)
				iSta = (int)SchemeStat.SS_START;
			return iSta;
		}

		/// <summary>
		/// A null table from the engine counts as no row.
		/// </summary>
		private bool IsExistInDB()
		{
			string sql = " select * from 方案定义表 where 方案编号 = " + No.ToString();
			DataTable dt = m_iFrame.iDBEngine.GetDataTable(sql);
			if(dt == null)
				return false;
			return dt.Rows.Count > 0;
		}

		/// <summary>
		/// Removes only the definition row; Delete removes the trigger and action rows before
		/// calling this.
		/// </summary>
		private bool DelDB()
		{
			string sql = "delete from 方案定义表 where 方案编号 = " + No.ToString();
			m_iFrame.iDBEngine.ExecSQL(sql);
			return true;
		}

		/// <summary>
		/// 将文本中的单引号转义后用于 SQL 语句
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		private static string SqlText(string text)
		{
			if(text == null)
				return "";
			return text.Replace("'", "''");
		}
		#endregion

		#region operater interface
		/// <summary>
		/// 增加指定方案的触发事件
		/// </summary>
		/// <param name="objID"></param>
		/// <param name="desc"></param>
		public void AddTrigger(int objID, string desc)
		{
			if(m_triggerTab.Contains(objID))
			{
				Debug.Assert(false, "repeated Trigger");
				return;
			}
			TriggerInfo tInfo = new TriggerInfo(desc);
			m_triggerTab.Add(objID, tInfo);
		}
		/// <summary>
		/// 增加指定方案中的执行动作
		/// </summary>
		/// <param name="objID"></param>
		/// <param name="exectype"></param>
		/// <param name="esptime"></param>
		/// <param name="aDesc"></param>
		public void AddAction( int objID, int exectype, int esptime, string aDesc)
		{
			if(m_actionTab.Contains(objID))
			{
				Debug.Assert(false, "repeated Action");
				return;
			}
			Debug.Assert(exectype == 1 || exectype == 2);
			ActionInfo aInfo = new ActionInfo(exectype,esptime,aDesc);
			m_actionTab.Add(objID, aInfo);
		}
		/// <summary>
		/// 从列表中删除执行方案，停止方案变量运行或模拟，并判断各图素是否属于该方案，如果是
		/// 彻底删除各图素与方案的关系
		/// </summary>
		public void Delete()
		{
			if(Status != SchemeStat.SS_STOP)
			{
				MessageBox.Show("只能删除停用的方案");
				return;
			}
			DelAllTriggers();
			DelAllActions();
			DelDB();
			m_iFormScheme.DelScheme(No);
		}
		/// <summary>
		/// 删除所有方案触动
		/// </summary>
		private void DelAllTriggers()
		{
			foreach( int iD in m_triggerTab.Keys)
			{
				try
				{
					SchemeDevice sDev = (SchemeDevice)m_devTab[iD];
					sDev.DelScheme(No);
				}
				catch{}
				try
				{
					DelTriggerFromDB(No, iD);
				}
				catch{}
			}
			m_triggerTab.Clear();
		}
		/// <summary>
		/// 删除所有方案执行动作
		/// </summary>
		private void DelAllActions()
		{
			foreach( int iD in m_actionTab.Keys)
			{
				try
				{
					SchemeDevice sDev = (SchemeDevice)m_devTab[iD];
					sDev.DelScheme(No);
				}
				catch{}
				try
				{
					DelActionFromDB(No, iD);
				}
				catch{}
			}
			m_actionTab.Clear();
		}
		/// <summary>
		/// objID触发了方案
		/// </summary>
		/// <param name="objID"></param>
		public void HasEvent(int objID)
		{
			if( !m_triggerTab.Contains(objID))
			{
				Debug.Assert(false, "objID not in triggers");
				return;
			}
			if(Status != SchemeStat.SS_START && Status != SchemeStat.SS_SIMULATE)
			{
				return;
			}
			TriggerInfo trigInfo = (TriggerInfo)m_triggerTab[objID];
			if(trigInfo.isTriggered)
				trigInfo.isRepeat = true;
			if( trigInfo.isRepeat)
				return;
			trigInfo.isTriggered = true;
			switch( m_triggerRelation)
			{
				case (int)SchemeRelation.SRL_AND:	// and 关系
					bool bExec = true;
					foreach( TriggerInfo myInfo in m_triggerTab.Values)
					{
						if(myInfo.isTriggered == false)
						{
							bExec = false;
							break;
						}
					}
					if(bExec)
					{
						if(Status == SchemeStat.SS_START)	// 联动方案
							Execute(ExecType.ET_REAL);
						else								// 模拟方案
							Execute(ExecType.ET_SIMULATE);
					}
					break;
				case (int)SchemeRelation.SRL_OR:	// or 关系
					if(Status == SchemeStat.SS_START)	// 联动方案
						Execute(ExecType.ET_REAL);
					else								// 模拟方案
						Execute(ExecType.ET_SIMULATE);
					break;
			}
			Dump();
		}
		/// <summary>
		/// 触发取消
		/// </summary>
		/// <param name="objID"></param>
		public void FiniEvent(int objID)
		{
			if( !m_triggerTab.Contains(objID))
			{
				Debug.Assert(false, "objID not in triggers");
				return;
			}
			TriggerInfo trigInfo = (TriggerInfo)m_triggerTab[objID];
			// 如果是重复触动，直接恢复标志，方案执行不受影响
			if( trigInfo.isRepeat)
				trigInfo.isRepeat = false;
			// 如果已经触动，取消触动
			if( trigInfo.isTriggered)
				trigInfo.isTriggered = false;
			// 方案执行中，停止方案执行
			if(Status == SchemeStat.SS_RUNNING)
				m_iSchemeExec.StopExec();
		}

		/// <summary>
		/// 由方案图素控制模块根据参数不同，调用不同函数来实现增加、修改、删除触动处理
		/// </summary>
		/// <param name="eArg"></param>
		public void TriggerChanged(TriggerArg eArg)
		{
			switch(eArg.opt)
			{
				case Optype.OT_ADD:
				{
					if(!m_triggerTab.Contains(eArg.objID))
						m_triggerTab.Add(eArg.objID, new TriggerInfo(eArg.desc));
					else
						((TriggerInfo)m_triggerTab[eArg.objID]).desc = eArg.desc;
					UpdateTriggerDB(eArg);
					m_iFormScheme.AddTrigger(No, eArg.objID);
				}
					break;
				case Optype.OT_MOD:
				{
					if(!m_triggerTab.Contains(eArg.objID))
					{
						System.Diagnostics.Debug.Assert(false, "optype error");
						m_triggerTab.Add(eArg.objID, new TriggerInfo(eArg.desc));
					}
					TriggerInfo trigInfo = (TriggerInfo)m_triggerTab[eArg.objID];
					trigInfo.desc = eArg.desc;
					UpdateTriggerDB(eArg);
					m_iFormScheme.TriggerChanged(No, eArg.objID);
				}
					break;
				case Optype.OT_DEL:
				{
					if(m_triggerTab.Contains(eArg.objID))
						m_triggerTab.Remove(eArg.objID);
					DelTriggerFromDB(No, eArg.objID);
					m_iFormScheme.DelTrigger(No, eArg.objID);
				}
					break;
			}
		}
		/// <summary>
		/// 由方案图素控制模块根据参数不同，调用不同函数来实现增加、修改、删除动作处理
		/// </summary>
		/// <param name="eArg"></param>
		public void ActionChanged(ActionArg eArg)
		{
			switch(eArg.opt)
			{
				case Optype.OT_ADD:
				{
					System.Diagnostics.Debug.Assert(eArg.execType == 1 || eArg.execType == 2);
					// Like MOD, ADD on an existing action updates it in memory and in the database.
					if(!m_actionTab.Contains(eArg.objID))
						m_actionTab.Add(eArg.objID, new ActionInfo(eArg.execType, eArg.espTime, eArg.desc));
					else
					{
						ActionInfo actInfo = (ActionInfo)m_actionTab[eArg.objID];
						actInfo.espTime = eArg.espTime;
						actInfo.execType = eArg.execType;
						actInfo.desc = eArg.desc;
					}
					UpdateActionDB(eArg);
					m_iFormScheme.AddAction(No, eArg.objID);
				}
					break;
				case Optype.OT_MOD:
				{
					System.Diagnostics.Debug.Assert(eArg.execType == 1 || eArg.execType == 2);
					if(!m_actionTab.Contains(eArg.objID))
						m_actionTab.Add(eArg.objID, new ActionInfo(eArg.execType, eArg.espTime, eArg.desc));
					else
					{
						ActionInfo actInfo = (ActionInfo)m_actionTab[eArg.objID];
						actInfo.espTime = eArg.espTime;
						actInfo.execType = eArg.execType;
						actInfo.desc = eArg.desc;
					}
					UpdateActionDB(eArg);
					m_iFormScheme.ActionChanged(No, eArg.objID);
				}
					break;
				case Optype.OT_DEL:
				{
					if(m_actionTab.Contains(eArg.objID))
						m_actionTab.Remove(eArg.objID);
					DelActionFromDB(No, eArg.objID);
					m_iFormScheme.DelAction(No, eArg.objID);
				}
					break;
			}
		}
		/// <summary>
		/// 根据传入的参数更新或插入数据库记录
		/// </summary>
		/// <param name="eArg"></param>
		/// <returns></returns>
		private void UpdateTriggerDB(TriggerArg eArg)
		{
			string sql = "";
			if(IsTriggerInDB(eArg.objID))
			{
				sql = "update 方案触动表 set 触动描述 = '" + SqlText(eArg.desc) + "', 触动数据 = '" + SqlText(eArg.data) 
					+ "' where 方案编号 = " + No.ToString() + " and 图素ID = " + eArg.objID.ToString();
			}
			else
			{
				sql = "insert into 方案触动表 values( " + No.ToString() + "," + eArg.objID.ToString() + ",'" + SqlText(eArg.desc) 
					+ "','" + SqlText(eArg.data) + "')";
			}
			m_iFrame.iDBEngine.ExecSQL(sql);
		}

		/// <summary>
		/// The insert order is scheme number, object ID, execution type, delay, description, data;
		/// the update sets the same four fields.
		/// </summary>
		private void UpdateActionDB(ActionArg eArg)
		{
			string sql = "";
			if(IsActionInDB(eArg.objID))
			{
				sql = " update 方案动作表 set 执行类型 = " + eArg.execType.ToString() + ",动作延时 = " + eArg.espTime.ToString()
					+ ", 动作描述 = '" + SqlText(eArg.desc) + "',动作数据 = '"
					+ SqlText(eArg.data) + "' where 方案编号 = " + No.ToString() + " and 图素ID = " + eArg.objID.ToString();
			}
			else
			{
				sql = " insert into 方案动作表 values( " + No.ToString() + "," 
					+ eArg.objID.ToString() + "," + eArg.execType.ToString() + "," 
					+ eArg.espTime.ToString() + ",'" + SqlText(eArg.desc) + "','" + 
					SqlText(eArg.data) + "')";
			}
			m_iFrame.iDBEngine.ExecSQL(sql);
		}

		/// <summary>
		/// 检查指定的图素是否触动了方案
		/// </summary>
		/// <param name="objID"></param>
		/// <returns></returns>
		private bool IsTriggerInDB(int objID)
		{
			string sql = "select * from 方案触动表 where 方案编号 = " + No.ToString() + " and 图素ID = " 
						+ objID.ToString();
			DataTable dt = m_iFrame.iDBEngine.GetDataTable(sql);
			if(dt == null)
				return false;
			return dt.Rows.Count > 0;
		}
		/// <summary>
		/// 指定的方案动作图素是否存在于方案动作中
		/// </summary>
		/// <param name="objID"></param>
		/// <returns></returns>
		private bool IsActionInDB( int objID)
		{
			string sql = "select * from 方案动作表 where 方案编号 = " + No.ToString() + " and 图素ID = " 
				+ objID.ToString();
			DataTable dt = m_iFrame.iDBEngine.GetDataTable(sql);
			if(dt == null)
				return false;
			return dt.Rows.Count > 0;
		}

		/// <summary>
		/// Matches on both scheme number and object ID, so rows of other schemes for the same
		/// object stay.
		/// </summary>
		private void DelTriggerFromDB( int sNo, int objID)
		{
			string sql = "delete from 方案触动表 where 方案编号 = " + sNo.ToString()
				+ " and 图素ID = " + objID.ToString();
			m_iFrame.iDBEngine.ExecSQL(sql);
		}

		private void DelActionFromDB( int sNo, int objID)
		{
			string sql = "delete from 方案动作表 where 方案编号 = " + sNo.ToString()
				+ " and 图素ID = " + objID.ToString();
			m_iFrame.iDBEngine.ExecSQL(sql);
		}

		#endregion
		#region for inside
		/// <summary>
		/// Public so that executors can reset flags after a run, as SchemeRealExec.StopExecFinish
		/// does.
		/// </summary>
		public void ClearTriggerFlag()
		{
			foreach( TriggerInfo trigInfo in triggerTab.Values)
				trigInfo.isTriggered = false;
		}
		public void ClearRepeatFlag()
		{
			foreach( TriggerInfo trigInfo in triggerTab.Values)
				trigInfo.isRepeat = false;
		}
		/// <summary>
		/// Debug.WriteLine compiles only with DEBUG defined, so in release builds this does
		/// nothing.
		/// </summary>
		private void Dump()
		{
			Debug.WriteLine("schemeNo: = " + No.ToString());
			Debug.WriteLine(" status : = " + Status.ToString());
			Debug.WriteLine("relation: = " + Relation.ToString());
			Debug.WriteLine("desc : = " + this.Desc);
			IDictionaryEnumerator tabEnu =	triggerTab.GetEnumerator();
			Debug.WriteLine("触动列表－－－－－－－－－－－");
			tabEnu.Reset();
			while(tabEnu.MoveNext())
			{	
				int objID = (int)tabEnu.Key;
				TriggerInfo trig = (TriggerInfo)tabEnu.Value;
				Debug.WriteLine("objID = :" + objID.ToString() + "; isRepeat = " + trig.isRepeat.ToString()
								+ ";isTriggered = " + trig.isTriggered.ToString() + "; desc = " + trig.desc);
			}
			tabEnu = actionTab.GetEnumerator();
			tabEnu.Reset();
			while(tabEnu.MoveNext())
			{
				int objID = (int)tabEnu.Key;
				ActionInfo act = (ActionInfo)tabEnu.Value;
				Debug.WriteLine("objID = " + objID.ToString() + "; extype = " + act.execType
								+ ";esptime = " + act.espTime + "; desc = " + act.desc);
			}
		}
		#endregion
	}
}
