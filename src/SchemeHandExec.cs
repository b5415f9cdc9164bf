/*
 * Runs a scheme by hand on top of SchemeExec by filling in its overrides. It executes a device's
 * action through the SchemeDevice found by object ID and asks the operator to confirm with a
 * FormAck. After a stop or a finish, it sets the scheme back to SS_START and tells the scheme
 * form. The operator's answer returns through AckExec, because this object is handed to FormAck as
 * its ISchemeExec.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Dalvelia.Monitor.Frame;

namespace Dalvelia.Monitor.AppScheme
{
    //手动执行
    public class SchemeHandExec : SchemeExec
    {
        /// <summary>
        /// The confirmation form currently in use, or null when there is none. Only StopExecFinish
        /// clears it.
        /// </summary>
        private FormAck m_ackForm = null;
        public SchemeHandExec(Scheme scheme,
                                IFrame iFrame,
                                IFormScheme iFormScheme,
                                Hashtable devTab)
            : base(scheme, iFrame, iFormScheme, devTab)
        {
        }
        protected override void ExecDevAction(int objID)
        {
            // Any failure is ignored here. This includes an objID missing from m_devTab, where the
            // cast gives null and the call then throws.
            try
            {
                SchemeDevice iSchemeDev = (SchemeDevice)m_devTab[objID];
                iSchemeDev.ExecAction(m_curScheme.No);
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
            m_ackForm = new FormAck(m_curScheme, m_iFrame, this);
            // Owning the dialog by the scheme form's owner keeps it above that window.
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
            m_curScheme.Status = SchemeStat.SS_START;
            m_iFormScheme.ChangeStat(m_curScheme.No, SchemeStat.SS_START);
        }
        protected override void ExecFinished(bool isEnable, byte[] data)
        {
            // Null data writes an empty log text; otherwise isEnable picks between the two log
            // texts.
            if (data == null)
                WriteExecLog(m_curScheme.No, "");
            else if (isEnable)
                WriteExecLog(m_curScheme.No, "手动执行");
            else
                WriteExecLog(m_curScheme.No, "手动执行终止");
            m_curScheme.Status = SchemeStat.SS_START;
            m_iFormScheme.ChangeStat(m_curScheme.No, SchemeStat.SS_START);
        }
    }
}
