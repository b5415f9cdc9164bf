/*
 * Runs a scheme in simulation mode. It sends each device action to SimulateAction, opens one
 * acknowledgement window owned by the scheme form, and on stop closes that window, calls
 * StopSimulateExec on every device in the scheme's action table, and returns the status to
 * SS_SIMULATE.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Dalvelia.Monitor.Frame;

namespace Dalvelia.Monitor.AppScheme
{
    //模拟执行
    public class SchemeSimulateExec : SchemeExec
    {
        private FormAck m_ackForm = null;
        public SchemeSimulateExec(Scheme scheme,
                                    IFrame iFrame,
                                    IFormScheme iFormScheme,
                                    Hashtable devTab)
            : base(scheme, iFrame, iFormScheme, devTab)
        {
        }
        protected override void ExecDevAction(int objID)
        {
            // An object id with no registered device makes the call throw, and that exception is
            // swallowed, so the action is skipped.
            try
            {
                SchemeDevice iSchemeDev = (SchemeDevice)m_devTab[objID];
                iSchemeDev.SimulateAction(m_curScheme.No);
            }
            catch
            {
            }
        }

        protected override void SendRequest()
        {
            //已经确认过，并且执行成功
            if (m_ackForm != null)
                return;
            // Only one window exists at a time; it is closed and cleared in StopExecFinish.
            m_ackForm = new FormAck(m_curScheme, m_iFrame, this);
            m_ackForm.Owner = m_iFormScheme.ownerForm;
            m_ackForm.Show();
        }
        protected override void StopExecFinish()
        {
            if (m_ackForm != null)
            {
                m_ackForm.Close();
                m_ackForm.Dispose();
                m_ackForm = null;
            }
            SchemeDevice iSchemeDev;
            IEnumerator iDictEnum = m_curScheme.actionTab.Keys.GetEnumerator();
            Int32 objID;
            while (iDictEnum.MoveNext())
            {
                objID = (Int32)(iDictEnum.Current);
                try
                {
                    iSchemeDev = (SchemeDevice)m_devTab[objID];
                    iSchemeDev.StopSimulateExec();
                }
                catch
                {
                }
            }
            m_curScheme.Status = SchemeStat.SS_SIMULATE;
            m_iFormScheme.ChangeStat(m_curScheme.No, SchemeStat.SS_SIMULATE);
        }
        protected override void ExecFinished(bool isEnable, byte[] data)
        {
            // After execution ends, the scheme stays in simulation mode rather than stopping.
            m_curScheme.Status = SchemeStat.SS_SIMULATE;
            m_iFormScheme.ChangeStat(m_curScheme.No, SchemeStat.SS_SIMULATE);
        }
    }
}
