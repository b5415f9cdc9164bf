/*
 * Shows one scheme's name, description and its execType 2 actions, each as a delay in seconds and
 * a description, in a confirm dialog. Either button builds a 9-byte reply carrying the matching
 * flag, passes it to ISchemeExec.AckExec and closes the form.
 */
namespace Dalvelia.Monitor.AppScheme
{
	using System;
	using System.Windows.Forms;
	using Dalvelia.Monitor.Frame;

	/// <summary>
	/// 操作员确认方案的联动执行动作(执行类型2): 确认后执行, 取消则结束执行
	/// </summary>
	public class FormAck : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox tbDesc;
		private System.Windows.Forms.ListView lvActions;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		Scheme			m_scheme;
		ISchemeExec		m_iSchemeExec;

		public FormAck(Scheme scheme, IFrame iFrame, ISchemeExec iSchemeExec)
		{
			InitializeComponent();

			m_scheme = scheme;
			m_iSchemeExec = iSchemeExec;
			lblName.Text = scheme.Name;
			tbDesc.Text = scheme.Desc;
			foreach( ActionInfo act in scheme.actionTab.Values )
			{
				if( act.execType != 2 )
					continue;
				ListViewItem item = lvActions.Items.Add(act.espTime.ToString() + "秒");
				item.SubItems.Add(act.desc);
			}
		}
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.tbDesc = new System.Windows.Forms.TextBox();
			this.lvActions = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(8, 8);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(304, 16);
			// 
			// tbDesc
			// 
			this.tbDesc.Location = new System.Drawing.Point(8, 32);
			this.tbDesc.Multiline = true;
			this.tbDesc.Name = "tbDesc";
			this.tbDesc.ReadOnly = true;
			this.tbDesc.Size = new System.Drawing.Size(304, 48);
			this.tbDesc.TabIndex = 0;
			// 
			// lvActions
			// 
			this.lvActions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1,
																						this.columnHeader2});
			this.lvActions.FullRowSelect = true;
			this.lvActions.GridLines = true;
			this.lvActions.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvActions.Location = new System.Drawing.Point(8, 88);
			this.lvActions.Name = "lvActions";
			this.lvActions.Size = new System.Drawing.Size(304, 120);
			this.lvActions.TabIndex = 1;
			this.lvActions.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "延时";
			this.columnHeader1.Width = 60;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "动作描述";
			this.columnHeader2.Width = 240;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(152, 216);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "确认";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(236, 216);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "取消";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// FormAck
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(320, 248);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.lvActions,
																		  this.tbDesc,
																		  this.lblName});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormAck";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "方案执行确认";
			this.ResumeLayout(false);

		}
		/// <summary>
		/// 答复与现场答复格式相同: 4字节方案编号(低字节在前), 1字节确认标志, 4字节操作员编号
		/// </summary>
		private byte[] Reply(bool isEnable)
		{
			// Only the first five bytes are filled, so the last four stay zero. For scheme No 258
			// on a little-endian machine, confirming gives 02 01 00 00 01 followed by four zero
			// bytes.
			byte[] reply = new byte[9];
			Array.Copy(BitConverter.GetBytes(m_scheme.No), reply, 4);
			reply[4] = (byte)(isEnable ? 1 : 0);
			return reply;
		}
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The reply is handed over before the form closes.
			m_iSchemeExec.AckExec(true, Reply(true));
			Close();
		}
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Cancelling sends flag 0, which the class summary says ends the execution.
			m_iSchemeExec.AckExec(false, Reply(false));
			Close();
		}
	}
}
