/*
 * Runs one scheme's actions on two one-second timers. Execute sorts the actions into an automatic
 * list (execType 1) and a linked list (any other type) of object IDs and delays. It starts the
 * automatic timer at once and, if linked actions exist, sends a request through SendRequest.
 * AckExec handles only the first reply: a refusal finishes the run, and an acceptance starts the
 * linked timer. Each tick fires every action whose delay equals the tick count and removes it.
 * Subclasses supply the real work through SendRequest, ExecDevAction, StopExecFinish and
 * ExecFinished.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Diagnostics;
using Dalvelia.Monitor.Common;
using Dalvelia.Monitor.Frame;
using System.Timers;

namespace Dalvelia.Monitor.AppScheme
{
	/// <summary>
	/// 动作延迟时间
	/// </summary>
	public class ActionTime
	{
		public int objID;			// 图素编号
		public int espTime;			// 动作时间
		public ActionTime(int id, int time)
		{
			objID = id;
			espTime = time;
		}
	}
	public class SchemeExec : ISchemeExec
	{
		protected IFrame m_iFrame;
		protected Scheme m_curScheme = null;
		protected Hashtable m_devTab = null;
		protected IFormScheme m_iFormScheme = null;
		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread, so the tick handlers run
		/// apart from the thread that called Execute.
		/// </summary>
		private System.Timers.Timer autoTimer = new System.Timers.Timer();
		private System.Timers.Timer joinTimer = new System.Timers.Timer();
		/// <summary>
		/// The accepted reply, kept for ExecFinished when the linked timer completes.
		/// </summary>
		private byte[] m_recvData = null;
		private ArrayList m_actionAutoTimerList = new ArrayList();
		private ArrayList m_actionJoinTimerList = new ArrayList();
		/// <summary>
		/// Tick counter compared with each action's espTime; it is reset to 0 when its timer
		/// starts.
		/// </summary>
		private int m_autoCount = 0;
		private int m_joinCount = 0;
		/// <summary>
		/// True when there are no linked actions, so the automatic timer finishes the run itself.
		/// </summary>
		private bool m_isAllAuto = false;
		/// <summary>
		/// Set by the first AckExec after a request; later replies are ignored until the next
		/// request resets it.
		/// </summary>
		private bool m_isAck = false;

		/// <summary>
		/// 创建对象 
		/// </summary>
		/// <param name="scheme"> Scheme 对象   </param>
		/// <param name="iFrame">           应用平台 </param>
		/// <param name="iFormScheme">  方案管理器</param>
		/// <param name="devTab">       定义的所有设备列表</param>
		public SchemeExec(Scheme scheme, IFrame iFrame, IFormScheme iFormScheme, Hashtable devTab)
		{
			m_curScheme = scheme;
			m_iFrame  = iFrame;
			m_devTab = devTab;
			m_iFormScheme = iFormScheme;

			autoTimer.Elapsed += new System.Timers.ElapsedEventHandler(autoTimer_Elapsed);
			autoTimer.Interval = 1000; //1秒钟执行一次
			joinTimer.Elapsed += new System.Timers.ElapsedEventHandler(joinTimer_Elapsed);
			joinTimer.Interval = 1000;
		}
		/// <summary>
		/// 开始方案执行
		/// </summary>
		/// <returns></returns>
		public bool Execute()
		{
			bool isAllAuto = true;
			if(m_curScheme.Status == SchemeStat.SS_RUNNING)
				return false;
			// 将方案状态设为running
			m_curScheme.Status = SchemeStat.SS_RUNNING;
			m_iFormScheme.ChangeStat(m_curScheme.No, SchemeStat.SS_RUNNING);
			if(m_curScheme.actionTab.Count == 0)
			{
				SendRequest();
				m_isAck = false;
				ExecFinished(true, null);
				return true;
			}
			// 清空列表
			m_actionAutoTimerList.Clear();
			m_actionJoinTimerList.Clear();
			// 填充list
			IDictionaryEnumerator ide = m_curScheme.actionTab.GetEnumerator();
			ide.Reset();
			while(ide.MoveNext())
			{
				int iD = (int)ide.Key;
				ActionInfo actInfo = (ActionInfo)ide.Value;
				if( actInfo.execType == 1)		//自动执行
				{
					ActionTime timeInfo = new ActionTime(iD, actInfo.espTime);
					m_actionAutoTimerList.Add(timeInfo);
				}
				else							//联动执行
				{
					ActionTime timeInfo = new ActionTime(iD, actInfo.espTime);
					m_actionJoinTimerList.Add(timeInfo);
					isAllAuto = false;
				}
			}
			m_isAllAuto = isAllAuto;
			// 执行自动动作
			if( m_actionAutoTimerList.Count > 0)
				ExecAutoAction();
			// 执行联动动作
			if(!isAllAuto)
			{
				SendRequest();
				m_isAck = false;
			}

			return isAllAuto;
		}
		/// <summary>
		/// 强制停止联动
		/// </summary>
		public void StopExec()
		{
			if(m_curScheme.Status != SchemeStat.SS_RUNNING)
				return;
			if(autoTimer.Enabled)
				autoTimer.Stop();
			if(joinTimer.Enabled)
				joinTimer.Stop();
			StopExecFinish();
		}
		/// <summary>
		/// 联动时收到答复
		/// </summary>
		/// <param name="isEnable"></param>
		public void AckExec(bool isEnable, byte[] data)
		{
			if(m_curScheme.Status != SchemeStat.SS_RUNNING)
				return;
			if(!m_isAck)        //只有标志 m_isAck = false 时才处理这一方案的联动返回指令
				m_isAck = true;
			else
				return;
			if( !isEnable)
				ExecFinished(isEnable, data);
			else
			{
				m_recvData = data;
				ExecJoinAction();
			}
		}
		/// <summary>
		/// 执行方案中的每个动作
		/// </summary>
		/// <param name="objID"></param>
		protected virtual void ExecDevAction(int objID)
		{
		}
		/// <summary>
		/// 向下发送请求命令
		/// </summary>
		protected virtual void SendRequest()
		{
		}
		/// <summary>
		/// 停止执行过程调用的函数
		/// </summary>
		protected virtual void StopExecFinish()
		{
		}
		/// <summary>
		/// 方案执行完成
		/// </summary>
		/// <param name="isEnable"></param>
		/// <param name="data"></param>
		protected virtual void ExecFinished(bool isEnable, byte[] data)
		{
		}

		/// <summary>
		/// The time comes from DateTime.ToString, so its format follows the machine's culture
		/// settings.
		/// </summary>
		protected void WriteExecLog(int No, string optName)
		{
			string sql = "insert into 方案执行记录表(方案编号,日期时间,联动确认操作员) values (" +
				No.ToString()+ ",'" + DateTime.Now.ToString() + "','" + optName + "')";
			m_iFrame.iDBEngine.ExecSQL(sql);
		}
		/// <summary>
		/// The first Elapsed arrives one interval (1000 ms) after Start, so an action with delay 0
		/// runs about one second in.
		/// </summary>
		private void ExecAutoAction()
		{
			// 启动方案的自动设定
			autoTimer.Start();
			m_autoCount = 0;
		}

		private void ExecJoinAction()
		{
			// 启动方案的联动设定
			joinTimer.Start();
			m_joinCount = 0;
		}
	
		/// <summary>
		/// With delays 0 and 2, count 0 runs the first action, count 1 runs nothing, and count 2
		/// runs the second. On the next tick the list is empty, the timer stops, and the run
		/// finishes if every action was automatic. Matches are collected first and removed after
		/// the loop because an ArrayList cannot change during foreach.
		/// </summary>
		private void autoTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			Debug.WriteLine("-----autoTimer----");
			// 结束自动执行
			if(m_actionAutoTimerList.Count == 0)
			{
				autoTimer.Stop();
				if(m_isAllAuto)
					ExecFinished(true, null);
			}
			// 动作执行
			ArrayList tempArray = new ArrayList();
			foreach(ActionTime actTime in m_actionAutoTimerList)
			{
				if(actTime.espTime == m_autoCount)
				{
					// 动作执行
					ExecDevAction(actTime.objID);
					// 将该项从列表中删除
					tempArray.Add(actTime);
				}
			}
			foreach(ActionTime tmpObj in tempArray)
			{
				m_actionAutoTimerList.Remove(tmpObj);
			}
			m_autoCount ++;
		}

		/// <summary>
		/// 动作执行以及下发参数，并统计时间
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void joinTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			Debug.WriteLine("------joinTimer------");
			if(m_actionJoinTimerList.Count == 0)
			{
				joinTimer.Stop();
				ExecFinished(true, m_recvData);
			}			
			//数据下发
			ArrayList tempArray = new ArrayList();
			foreach(ActionTime actTime in m_actionJoinTimerList)
			{
				if(actTime.espTime == m_joinCount)
				{
					ExecDevAction(actTime.objID);
					tempArray.Add(actTime);
				}
			}

			foreach(ActionTime tmpObj in tempArray)
			{
				m_actionJoinTimerList.Remove(tmpObj);
			}
			m_joinCount ++;
		}
	}
}
