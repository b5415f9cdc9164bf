/*
 * Dialog for a scheme's name, trigger relation and description. For a new scheme it only collects
 * the values, and the caller reads them through schName, schRelation and schDesc after an OK
 * result. When editing, it loads the scheme by number from ISchemeMgr, and OK writes the three
 * values back and saves it through the same manager.
 */
namespace Dalvelia.Monitor.AppScheme
{
	using System.Windows.Forms;

	/// <summary>
	/// 创建方案或编辑方案属性: 名称, 触动关系(1全与, 2全或)和描述
	/// </summary>
	public class FormCreateScheme : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.ComboBox cbRelation;
		private System.Windows.Forms.TextBox tbDesc;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		bool			m_isNew;
		int				m_schemeNo;
		ISchemeMgr		m_iSchemeMgr;

		public FormCreateScheme(bool isNew, int schemeNo, ISchemeMgr iSchemeMgr)
		{
			InitializeComponent();

			m_isNew = isNew;
			m_schemeNo = schemeNo;
			m_iSchemeMgr = iSchemeMgr;
			// Combo index plus one is the relation: index 0 (全与) is 1 and index 1 (全或) is 2. When
			// editing, a Relation other than 1 or 2 gives an index the two-item list does not
			// have.
			cbRelation.SelectedIndex = 0;
			if( !isNew )
			{
				// 编辑时显示方案的当前属性
				Scheme scheme = m_iSchemeMgr.GetScheme(schemeNo);
				this.Text = "方案属性";
				tbName.Text = scheme.Name;
				cbRelation.SelectedIndex = scheme.Relation - 1;
				tbDesc.Text = scheme.Desc;
			}
		}
		public string schName
		{
			get { return tbName.Text; }
		}
		public int schRelation
		{
			// For example, choosing 全或 (index 1) returns 2.
			get { return cbRelation.SelectedIndex + 1; }
		}
		public string schDesc
		{
			get { return tbDesc.Text; }
		}
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tbName = new System.Windows.Forms.TextBox();
			this.cbRelation = new System.Windows.Forms.ComboBox();
			this.tbDesc = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.Text = "方案名称";
			// 
			// tbName
			// 
			this.tbName.Location = new System.Drawing.Point(80, 8);
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(200, 21);
			this.tbName.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.Text = "触动关系";
			// 
			// cbRelation
			// 
			this.cbRelation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbRelation.Items.AddRange(new object[] {
															"全与",
															"全或"});
			this.cbRelation.Location = new System.Drawing.Point(80, 36);
			this.cbRelation.Name = "cbRelation";
			this.cbRelation.Size = new System.Drawing.Size(200, 20);
			this.cbRelation.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 68);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.Text = "方案描述";
			// 
			// tbDesc
			// 
			this.tbDesc.Location = new System.Drawing.Point(80, 64);
			this.tbDesc.Multiline = true;
			this.tbDesc.Name = "tbDesc";
			this.tbDesc.Size = new System.Drawing.Size(200, 72);
			this.tbDesc.TabIndex = 2;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(120, 148);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "确定";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(204, 148);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "取消";
			// 
			// FormCreateScheme
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(288, 180);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.tbDesc,
																		  this.label3,
																		  this.cbRelation,
																		  this.label2,
																		  this.tbName,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormCreateScheme";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "创建方案";
			this.ResumeLayout(false);

		}
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if( !m_isNew )
			{
				// 属性写回方案并保存
				Scheme scheme = m_iSchemeMgr.GetScheme(m_schemeNo);
				scheme.Name = schName;
				scheme.Relation = schRelation;
				scheme.Desc = schDesc;
				m_iSchemeMgr.SaveScheme(m_schemeNo);
			}
			// Setting DialogResult closes the modal dialog. Cancel closes through its own
			// DialogResult and writes nothing back.
			DialogResult = DialogResult.OK;
		}
	}
}
