/*
 * Live variant of the executor. Each action calls its device's ExecAction with the scheme number.
 * The request packs the scheme and its linked actions into a byte message for the frame, and
 * finishing logs the run and returns the scheme to started.
 */
using System;
using System.Collections;
using System.Text;
using Dalvelia.Monitor.Common;
using Dalvelia.Monitor.Frame;

namespace Dalvelia.Monitor.AppScheme
{
	public class SchemeRealExec : SchemeExec
	{

		public SchemeRealExec(Scheme scheme, IFrame iFrame, IFormScheme iFormScheme, Hashtable devTab)
			: base(scheme, iFrame, iFormScheme, devTab)
		{
		}

		/// <summary>
		/// 执行方案中的每个动作
		/// </summary>
		/// <param name="objID"></param>
		protected override void ExecDevAction(int objID)
		{
			try
			{
				SchemeDevice sDev = (SchemeDevice)m_devTab[objID];
				sDev.ExecAction(m_curScheme.No);
			}
			catch{};
		}
		/// <summary>
		/// 向下发送请求命令
		/// </summary>
		protected override void SendRequest()
		{
//ActionXXX.Data Format:
//
//4 bytes : 方案编号 (little edian)
//1 byte  : 方案名称长度
//L bytes  : 方案名称(unicode string)
//2 bytes  : 方案描述长度
//u bytes : 方案描述(unicode string)
//1 byte  : 数量<y> (option)
//-- repeated <y>
//1 byte  : 单个动作长度<x>
//x bytes : 动作中文描述(unicode)
//----
			int totalSend = 0;
			int actCount = 0;
			string desc = "";

			ArrayList dataList = new ArrayList();
			if(m_curScheme.actionTab.Count != 0)
			{
				IDictionaryEnumerator ide = m_curScheme.actionTab.GetEnumerator();
				ide.Reset();
				while(ide.MoveNext())
				{
					int iD = (int)ide.Key;
					ActionInfo actInfo = (ActionInfo)ide.Value;
					// 判断方案执行方式
					if( actInfo.execType == 2)//联动执行
					{
						actCount ++;
						desc = GetActionDesc(m_curScheme.No, iD);
						desc = "延时" + actInfo.espTime.ToString() + "秒," + desc;
						byte[] aData = Encoding.Unicode.GetBytes(desc);
						totalSend += aData.Length;
						dataList.Add(aData);
					}
				}
			}
			byte[] schemeNameData = Encoding.Unicode.GetBytes(m_curScheme.Name);
			byte[] defDescData = Encoding.Unicode.GetBytes(m_curScheme.Desc);
			// The fixed part is 4 number bytes, 1 name-length byte and 2 description-length bytes,
			// which makes 7. With actions, one count byte and one length byte per action are
			// added. With a 4-byte name, a 6-byte description and actions of 10 and 12 bytes, the
			// total is 22 + 8 + 4 + 6 + 2 = 42.
			if(totalSend == 0)
				totalSend += 7 + schemeNameData.Length + defDescData.Length;
			else
				totalSend += 8 + schemeNameData.Length + defDescData.Length + actCount;

			int sendIndex = 0;
			byte[] withoutHeadData = new byte[totalSend];
			// 方案编号
			int schemeNo = m_curScheme.No;
			// Little-endian, so number 258 gives 2, 1, 0, 0.
			withoutHeadData[0] = (byte)(schemeNo%256);
			withoutHeadData[1] = (byte)((schemeNo>>8)%256);
			withoutHeadData[2] = (byte)((schemeNo>>16)%256);
			withoutHeadData[3] = (byte)((schemeNo>>24)%256);
			// 方案名称
			
			withoutHeadData[4] = (byte)(schemeNameData.Length);
			Array.Copy(schemeNameData, 0, withoutHeadData,5, schemeNameData.Length);
			sendIndex = 5 + schemeNameData.Length;
			// 方案描述
			withoutHeadData[sendIndex ++ ] = (byte)(defDescData.Length%256);
			withoutHeadData[sendIndex ++ ] = (byte)(defDescData.Length/256);
			Array.Copy(defDescData, 0, withoutHeadData, sendIndex, defDescData.Length);
			// The offset moves past the description only when actions follow, because without them
			// the description is the last field.
			if(actCount != 0)
			{
				sendIndex += defDescData.Length;
				withoutHeadData[sendIndex ++ ] = (byte)actCount;
				// 动作描述
				foreach( byte[] aData in dataList)
				{
					withoutHeadData[sendIndex ++ ] = (byte)aData.Length;
					Array.Copy(aData, 0, withoutHeadData, sendIndex, aData.Length);
					sendIndex += aData.Length;
				}
			}
				{
					//发送命令
					byte[] totalData = new byte[totalSend+4];
					sendIndex = 0;
					totalData[sendIndex ++] = 3;
					totalData[sendIndex ++] = 0;
					totalData[sendIndex ++] = 1;
					totalData[sendIndex ++] = 1;
					// 将编号和动作描述拷入发送区
					Array.Copy( withoutHeadData, 0, totalData, sendIndex, totalSend);
					m_iFrame.iMap.SendToFrame(1, 2, totalData);
				}
		}

		/// <summary>
		/// Reads the description from the database rather than the in-memory ActionInfo. Returns an
		/// empty string for a null table, no row, or a value that is not a string, and trims
		/// spaces.
		/// </summary>
		protected string GetActionDesc(int No, int objID)
		{
			string desc = "";
			string sql = " select 动作描述 from 方案动作表 where 方案编号 = " + No.ToString()
				+ " and 图素ID = " + objID.ToString();
			System.Data.DataTable dt = m_iFrame.iDBEngine.GetDataTable(sql);
			if(dt == null)
				return desc;
			try
			{
				if(dt.Rows.Count > 0)
				{
					desc = (string)dt.Rows[0][0];
					desc = desc.Trim();
				}
			}
			catch{}
			return desc;
		}

		/// <summary>
		/// 停止执行过程调用的函数
		/// </summary>
		protected override void StopExecFinish()
		{
			//
			//撤销界面一端的动作指令，驱动图素恢复初始状态
			//
			m_curScheme.Status = SchemeStat.SS_START;
			if(m_iFormScheme != null)
				m_iFormScheme.ChangeStat(m_curScheme.No, SchemeStat.SS_START);
			// 将所有触动清除
			m_curScheme.ClearTriggerFlag();
			m_curScheme.ClearRepeatFlag();
		}

		/// <summary>
		/// 方案执行完成
		/// </summary>
		/// <param name="isEnable"></param>
		/// <param name="data"></param>
		protected override void ExecFinished(bool isEnable, byte[] data)
		{
			//
			//写执行记录， 界面刷新
			//
			if( data == null)
				WriteExecLog(m_curScheme.No, "");
			else
			{
				if( isEnable)
				{
					// 获得收到的操作员编号
					int optNo = data[5] | data[6]<<8 | data[7]<<16 | data[8]<<24;
					WriteExecLog(m_curScheme.No, Convert.ToString(optNo));
				}
				else
					WriteExecLog(m_curScheme.No, "0");
			}
			// 设置界面显示
			m_curScheme.Status = SchemeStat.SS_START;
			m_iFormScheme.ChangeStat(m_curScheme.No, SchemeStat.SS_START);
		}
	}
}
