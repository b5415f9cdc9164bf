/*
 * Shows a list of schemes and, for the selected scheme, its trigger devices and action devices,
 * with three buttons that move a scheme between stopped, started, simulating and running. On Load
 * it builds a table of map objects by id, fills the scheme list from the scheme manager, hides or
 * disables buttons by role, and records the window size. Selecting a scheme fills the two device
 * lists, updates the menu and buttons, and makes that scheme current. Schemes report their own
 * changes back through the IFormScheme methods, which find rows by the number or object id kept in
 * each row's Tag. Closing only hides the window.
 */
namespace Dalvelia.Monitor.AppScheme
{
    using System;
    using System.Drawing;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;
	using System.Diagnostics;
	using Dalvelia.Monitor.Frame;
	using Common;
    /// <summary>
    /// The IFormScheme members are called by schemes registered in LoadScheme; every other method
    /// here is driven by the form's own controls.
    /// </summary>
    public class FormScheme : System.Windows.Forms.Form, IFormScheme
	{
        private System.Windows.Forms.ListView lvSchemes;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Button btnTwo;
        private System.Windows.Forms.Button btnOne;
        private System.Windows.Forms.Button btnThree;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ListView lvTriggers;
        private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.ListView lvActions;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.ColumnHeader columnHeader9;
        /// <summary>
        /// Gives access to the map, used both to read the device objects and to jump to a device's
        /// layer on double-click.
        /// </summary>
        IFrame			m_iFrame;
		ISchemeMgr		m_iSchemeMgr;
		IMenuControl	m_iMenuControl;

		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Its privilege decides which buttons are shown, both in InitShow and at the top of
		/// ControlShow.
		/// </summary>
		Role			m_role = null;
		/// <summary>
		/// Maps ObjectId to MapObject for every map object except those of style cIsElement; a
		/// device missing here never gets a row, and the trigger/action callbacks return early for
		/// it.
		/// </summary>
		Hashtable		m_devTab = new Hashtable();
		/// <summary>
		/// The scheme whose devices are listed; while it is null, btnThree creates a new scheme.
		/// </summary>
		Scheme			m_curScheme = null;
		/// <summary>
		/// Height and width recorded after Load; they are the fixed height and the minimum width.
		/// Zero means not yet recorded.
		/// </summary>
		int				m_formHeight = 0;
		int				m_formWidth = 0;
		/// <summary>
		/// Width at the last resize, so each resize applies only the change since then.
		/// </summary>
		int				m_preWidth = 0;
		private System.Windows.Forms.ColumnHeader columnHeader10;
		private System.Windows.Forms.ColumnHeader columnHeader11;

