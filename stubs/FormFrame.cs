// Stand-in for the platform's frame window (a plain replacement, not the platform): the menus and
// tool bar that the application adds, a list for the map, an event list, and the field network:
// SendToFrame writes "SEND <type> <code> <hex>" on stdout, and each stdin line of hex bytes goes to
// the application's SetReceiveData.
using System;
using System.Collections;
using System.Windows.Forms;

namespace Dalvelia.Monitor.Frame
{
	public class FormFrame : System.Windows.Forms.Form, IFrame, IMap, IShowEvent, IControlMenuTool
	{
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.ListView lvMap;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ListBox lbEvents;

		private ArrayList m_mapObjects;
		private IDBEngine m_iDBEngine;
		/// <summary>
		/// [key] = mainCode@subCode, [value] = MenuItem
		/// </summary>
		private Hashtable m_menuTab = new Hashtable();
		/// <summary>
		/// [key] = mainCode@subCode, [value] = ToolBarButton
		/// </summary>
		private Hashtable m_toolTab = new Hashtable();

		/// <summary>
		/// 平台加载的应用, 接收地图导航和网络数据
		/// </summary>
		public AppObject app { get; set; }

		public FormFrame(ArrayList mapObjects, IDBEngine iDBEngine)
		{
			InitializeComponent();
			m_mapObjects = mapObjects;
			m_iDBEngine = iDBEngine;
			foreach (MapObject mapObj in mapObjects)
			{
				string byclass = "", byname = "", bydesc = "";
				mapObj.GetInfo(ref byclass, ref byname, ref bydesc);
				ListViewItem item = lvMap.Items.Add(byname);
				item.SubItems.Add(byclass);
				item.SubItems.Add(mapObj.GetDeviceType().ToString());
				item.SubItems.Add(mapObj.GetDeviceCode().ToString());
				item.Tag = mapObj;
			}
		}
		private void InitializeComponent()
		{
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.lvMap = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.lbEvents = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// toolBar
			// 
			this.toolBar.ButtonSize = new System.Drawing.Size(80, 22);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// lvMap
			// 
			this.lvMap.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					this.columnHeader1,
																					this.columnHeader2,
																					this.columnHeader3,
																					this.columnHeader4});
			this.lvMap.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvMap.FullRowSelect = true;
			this.lvMap.GridLines = true;
			this.lvMap.HideSelection = false;
			this.lvMap.MultiSelect = false;
			this.lvMap.Name = "lvMap";
			this.lvMap.TabIndex = 0;
			this.lvMap.View = System.Windows.Forms.View.Details;
			this.lvMap.DoubleClick += new System.EventHandler(this.lvMap_DoubleClick);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "名称";
			this.columnHeader1.Width = 150;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "类别";
			this.columnHeader2.Width = 100;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "设备类型";
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "设备编号";
			// 
			// lbEvents
			// 
			this.lbEvents.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lbEvents.HorizontalScrollbar = true;
			this.lbEvents.Name = "lbEvents";
			this.lbEvents.Size = new System.Drawing.Size(800, 160);
			this.lbEvents.TabIndex = 1;
			// 
			// FormFrame
			// 
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Location = new System.Drawing.Point(260, 0);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lvMap,
																		  this.lbEvents,
																		  this.toolBar});
			this.Menu = this.mainMenu;
			this.Name = "FormFrame";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "监控平台";
			this.Load += new System.EventHandler(this.FormFrame_Load);
			this.ResumeLayout(false);

		}
		#region IFrame
		public IMap iMap
		{
			get { return this; }
		}
		public IDBEngine iDBEngine
		{
			get { return m_iDBEngine; }
		}
		public IShowEvent iShowEvent
		{
			get { return this; }
		}
		public IControlMenuTool iControlMenuTool
		{
			get { return this; }
		}
		#endregion
		#region 菜单与工具条
		public void AddMenuItem(int mainCode, int subCode, string text, Shortcut shortcut, string name, EventHandler handler)
		{
			MenuItem item = new MenuItem(text, handler, shortcut);
			item.Name = name;
			if (subCode == 0)
				mainMenu.MenuItems.Add(item);
			else
				((MenuItem)m_menuTab[mainCode + "@0"]).MenuItems.Add(item);
			m_menuTab[mainCode + "@" + subCode] = item;
		}
		/// <summary>
		/// 子编码0显示或隐藏主菜单, 其它有效或无效菜单项; 没有加入的编码(平台自身的菜单)不处理
		/// </summary>
		public void SetMenuItem(int mainCode, int subCode, bool bEnable)
		{
			MenuItem item = (MenuItem)m_menuTab[mainCode + "@" + subCode];
			if (item == null)
				return;
			if (subCode == 0)
				item.Visible = bEnable;
			else
				item.Enabled = bEnable;
		}
		public void AddToolBar(int mainCode, int subCode, string text, ToolBarButtonStyle style, string name, EventHandler handler)
		{
			ToolBarButton button = new ToolBarButton(text == null ? "" : text);
			button.Name = name;
			button.Style = style;
			button.Tag = handler;
			toolBar.Buttons.Add(button);
			m_toolTab[mainCode + "@" + subCode] = button;
		}
		public void SetToolBar(int mainCode, int subCode, bool bShow)
		{
			ToolBarButton button = (ToolBarButton)m_toolTab[mainCode + "@" + subCode];
			if (button != null)
				button.Visible = bShow;
		}
		private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			EventHandler handler = (EventHandler)e.Button.Tag;
			if (handler != null)
				handler(e.Button, EventArgs.Empty);
		}
		#endregion
		#region 地图与现场网络
		public ArrayList GetObjects()
		{
			return m_mapObjects;
		}
		public void SendToFrame(int type, int code, byte[] data)
		{
			ShowEvent("SEND " + type + " " + code + " " + Hex.ToText(data));
		}
		public void GoToMapLayerByID(int objID)
		{
			foreach (ListViewItem item in lvMap.Items)
			{
				if (((MapObject)item.Tag).ObjectId == objID)
				{
					item.Selected = true;
					item.EnsureVisible();
				}
			}
		}
		public void SetEditerStatus(bool isEdit)
		{
		}
		public void CreateMoveTool()
		{
		}
		public void ShowMap(bool isShow)
		{
			lvMap.Visible = isShow;
		}
		/// <summary>
		/// 地图导航: 双击的图素交给应用
		/// </summary>
		private void lvMap_DoubleClick(object sender, System.EventArgs e)
		{
			if (lvMap.SelectedItems.Count > 0 && app != null)
				app.ShowWindow(lvMap.SelectedItems[0].Tag);
		}
		private void FormFrame_Load(object sender, System.EventArgs e)
		{
			System.Threading.Thread netThread = new System.Threading.Thread(new System.Threading.ThreadStart(ReceiveProc));
			netThread.IsBackground = true;
			netThread.Start();
		}
		/// <summary>
		/// 现场网络: 标准输入的每一行(十六进制字节)交给应用
		/// </summary>
		private void ReceiveProc()
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				try
				{
					app.SetReceiveData(0, Hex.Parse(line));
				}
				catch (Exception ex)
				{
					ShowEvent("数据处理失败: " + line + " " + ex.Message);
				}
			}
		}
		#endregion
		public void ShowEvent(string text)
		{
			Console.WriteLine(text);
			if (lbEvents.InvokeRequired)
				lbEvents.BeginInvoke(new MethodInvoker(delegate { lbEvents.Items.Add(text); }));
			else
				lbEvents.Items.Add(text);
		}
	}
}
