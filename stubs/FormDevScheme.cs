// Part of the platform stand-in: the device's small dialog that sets its part in one scheme (a
// trigger, an action, or nothing). The platform's own device windows are not rebuilt.
using System.Windows.Forms;

namespace Dalvelia.Monitor.Frame
{
	public class FormDevScheme : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cbPart;
		private System.Windows.Forms.ComboBox cbExecType;
		private System.Windows.Forms.TextBox tbEspTime;
		private System.Windows.Forms.TextBox tbDesc;
		private System.Windows.Forms.TextBox tbData;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public FormDevScheme(string devName, int schemeNo, SchemePart part)
		{
			InitializeComponent();
			this.Text = devName + " - 方案" + schemeNo.ToString();
			cbPart.SelectedIndex = 0;
			cbExecType.SelectedIndex = 0;
			if (part != null)
			{
				cbPart.SelectedIndex = part.actType == 0 ? 1 : 2;
				if (part.actType != 0)
					cbExecType.SelectedIndex = part.actType - 1;
				tbEspTime.Text = part.espTime.ToString();
				tbDesc.Text = part.desc;
				tbData.Text = part.data;
			}
		}
		/// <summary>
		/// 选定的作用, 不属于方案时为null
		/// </summary>
		public SchemePart part
		{
			get
			{
				switch (cbPart.SelectedIndex)
				{
					case 1:
						return new SchemePart(0, 0, tbDesc.Text, tbData.Text);
					case 2:
						// 延时为从0起的整秒数, 无法识别时为0
						uint espTime;
						uint.TryParse(tbEspTime.Text, out espTime);
						return new SchemePart(cbExecType.SelectedIndex + 1, (int)espTime, tbDesc.Text, tbData.Text);
					default:
						return null;
				}
			}
		}
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.cbPart = new System.Windows.Forms.ComboBox();
			this.cbExecType = new System.Windows.Forms.ComboBox();
			this.tbEspTime = new System.Windows.Forms.TextBox();
			this.tbDesc = new System.Windows.Forms.TextBox();
			this.tbData = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.Text = "方案中作为";
			// 
			// cbPart
			// 
			this.cbPart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPart.Items.AddRange(new object[] {
														"不属于方案",
														"触动",
														"动作"});
			this.cbPart.Location = new System.Drawing.Point(88, 8);
			this.cbPart.Name = "cbPart";
			this.cbPart.Size = new System.Drawing.Size(184, 20);
			this.cbPart.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 16);
			this.label2.Text = "执行类型";
			// 
			// cbExecType
			// 
			this.cbExecType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbExecType.Items.AddRange(new object[] {
															"自动执行",
															"联动执行"});
			this.cbExecType.Location = new System.Drawing.Point(88, 36);
			this.cbExecType.Name = "cbExecType";
			this.cbExecType.Size = new System.Drawing.Size(184, 20);
			this.cbExecType.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 68);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 16);
			this.label3.Text = "延时(秒)";
			// 
			// tbEspTime
			// 
			this.tbEspTime.Location = new System.Drawing.Point(88, 64);
			this.tbEspTime.Name = "tbEspTime";
			this.tbEspTime.Size = new System.Drawing.Size(184, 21);
			this.tbEspTime.TabIndex = 2;
			this.tbEspTime.Text = "0";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 96);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(72, 16);
			this.label4.Text = "描述";
			// 
			// tbDesc
			// 
			this.tbDesc.Location = new System.Drawing.Point(88, 92);
			this.tbDesc.Name = "tbDesc";
			this.tbDesc.Size = new System.Drawing.Size(184, 21);
			this.tbDesc.TabIndex = 3;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 124);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(72, 16);
			this.label5.Text = "数据";
			// 
			// tbData
			// 
			this.tbData.Location = new System.Drawing.Point(88, 120);
			this.tbData.Name = "tbData";
			this.tbData.Size = new System.Drawing.Size(184, 21);
			this.tbData.TabIndex = 4;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(112, 152);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "确定";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(196, 152);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "取消";
			// 
			// FormDevScheme
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(280, 184);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.tbData,
																		  this.label5,
																		  this.tbDesc,
																		  this.label4,
																		  this.tbEspTime,
																		  this.label3,
																		  this.cbExecType,
																		  this.label2,
																		  this.cbPart,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormDevScheme";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);

		}
	}
}