		/// <summary>
		/// Only stores its collaborators; nothing is read from them until Load.
		/// </summary>
		public FormScheme(Dalvelia.Monitor.Frame.IFrame iFrame, ISchemeMgr iSchemeMgr, Role role, IMenuControl imc)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			
			m_iMenuControl = imc;
			m_iFrame = iFrame;
			m_iSchemeMgr = iSchemeMgr;
			m_role = role;
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null ) components.Dispose();
			base.Dispose( disposing );
		}
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.lvSchemes = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
			this.btnTwo = new System.Windows.Forms.Button();
			this.btnOne = new System.Windows.Forms.Button();
			this.btnThree = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lvTriggers = new System.Windows.Forms.ListView();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.lvActions = new System.Windows.Forms.ListView();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// lvSchemes
			// 
			this.lvSchemes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader1,
																						this.columnHeader2,
																						this.columnHeader9});
			this.lvSchemes.FullRowSelect = true;
			this.lvSchemes.GridLines = true;
			this.lvSchemes.HideSelection = false;
			this.lvSchemes.MultiSelect = false;
			this.lvSchemes.Name = "lvSchemes";
			this.lvSchemes.Size = new System.Drawing.Size(248, 168);
			this.lvSchemes.TabIndex = 0;
			this.lvSchemes.View = System.Windows.Forms.View.Details;
			this.lvSchemes.SelectedIndexChanged += new System.EventHandler(this.lvSchemes_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "方案名称";
			this.columnHeader1.Width = 150;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "状态";
			this.columnHeader2.Width = 40;
			// 
			// columnHeader9
			// 
			this.columnHeader9.Text = "触动关系";
			// 
			// btnTwo
			// 
			this.btnTwo.Location = new System.Drawing.Point(88, 176);
			this.btnTwo.Name = "btnTwo";
			this.btnTwo.TabIndex = 1;
			this.btnTwo.Text = "保存方案";
			this.btnTwo.Click += new System.EventHandler(this.btnTwo_Click);
			// 
			// btnOne
			// 
			this.btnOne.Location = new System.Drawing.Point(168, 176);
			this.btnOne.Name = "btnOne";
			this.btnOne.TabIndex = 2;
			this.btnOne.Text = "启动方案";
			this.btnOne.Click += new System.EventHandler(this.btnOne_Click);
			// 
			// btnThree
			// 
			this.btnThree.Location = new System.Drawing.Point(8, 176);
			this.btnThree.Name = "btnThree";
			this.btnThree.TabIndex = 4;
			this.btnThree.Text = "创建方案";
			this.btnThree.Click += new System.EventHandler(this.btnThree_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.lvTriggers});
			this.groupBox2.Location = new System.Drawing.Point(0, 216);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(248, 160);
			this.groupBox2.TabIndex = 5;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "触动设备列表";
			// 
			// lvTriggers
			// 
			this.lvTriggers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.columnHeader3,
																						 this.columnHeader4,
																						 this.columnHeader5});
			this.lvTriggers.FullRowSelect = true;
			this.lvTriggers.GridLines = true;
			this.lvTriggers.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvTriggers.Location = new System.Drawing.Point(8, 16);
			this.lvTriggers.MultiSelect = false;
			this.lvTriggers.Name = "lvTriggers";
			this.lvTriggers.Size = new System.Drawing.Size(232, 136);
			this.lvTriggers.TabIndex = 0;
			this.lvTriggers.View = System.Windows.Forms.View.Details;
			this.lvTriggers.DoubleClick += new System.EventHandler(this.lvTriggers_DoubleClick);
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "设备类型";
			this.columnHeader3.Width = 100;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "设备编号";
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "触动描述";
			this.columnHeader5.Width = 300;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.lvActions});
			this.groupBox3.Location = new System.Drawing.Point(0, 384);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(248, 192);
			this.groupBox3.TabIndex = 6;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "执行设备列表";
			// 
			// lvActions
			// 
			this.lvActions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeader6,
																						this.columnHeader7,
																						this.columnHeader10,
																						this.columnHeader11,
																						this.columnHeader8});
			this.lvActions.FullRowSelect = true;
			this.lvActions.GridLines = true;
			this.lvActions.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvActions.Location = new System.Drawing.Point(8, 16);
			this.lvActions.Name = "lvActions";
			this.lvActions.Size = new System.Drawing.Size(232, 168);
			this.lvActions.TabIndex = 0;
			this.lvActions.View = System.Windows.Forms.View.Details;
			this.lvActions.DoubleClick += new System.EventHandler(this.lvActions_DoubleClick);
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "设备类型";
			this.columnHeader6.Width = 100;
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "设备编号";
			// 
			// columnHeader10
			// 
			this.columnHeader10.Text = "延时";
			this.columnHeader10.Width = 40;
			// 
			// columnHeader11
			// 
			this.columnHeader11.Text = "执行类型";
			// 
			// columnHeader8
			// 
			this.columnHeader8.Text = "动作描述";
			this.columnHeader8.Width = 300;
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Location = new System.Drawing.Point(0, 208);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(248, 4);
			this.panel1.TabIndex = 7;
			// 
			// FormScheme
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(248, 577);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panel1,
																		  this.groupBox3,
																		  this.groupBox2,
																		  this.btnThree,
																		  this.btnOne,
																		  this.btnTwo,
																		  this.lvSchemes});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Location = new System.Drawing.Point(0, 50);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormScheme";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "方案";
			this.Resize += new System.EventHandler(this.FormScheme_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormScheme_Closing);
			this.Load += new System.EventHandler(this.FormScheme_Load);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		private void FormScheme_Load(object sender, System.EventArgs e)
		{
			// With no map objects nothing is listed and RecordPos is skipped, so the sizes stay
			// zero and resizing never moves the controls.
			if(!InitDevObjects()) return;
			LoadScheme();
			InitShow();

			// Sizes are recorded after the lists are filled; while they are zero (the Resize of the
			// form's autoscaling comes before Load) the resize handler leaves the form as it is.
			RecordPos();
		}
		private void RecordPos()
		{
			m_formHeight = Height;
			m_formWidth = Width;
			m_preWidth = Width;
		}
		/// <summary>
		/// 该函数准备m_devTab,以设备的objid为键
		/// </summary>
		private bool InitDevObjects()
		{
			// An empty or null object list counts as failure.
			ArrayList objLst = m_iFrame.iMap.GetObjects();
			if( objLst == null || objLst.Count == 0) return false;
			for( int i=0;i<objLst.Count; i++)
			{
				MapObject mapObj = (MapObject)objLst[i];
				if( mapObj.ElementStyle == ElementStyle.cIsElement )
				{
					continue;
				}
				// On a repeated id the first object is kept; a debug build also asserts.
				if(m_devTab.Contains(mapObj.ObjectId))
					Debug.Assert(false, "mapobject id repeated");
				else		
					m_devTab.Add(mapObj.ObjectId, mapObj);
			}
			
			return true;
		}
		private void LoadScheme()
		{	
			// Each scheme is read only after Next returns true.
			m_iSchemeMgr.First();
			while(m_iSchemeMgr.Next())
			{
				Scheme scheme = m_iSchemeMgr.Current();			// 创建新的对象
				// From here on the scheme reports changes through this form's IFormScheme methods.
				scheme.SetIFormScheme(this);					// 始终接收该窗口的变化
				lvSchemes.Items.Add(scheme.Name);
				int i=lvSchemes.Items.Count-1;
				// The Tag holds the scheme number; FindItemIdx matches on it later. Subitem 1 is
				// the status text and subitem 2 the relation.
				lvSchemes.Items[i].Tag = scheme.No;		// 设置方案number
				switch(scheme.Status)
				{
					case SchemeStat.SS_STOP:
						lvSchemes.Items[i].SubItems.Add("停用");
						break;
					case SchemeStat.SS_START:
						lvSchemes.Items[i].SubItems.Add("启动");
						break;
					case SchemeStat.SS_RUNNING:
						lvSchemes.Items[i].SubItems.Add("运行");
						break;
					// A status outside the three cases, SS_SIMULATE included, asserts and is shown
					// with the stopped text.
					default:
						Debug.Assert(false, "unexpected scheme status");
						lvSchemes.Items[i].SubItems.Add("停用");
						break;
				}
				switch(scheme.Relation)
				{
					case (int)SchemeRelation.SRL_AND:
						lvSchemes.Items[i].SubItems.Add("全与");
						break;
					case (int)SchemeRelation.SRL_OR:
						lvSchemes.Items[i].SubItems.Add("全或");
						break;
					default:
						Debug.Assert(false, "unexpected relation");
						break;
				}
			}
		}
		/// <summary>
		/// Puts the buttons in their no-scheme-selected state: every role that can see btnTwo or
		/// btnOne gets them disabled until ControlShow enables them on a selection. Only cPlatform
		/// can create a scheme at this point.
		/// </summary>
		private void InitShow()
		{
			btnThree.Text = "创建方案";
			btnTwo.Text = "启动方案";
			btnOne.Text = "模拟方案";

			//按钮过滤:1--access, 2--configure, 3--manage
			switch(m_role.privilege)
			{
				case PrivilegeType.cAdvisor: 
					btnThree.Visible = false;
					btnTwo.Visible = false;
					btnOne.Enabled = false;
					break;
				case PrivilegeType.cLink:
					btnThree.Visible = false;
					btnTwo.Visible = true;
					btnTwo.Enabled = false;
					btnOne.Visible = true;
					btnOne.Enabled = false;
					break;
				case PrivilegeType.cPlatform:
					btnThree.Visible = true;
					btnThree.Enabled = true;
					btnTwo.Visible = true;
					btnTwo.Enabled = false;
					btnOne.Visible = true;
					btnOne.Enabled = false;
					break;
				default:
					Debug.Assert(false, "unknown privilege");
					break;
			}
		}
		#region 实现 IFormScheme
		public Form ownerForm
		{
			get { return this.Owner; }
		}
		/// <summary>
		/// Adds a row for a newly created scheme and makes it current. Setting Selected raises
		/// SelectedIndexChanged, which fills the device lists and sets the buttons.
		/// </summary>
		public void AddScheme(Scheme scheme)
		{
			m_curScheme = scheme;
			
			lvSchemes.Items.Add(scheme.Name);
			int i=lvSchemes.Items.Count-1;
			// A new scheme is expected to be stopped, so its status text is fixed rather than
			// read.
			Debug.Assert(scheme.Status == SchemeStat.SS_STOP);
			lvSchemes.Items[i].Tag = scheme.No;
			lvSchemes.Items[i].SubItems.Add("停用");
			switch(scheme.Relation)
			{
				case (int)SchemeRelation.SRL_AND:
					lvSchemes.Items[i].SubItems.Add("全与");
					break;
				case (int)SchemeRelation.SRL_OR:
					lvSchemes.Items[i].SubItems.Add("全或");
					break;
				default:
					Debug.Assert(false, "unexpected relation");
					break;
			}
			lvSchemes.Items[i].Selected = true;
			lvSchemes.Focus();
		}
		/// <summary>
		/// Does nothing for an unknown number. Otherwise both device lists and the title are
		/// cleared even if the deleted scheme was not the one shown; only a deleted current scheme
		/// resets m_curScheme and the buttons.
		/// </summary>
		public void DelScheme(int schemeNo)
		{
			int i = FindItemIdx(lvSchemes, schemeNo);
			if( i != -1)
			{
				lvSchemes.Items.RemoveAt(i);
				lvTriggers.Items.Clear();
				lvActions.Items.Clear();
				this.Text = "方案";
				if( m_curScheme != null && m_curScheme.No == schemeNo )
				{
					m_curScheme = null;
					InitShow();
				}
			}			
		}
		/// <summary>
		/// Refreshes one row after a change: status text, then the buttons and menu if it is the
		/// current scheme, then name and relation re-read from the manager.
		/// </summary>
		public void ChangeStat(int schemeNo, SchemeStat stat)
		{
			int i = FindItemIdx(lvSchemes, schemeNo);
			Debug.Assert(i != -1, "scheme not exist");
			if( i != -1)
			{
				string statTxt = StatName(stat);
				Debug.Assert(statTxt != "");
				lvSchemes.Items[i].SubItems[1].Text = statTxt;
				
				//更新方案按钮状态
				if( m_curScheme != null && m_curScheme.No == schemeNo )
					StatChanged(schemeNo);

				Scheme scheme = m_iSchemeMgr.GetScheme(schemeNo);
				//变化为可能的触动关系可改变,和名字
				if( scheme.Name != lvSchemes.Items[i].Text)
					lvSchemes.Items[i].Text = scheme.Name;				
				switch(scheme.Relation)
				{
					case (int)SchemeRelation.SRL_AND:
						lvSchemes.Items[i].SubItems[2].Text = "全与";
						break;
					case (int)SchemeRelation.SRL_OR:
						lvSchemes.Items[i].SubItems[2].Text = "全或";
						break;
					default:
						Debug.Assert(false, "unexpected relation");
						break;
				}
			}
		}
		/// <summary>
		/// Returns an empty string for any status outside the four handled.
		/// </summary>
		private string StatName(SchemeStat stat)
		{
			string statTxt="";
			switch(stat)
			{
				case SchemeStat.SS_STOP:
					statTxt = "停用";
					break;
				case SchemeStat.SS_START:
					statTxt = "启动";
					break;
				case SchemeStat.SS_RUNNING:
					statTxt = "运行";
					break;
				case SchemeStat.SS_SIMULATE:
					statTxt = "模拟";
					break;
	
			}
			return statTxt;
		}
		/// <summary>
		/// Calls for a scheme other than the current one are ignored, so only the shown lists
		/// change.
		/// </summary>
		public void AddTrigger(int schemeNo, int objID)
		{
			Debug.Assert(schemeNo == m_curScheme.No);
			if( m_curScheme.No != schemeNo) return;
			TriggerInfo trigger = (TriggerInfo)m_curScheme.triggerTab[objID];
			AddLvItem(lvTriggers, m_curScheme, objID, trigger.desc);
		}

		/// <summary>
		/// Rewrites only the description column (subitem 2) of the matching trigger row; a device
		/// with no row is ignored.
		/// </summary>
		public void TriggerChanged(int schemeNo, int objID)
		{
			Debug.Assert(schemeNo == m_curScheme.No);
			if( m_curScheme.No != schemeNo) return;
			//是否为当前设备类型
			if( !m_devTab.Contains(objID) ) return;
			int i = FindItemIdx(lvTriggers, objID);
			if( i !=-1 )
			{
				//在scheme found 
				Scheme scheme = m_iSchemeMgr.GetScheme(schemeNo);
				TriggerInfo trigger = (TriggerInfo)scheme.triggerTab[objID];
				lvTriggers.Items[i].SubItems[2].Text = trigger.desc;
			}
		}
		public void DelTrigger(int schemeNo, int objID)
		{
			Debug.Assert(schemeNo == m_curScheme.No);
			if( m_curScheme.No != schemeNo) return;
			//找到lv中相应的item,控制@scheemIdx是当前方案时才进行		
			if( !m_devTab.Contains(objID) ) return;
			int i = FindItemIdx(lvTriggers, objID);
			Debug.Assert(i!=-1);
			if( i!=-1 ) 
				lvTriggers.Items.RemoveAt(i);
		}
		/// <summary>
		/// Linear scan returning the first row whose Tag equals the id, or -1. It serves both the
		/// scheme list (scheme numbers) and the device lists (object ids); every row this form adds
		/// has an int Tag.
		/// </summary>
		private int FindItemIdx(ListView lv, int objID)
		{
			int itemIdx = -1;
			for(int i=0;i<lv.Items.Count; i++)
			{
				if( objID == (int) lv.Items[i].Tag)
				{
					itemIdx = i;
					break;
				}
			}
			return itemIdx;
		}
		/// <summary>
		/// The description is read from the manager's copy, but AddLvItem reads delay and execution
		/// type from m_curScheme's action table.
		/// </summary>
		public void AddAction(int schemeNo, int objID)
		{
			Debug.Assert(schemeNo == m_curScheme.No);
			if( m_curScheme.No != schemeNo) return;
			Scheme scheme = m_iSchemeMgr.GetScheme(schemeNo);
			ActionInfo act = (ActionInfo)scheme.actionTab[objID];
			AddLvItem(lvActions, m_curScheme, objID, act.desc);
		}
		/// <summary>
		/// Action rows hold delay in subitem 2, execution type in 3 and description in 4. For
		/// example espTime 5 gives "5秒"; an execType other than 1 or 2 leaves the old type text.
		/// </summary>
		public void ActionChanged(int schemeNo, int objID)
		{
			Debug.Assert(schemeNo == m_curScheme.No);
			if( m_curScheme.No != schemeNo) return;
			//是否为当前设备类型
			if( !m_devTab.Contains(objID) ) return;
			int i = FindItemIdx(lvActions, objID);
			if( i !=-1 )
			{
				//在scheme found 
				Scheme scheme = m_iSchemeMgr.GetScheme(schemeNo);
				ActionInfo act = (ActionInfo)scheme.actionTab[objID];
				lvActions.Items[i].SubItems[2].Text = act.espTime.ToString() + "秒";
				switch(act.execType)
				{
					case 1:
						lvActions.Items[i].SubItems[3].Text = "自动执行";
						break;
					case 2:
						lvActions.Items[i].SubItems[3].Text = "联动执行";
						break;
					default:
						Debug.Assert(false, "unexpect exectype");
						break;
				}
				lvActions.Items[i].SubItems[4].Text = act.desc;
			}			
		}
		/// <summary>
		/// Devices not in m_devTab never got a row, so they return before the lookup.
		/// </summary>
		public void DelAction(int schemeNo, int objID)
		{
			Debug.Assert(schemeNo == m_curScheme.No);
			if( m_curScheme.No != schemeNo) return;
			//找到lv中相应的item,控制@scheemIdx是当前方案时才进行		
			if( !m_devTab.Contains(objID) ) return;
			int i = FindItemIdx(lvActions, objID);
			Debug.Assert(i!=-1);
			if( i!=-1 ) 
				lvActions.Items.RemoveAt(i);

		}
		#endregion
		/// <summary>
		/// Also fires when the selection is cleared; an empty selection leaves the lists and
		/// current scheme as they were. m_curScheme is set only after the lists, menu and buttons
		/// reflect the new scheme.
		/// </summary>
		private void lvSchemes_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ListView.SelectedIndexCollection indices = lvSchemes.SelectedIndices;
			if( indices == null ) return;
			if( indices.Count==0 ) return;
			int i = indices[0];
			int schemeNo = (int)lvSchemes.Items[i].Tag;

			m_iSchemeMgr.SetCurScheme(schemeNo);
			//设备表，方案表，显示list工作
			ShowTriggers(schemeNo);
			ShowActions(schemeNo);

			Scheme scheme = m_iSchemeMgr.GetScheme(schemeNo);
			Debug.Assert(scheme!=null, "scheme not consist");
			
			m_iMenuControl.Control(scheme.Status);
			ControlShow(scheme.Status);
			
			this.Text = scheme.Name;

			m_curScheme = scheme;
		}
		/// <summary>
		/// Sets button text and state to match the scheme's status: btnTwo starts or stops, btnOne
		/// simulates, executes, ends simulation or terminates, and for cPlatform btnThree deletes a
		/// stopped scheme or otherwise creates one. cAdvisor always gets the same locked buttons,
		/// and cLink's btnThree stays hidden.
		/// </summary>
		private void ControlShow(SchemeStat stat)
		{
			if( m_role.privilege == PrivilegeType.cAdvisor )
			{
				btnThree.Visible = false;
				btnTwo.Visible = false;
				btnOne.Enabled = false;
				return;
			}
			switch(stat)
			{
				case SchemeStat.SS_STOP:
					btnOne.Text = "模拟方案";					
					btnOne.Enabled = true;
					btnTwo.Text = "启动方案";
					btnTwo.Enabled = true;
					if( m_role.privilege == PrivilegeType.cPlatform )
					{
						btnThree.Text = "删除方案";
						btnThree.Enabled = true;
					}
					break;
				case SchemeStat.SS_START:
					btnOne.Enabled = true;
					btnOne.Text = "执行方案";
					btnTwo.Text = "停用方案";
					btnTwo.Enabled = true;
					if( m_role.privilege == PrivilegeType.cPlatform )
					{
						btnThree.Text = "创建方案";
						btnThree.Enabled = true;
					}
					break;
				case SchemeStat.SS_SIMULATE:
					btnOne.Enabled = true;
					btnOne.Text = "结束模拟";
					btnTwo.Text = "启动方案";
					btnTwo.Enabled = false;
					if( m_role.privilege == PrivilegeType.cPlatform )
					{
						btnThree.Text = "创建方案";
						btnThree.Enabled = true;
					}
					break;
				case SchemeStat.SS_RUNNING:
					btnOne.Text = "终止方案";
					btnOne.Enabled = true;
					btnTwo.Text = "启动方案";
					btnTwo.Enabled = false;
					if( m_role.privilege == PrivilegeType.cPlatform )
					{
						btnThree.Text = "创建方案";
						btnThree.Enabled = true;
					}
					break;
			}
		}
		/// <summary>
		/// Re-reads the status from the manager, since the button handlers call this right after
		/// asking the manager to change it.
		/// </summary>
		private void StatChanged(int schemeNo)
		{
			Scheme scheme = m_iSchemeMgr.GetScheme(schemeNo); 
			Debug.Assert(scheme!=null);
			ControlShow(scheme.Status);
			//菜单
			m_iMenuControl.Control(scheme.Status);
		}

		/// <summary>
		/// Rebuilds the trigger list from scratch; rows follow the hashtable's enumeration order,
		/// not the order the triggers were added.
		/// </summary>
		private void ShowTriggers(int schemeNo)
		{
			Scheme scheme = m_iSchemeMgr.GetScheme(schemeNo);
			Debug.Assert(scheme!=null); 
			lvTriggers.Items.Clear();
			IDictionaryEnumerator enm = scheme.triggerTab.GetEnumerator();
			enm.Reset();
			while(enm.MoveNext())
			{
				TriggerInfo trigger = (TriggerInfo)enm.Value;
				AddLvItem(lvTriggers, scheme, (int)enm.Key, trigger.desc);
			}
		}
		/// <summary>
		/// Builds one row: name, device code, then for actions the delay and execution type, and
		/// the description last.
		/// </summary>
		private void AddLvItem(ListView lv, Scheme scheme, int objID, string desc)
		{
			//是否为当前设备类型
			if( !m_devTab.Contains(objID) ) return;

			// Objects not in m_devTab add no row, so later lookups by their id return -1.
			MapObject mapObj = (MapObject)m_devTab[objID];
			string byname="";
			string byclass="";
			string bydesc="";
			// Only the name from GetInfo is shown; class and description are discarded.
			mapObj.GetInfo(ref byclass, ref byname, ref bydesc);
			lv.Items.Add(byname);
			int index = lv.Items.Count-1;
			lv.Items[index].Tag = objID;
			lv.Items[index].SubItems.Add( mapObj.GetDeviceCode().ToString() );
			ActionInfo act;
			// The list is compared by reference; only the action list gets the delay and
			// execution-type columns.
			if(lv == lvActions )
			{
				act = (ActionInfo)scheme.actionTab[objID];
				lv.Items[index].SubItems.Add(act.espTime.ToString() + "秒");
				switch(act.execType)
				{
					case 1:
						lv.Items[index].SubItems.Add("自动执行");
						break;
					case 2:
						lv.Items[index].SubItems.Add("联动执行");
						break;
					default:
						Debug.Assert(false, "unexpect exectype");
						break;
				}
			}
			lv.Items[index].SubItems.Add(desc);
		}
		private void ShowActions(int schemeNo)
		{
			Scheme scheme = m_iSchemeMgr.GetScheme(schemeNo);
			Debug.Assert(scheme!=null); 
			lvActions.Items.Clear();
			IDictionaryEnumerator enm = scheme.actionTab.GetEnumerator();
			enm.Reset();
			while(enm.MoveNext())
			{
				ActionInfo act = (ActionInfo)enm.Value;
				AddLvItem(lvActions, scheme, (int)enm.Key, act.desc);
			}
		}

		/// <summary>
		/// Opens the create dialog when no scheme is current or the current one is not stopped; for
		/// a stopped scheme it asks the manager to delete it. The dialog is owned by this form's
		/// owner.
		/// </summary>
		private void btnThree_Click(object sender, System.EventArgs e)
		{
			Debug.Assert(m_iSchemeMgr!=null);
			if( m_curScheme == null )
			{
				FormCreateScheme dlg = new FormCreateScheme(true, 0, null);
				dlg.Owner = this.Owner;
				if(dlg.ShowDialog() == DialogResult.OK )
					m_iSchemeMgr.CreateScheme(dlg.schName, dlg.schRelation, dlg.schDesc);
			}
			else
			{
				switch(m_curScheme.Status)
				{
					case SchemeStat.SS_STOP:
						if( m_curScheme == null ) return;
						//删除scheme
						m_iSchemeMgr.DelScheme(m_curScheme.No);
						break;
					case SchemeStat.SS_START:
					case SchemeStat.SS_RUNNING:
					case SchemeStat.SS_SIMULATE:
						
						FormCreateScheme dlg = new FormCreateScheme(true, 0, null);
						dlg.Owner = this.Owner;
						if(dlg.ShowDialog() == DialogResult.OK )
							m_iSchemeMgr.CreateScheme(dlg.schName, dlg.schRelation, dlg.schDesc);
						break; 
					default:
						Debug.Assert(false, "unexpect status");
						break;
				}
			}
		}

		/// <summary>
		/// Stopped goes to started and started goes back to stopped; simulating and running do
		/// nothing, matching the disabled button ControlShow sets for those states.
		/// </summary>
		private void btnTwo_Click(object sender, System.EventArgs e)
		{
			Debug.Assert(m_curScheme!=null, "按钮状态错误");
			Debug.Assert(m_iSchemeMgr!=null);

			if( m_curScheme == null) return;
			switch(m_curScheme.Status)
			{
				case SchemeStat.SS_STOP:
					m_iSchemeMgr.StartScheme(m_curScheme.No);
					StatChanged(m_curScheme.No);
					break;
				case SchemeStat.SS_START:
					m_iSchemeMgr.StopScheme(m_curScheme.No);
					StatChanged(m_curScheme.No);
					break;
				case SchemeStat.SS_SIMULATE:
					//模拟中,不允许启动方案
					break;
				case SchemeStat.SS_RUNNING:
					//执行中，但是还没有结束
					break;
				default:
					Debug.Assert(false, "unexpect status");
					break;
			}		
		}

		/// <summary>
		/// Each status has its own transition: stopped starts a simulation, started executes,
		/// simulating ends the simulation and running stops execution. StatChanged then reads back
		/// the resulting status.
		/// </summary>
		private void btnOne_Click(object sender, System.EventArgs e)
		{
			Debug.Assert(m_curScheme!=null, "按钮状态错误");
			Debug.Assert(m_iSchemeMgr!=null);

			if( m_curScheme == null) return;
			switch(m_curScheme.Status)
			{
				case SchemeStat.SS_STOP:
					m_iSchemeMgr.SimulateScheme(m_curScheme.No);
					StatChanged(m_curScheme.No);
					break;
				case SchemeStat.SS_START:
					m_iSchemeMgr.ExecScheme(m_curScheme.No);
					StatChanged(m_curScheme.No);
					break;				
				case SchemeStat.SS_SIMULATE:
					m_iSchemeMgr.StopSimulate(m_curScheme.No);
					StatChanged(m_curScheme.No);
					break;
				case SchemeStat.SS_RUNNING:
					m_iSchemeMgr.StopExecScheme(m_curScheme.No);
					StatChanged(m_curScheme.No);
					break;
				default:
					Debug.Assert(false, "unexpect status");
					break;
			}
		}

		#region 触动设备列表双击切换至该设备
		/// <summary>
		/// Moves the map to the device's layer and tells the manager which device was chosen.
		/// </summary>
		private void lvTriggers_DoubleClick(object sender, System.EventArgs e)
		{
			ListView.SelectedIndexCollection indices = lvTriggers.SelectedIndices;
			if( indices == null ) return;
			if( indices.Count==0 ) return;
			int i = indices[0];
			int objID = (int)lvTriggers.Items[i].Tag;
			//切换视图
			m_iFrame.iMap.GoToMapLayerByID(objID);
			m_iSchemeMgr.ControlDevScheme(objID);
		}
		private void lvActions_DoubleClick(object sender, System.EventArgs e)
		{
			ListView.SelectedIndexCollection indices = lvActions.SelectedIndices;
			if( indices == null ) return;
			if( indices.Count==0 ) return;
			int i = indices[0];
			int objID = (int)lvActions.Items[i].Tag;
			//切换视图
			m_iFrame.iMap.GoToMapLayerByID(objID);
			m_iSchemeMgr.ControlDevScheme(objID);
		}
		#endregion

		/// <summary>
		/// Keeps the height fixed and the width no smaller than after Load, then stretches the
		/// lists, group boxes and divider and shifts the buttons right by the width change. For
		/// example, a recorded width of 256 dragged to 300 gives delta 44, and dragging back to 200
		/// is clamped to 256 for delta -44. If setting Height or Width re-enters this handler, the
		/// inner call applies the change and updates m_preWidth first, so the outer call sees delta
		/// 0.
		/// </summary>
		private void FormScheme_Resize(object sender, System.EventArgs e)
		{
			if( m_formHeight == 0 ) return;
			//不改变当前大小,在下面宽度变化处理
			Height = m_formHeight;
			if( Width <= m_formWidth ) 
				Width = m_formWidth;
			//宽度改变工作
			int delta = Width-m_preWidth;
			m_preWidth = Width;

			groupBox2.Width += delta;
			groupBox3.Width += delta;
			
			lvActions.Width += delta;
			lvSchemes.Width += delta;
			lvTriggers.Width += delta;

			panel1.Width += delta;

			btnOne.Left += delta;
			btnThree.Left += delta;
			btnTwo.Left += delta;
		}

		/// <summary>
		/// Cancels the close and hides the form, so the same instance and its lists stay alive to
		/// be shown again.
		/// </summary>
		private void FormScheme_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
			Visible = false;			
		}
	}
}
