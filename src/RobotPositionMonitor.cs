/*
 * Shows the robot's current position in a tab control with two pages: a cartesian page (tool,
 * base, X/Y/Z, A/B/C, status and turn) and an axis page (angle and increments per axis, optionally
 * with nested slave drives). OnConnection stores the KRC model and module name in static fields,
 * which every language lookup through GetLanguageString then uses. Show refreshes the kinematics
 * model, starts data refresh on both pages and selects a page from the first parameter. Pages
 * subscribe to model change events in StartDataRefresh and unsubscribe in StopDataRefresh, which
 * runs on disconnection, cancel and dispose. Pages reach back to the plugin through
 * Parent.Parent.Parent (tab control, panel, plugin) to set the soft key bar.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System;
using System.Diagnostics;
using System.Drawing;
using BelneVel.KinematicsModel;
using BelneVel.KinematicsModel.Implementation;
using BelneVel.PlugIn;
using BelneVel.KRCModel.Commands;
using BelneVel.KRCModel;

namespace BelneVel.RobotPositionMonitor
{
	using KinematicsModel = BelneVel.KinematicsModel.KinematicsModel;

	/// <summary>
	/// DIPlugIn - class for plugin RobotPositionMonitor.
	/// </summary>
	[BelneVel.PlugIn.PlugInQualityAttribute(PlugInRole.Controller, LoadingType=PlugInLoadingType.StartUp, CanUnLoad=false)]
	[BelneVel.PlugIn.PlugInPlacementAttribute(DispPlacement.RightSideBar, DisplayMode=DispMode.Extensions, CommandBarMode=CmdBarMode.Right)]
	public class RobotPositionMonitor : BelneVel.PlugIn.PlugInBase, BelneVel.PlugIn.IPlugIn
	{
		#region constants
		/// <summary>
		/// Preferred width applied in the constructor; it matches the 245 width the designer gives
		/// the control and panel.
		/// </summary>
		private const int plugInWidth = 245;
		#endregion

		#region local variables
		/// <summary>
		/// Defines the required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Panel panel;
		private System.Windows.Forms.TabControl tabControl;
		#endregion
	
		#region global variables
		/// <summary>
		/// Static so tab pages can look up language strings without a plugin reference; it stays
		/// null until OnConnection, so GetLanguageString throws if called earlier.
		/// </summary>
		internal static IKRCModel model;
		/// <summary>
		/// Module name passed with every language lookup.
		/// </summary>
		internal static string modName;

		/// <summary>
		/// Command and view ids. ShowCartesian becomes 11 and ShowAxisSpecific 12 by
		/// auto-increment, and DoShowView subtracts ShowCartesian to get a tab index, so these two
		/// must stay adjacent and in the same order as the pages added in AddViews. HideSlaves
		/// becomes 21.
		/// </summary>
		private enum MP : int
		{
			Show = 10,
			ShowCartesian,
			ShowAxisSpecific,
			/// <summary>
			/// ShowSlaves and HideSlaves both map to OnToggleSlaves, so either command flips the
			/// current state whichever one was sent.
			/// </summary>
			ShowSlaves = 20,
			HideSlaves
		}
		#endregion

		#region construction
		/// <summary>
		/// Constructor of class RobotPositionMonitor.
		/// </summary>
		/// <param name="DispMode">Display mode of the plugin.</param>
		/// <param name="CommandBarMode">Command bar mode of the plugin.</param>
		public RobotPositionMonitor(DispMode DispMode, CmdBarMode CommandBarMode)
			: base(DispMode, CommandBarMode)
		{
			// Must run first so that panel and tabControl exist before AddViews fills them.
			InitializeComponent();

			// Page order matters: DoShowView maps ShowCartesian to index 0 and ShowAxisSpecific to
			// index 1, and OnToggleSlaves casts TabPages[1] to TPAxisSpecific.
			AddViews();
			panel.BringToFront();

			// Command ids are the MP values cast to short; the Show id reaches OnShowView with the
			// view name as its first argument.
			this.SetCommandMap(new CommandItem[]
								{
									new CommandItem((short)MP.Show, this.OnShowView),
									new CommandItem((short)MP.ShowSlaves, this.OnToggleSlaves),
									new CommandItem((short)MP.HideSlaves, this.OnToggleSlaves)
								});

			this.SetPlugInWidth(plugInWidth);

		}
		#endregion

		#region size
		/// <summary>
		/// Keeps the default height and changes only the width, then repaints.
		/// </summary>
		private void SetPlugInWidth(int newWidth)
		{
			base.SetPreferedSize(new Size(newWidth, this.DefaultSize.Height));
			this.Refresh();
		}
		#endregion

		#region views
		private void AddViews()
		{
			// Clearing first keeps the page count at two, so the fixed indices used elsewhere stay
			// valid.
			tabControl.TabPages.Clear();
			tabControl.TabPages.Add(new TPCartesian());
			tabControl.TabPages.Add(new TPAxisSpecific());
		}
		#endregion
		
		#region event handling

		#region connection
		protected override void OnConnection()
		{
			base.OnConnection ();

			// Publishes the connected model for the static language lookup used by all pages.
			model = krcModel;
			modName = this.thisPlugIn.ModuleName;
		}
		protected override void OnDisconnection()
		{
			// Pages unsubscribe from model events before the base class disconnects.
			this.StopDataRefresh();

			base.OnDisconnection ();
		}
		#endregion

		#region multi language
		/// <summary>
		/// For example, key "Axis" is looked up under modName; model must already be set by
		/// OnConnection.
		/// </summary>
		public static string GetLanguageString(string key)
		{
			return model.Language.GetLanguageString(modName, key);
		}
		protected override void OnNewLanguage()
		{
			base.OnNewLanguage ();

			// The plugin's own title is set here; each page then relabels its tab, columns and
			// rows.
			this.Text = RobotPositionMonitor.GetLanguageString("RobotPosition");
			foreach (TabPageBase tabPage in tabControl.TabPages)
			{
				tabPage.OnNewLanguage();
			}
		}
		#endregion

		/// <summary>
		/// parameter must hold at least one element whose first item is a string. Enum.IsDefined
		/// with a string compares it against the member names, so "ShowAxisSpecific" parses to 12
		/// and selects tab 1, while any other name falls back to the cartesian page.
		/// StartDataRefresh runs on every Show, but each page's isDataRefreshStarted flag prevents
		/// a second subscription.
		/// </summary>
		public override void Show(object[] parameter)
		{
			base.Show(parameter);
			KinematicsModel.Instance.Refresh();
			this.StartDataRefresh();
			// determine the type of the first parameter
			if (Enum.IsDefined(typeof(MP), (string)parameter[0]))
			{
				MP mp = (MP)Enum.Parse(typeof(MP), (string)parameter[0]);
				this.DoShowView(mp);
			}
			else
			{
				// use cartesian view as default
				this.DoShowView(MP.ShowCartesian);
			}
		}
		/// <summary>
		/// Tab index is mp minus ShowCartesian: 11 − 11 = 0 for cartesian and 12 − 11 = 1 for the
		/// axis page. Changing SelectedIndex raises SelectedIndexChanged, which returns focus to
		/// the plugin before the page sets its soft keys.
		/// </summary>
		private void DoShowView(MP mp)
		{
			// show correct tab page
			tabControl.SelectedIndex = (int)mp - (int)MP.ShowCartesian;
			((TabPageBase)tabControl.SelectedTab).SetSoftKeyBar();
		}
		/// <summary>
		/// Uses the same parsing and fallback as Show but skips the model refresh and the start of
		/// data refresh.
		/// </summary>
		private void OnShowView(object[] args)
		{
			// determine the type of the first parameter
			if (Enum.IsDefined(typeof(MP), (string)args[0]))
			{
				MP mp = (MP)Enum.Parse(typeof(MP), (string)args[0]);
				this.DoShowView(mp);
			}
			else
			{
				// use cartesian view as default
				this.DoShowView(MP.ShowCartesian);
			}
		}
		/// <summary>
		/// Always acts on the axis page at index 1, even when the cartesian page is shown.
		/// </summary>
		private void OnToggleSlaves(object[] args)
		{
			((TPAxisSpecific)tabControl.TabPages[1]).ToggleSlaves();
		}
		protected override void OnCancel()
		{
			// Stops updates before the base class handles the cancel.
			this.StopDataRefresh();

			base.OnCancel();
		}

		#region data refresh
		/// <summary>
		/// The concrete pages guard this with isDataRefreshStarted, so repeated calls do not add
		/// duplicate event handlers.
		/// </summary>
		public void StartDataRefresh()
		{
			foreach (TabPageBase tabPage in tabControl.TabPages)
			{
				tabPage.StartDataRefresh();
			}
		}
		public void StopDataRefresh()
		{
			foreach (TabPageBase tabPage in tabControl.TabPages)
			{
				tabPage.StopDataRefresh();
			}
		}
		#endregion

		#region gui events
		private void tabControl_Click(object sender, System.EventArgs e)
		{
			// SelectedTab is null when no pages exist, so the count check must come first; the
			// second check makes sure Controls[0], the page's list view, exists.
			if ((tabControl.TabPages.Count > 0) && (tabControl.SelectedTab.Controls.Count > 0))
			{
				tabControl.SelectedTab.Controls[0].Select();
				((TabPageBase)tabControl.SelectedTab).SetSoftKeyBar();
			}
		}
		/// <summary>
		/// Keeps keyboard focus on the plugin rather than on the tab strip after a page change.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// set focus back to plugin
			this.Select();
		}
		#endregion

		#endregion
		
		#region softkeys
		/// <summary>
		/// Public entry point for the pages, which pass names such as "skCart" or "skAxisShow".
		/// </summary>
		public void SetSKBar(string skb)
		{
			this.SetSoftKeyBar(skb);
		}
		#endregion
	
		#region windows forms designer

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Unsubscribes the pages from model events so the model's handler lists no longer
				// hold them after disposal.
				this.StopDataRefresh();

				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// This is called to initialize all designer defined objects.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel = new System.Windows.Forms.Panel();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel
			// 
			this.panel.Controls.AddRange(new System.Windows.Forms.Control[] {
																				this.tabControl});
			this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel.DockPadding.All = 3;
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(245, 336);
			this.panel.TabIndex = 1;
			// 
			// tabControl
			// 
			this.tabControl.Alignment = System.Windows.Forms.TabAlignment.Bottom;
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.ItemSize = new System.Drawing.Size(56, 18);
			this.tabControl.Location = new System.Drawing.Point(3, 3);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(239, 330);
			this.tabControl.TabIndex = 0;
			this.tabControl.TabStop = false;
			this.tabControl.Click += new System.EventHandler(this.tabControl_Click);
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// RobotPositionMonitor
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panel});
			this.Name = "RobotPositionMonitor";
			this.Size = new System.Drawing.Size(245, 336);
			this.panel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}

	/// <summary>
	/// Common base for both pages. It supplies no-op hooks for refresh, language and soft keys, an
	/// image list, and the isDataRefreshStarted flag that subclasses use to make start and stop
	/// idempotent.
	/// </summary>
	public class TabPageBase : TabPage
	{
		#region local variables
		private System.ComponentModel.IContainer components;
		protected System.Windows.Forms.ImageList imageList;
		/// <summary>
		/// True between a successful StartDataRefresh and the next StopDataRefresh.
		/// </summary>
		protected bool isDataRefreshStarted = false;
		#endregion

		#region construction
		public TabPageBase()
		{
			InitializeComponent();
		}
		#endregion

		#region data refresh
		public virtual void StartDataRefresh()
		{
		}
		public virtual void StopDataRefresh()
		{
		}
		#endregion

		#region multi language
		public virtual void OnNewLanguage()
		{
		}
		#endregion

		public virtual void SetSoftKeyBar()
		{
		}

		/// <summary>
		/// The enum member name is used as the key, for example AxisPositionUnits.MM becomes "MM".
		/// </summary>
		protected string GetAxisUnit(AxisPositionUnits apu)
		{
			return RobotPositionMonitor.GetLanguageString(apu.ToString());
		}

		#region destruction
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
	
		#region windows forms designer
		/// <summary>
		/// Runs from the base constructor, before any subclass's InitializeComponent, so imageList
		/// already exists when subclasses replace its ImageStream with their own resource.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TabPageBase));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// TabPageBase
			//
			this.Size = new System.Drawing.Size(245, 100);
		}
		#endregion
	}

	/// <summary>
	/// Lists one row per axis with its angle and master drive increments, optionally followed by
	/// the drive's slaves nested with indentation. Each row is linked to its model object through
	/// Tag, so change events update that row in place instead of rebuilding the list.
	/// </summary>
	public class TPAxisSpecific : TabPageBase
	{
		#region local variables
		/// <summary>
		/// Necessary designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.ColumnHeader colIcon;
		private System.Windows.Forms.ColumnHeader colAxis;
		private System.Windows.Forms.ColumnHeader colAngle;
		private System.Windows.Forms.ColumnHeader colInc;
		/// <summary>
		/// Whether slave rows are listed; flipped by ToggleSlaves.
		/// </summary>
		private bool slavesShow;
		/// <summary>
		/// Set by AddSlavesIteration when any axis has slaves, even while they are hidden; it
		/// chooses which soft key bar is shown.
		/// </summary>
		private bool slavesExist;
		/// <summary>
		/// Axes from the last FillListView; null if reading them threw. Start and stop walk this
		/// array to add and remove handlers.
		/// </summary>
		private Axis[] axes;
		#endregion

		#region construction
		public TPAxisSpecific()
		{
			InitializeComponent();

			slavesShow = false;
			slavesExist = false;
		}
		#endregion

		#region data refresh

		/// <summary>
		/// Rebuilds every row from scratch. If reading Axes throws, the list stays empty and axes
		/// is null, so StartDataRefresh subscribes to nothing.
		/// </summary>
		private void FillListView()
		{
			// clear list
			this.listView.Items.Clear();

			// get axes
			try
			{
				axes = KinematicsModel.Instance.Axes;
			}
			catch
			{
				axes = null;
				return;
			}

			// fill list with axis values
			for (int axis = 0; axis < axes.Length; axis++)
			{
				ListViewItem lvi = new ListViewItem();
				lvi.Text = "";
				lvi.SubItems.Add(axes[axis].Name);
				// Angle in column 2 with two decimals, e.g. 12.3456 becomes "12.35".
				lvi.SubItems.Add(String.Format("{0:F2}", axes[axis].AxisPosition.Value));
				// Int32.MaxValue is shown as "-" instead of a number, the same rule
				// OnIncrementPositionChanged applies.
				if (axes[axis].MasterDrive.Increments == System.Int32.MaxValue)
				{			
					lvi.SubItems.Add("-");
				}
				else
				{
					lvi.SubItems.Add(String.Format("{0:F0}", axes[axis].MasterDrive.Increments));
				}
				// station axis need extra image
				lvi.ImageIndex = axes[axis].IsExternal ? 2 : 1;
				// axis with slaves need extra image
				if ((lvi.ImageIndex == 1) && (axes[axis].MasterDrive.Slaves != null) && (axes[axis].MasterDrive.Slaves.Length > 0))
				{		
					lvi.ImageIndex = 4;
				}
				// link gui and data
				axes[axis].MasterDrive.Tag = lvi;
				axes[axis].Tag = lvi;
				// fill master drives
				this.listView.Items.Add(lvi);
				// fill slaves
				this.AddSlavesIteration(1, axes[axis].MasterDrive.Slaves);
			}
		}


		/// <summary>
		/// Recursive: each level indents by three spaces, so level 1 gets 3 and level 2 gets 6.
		/// slavesExist is set before the visibility check, so hidden slaves still enable the toggle
		/// soft keys. Slave rows show "-" for angle because only increments apply.
		/// </summary>
		private void AddSlavesIteration(int indentation, Drive[] slaves)
		{
			if ((slaves == null) || (slaves.Length == 0))
			{
				return;
			}

			this.slavesExist = true;
			if (!this.slavesShow)
			{
				return;
			}

			for (int slave = 0; slave < slaves.Length; slave++)
			{
				ListViewItem lvi = new ListViewItem();
				lvi.Text = "";
				lvi.SubItems.Add(new string(' ', 3 * indentation) + slaves[slave].LoopType);
				lvi.SubItems.Add("-");
				lvi.SubItems.Add(String.Format("{0:F0}", slaves[slave].Increments));
				lvi.ImageIndex = 3;
				// link gui and data
				slaves[slave].Tag = lvi;
				this.listView.Items.Add(lvi);
				// try for slaves of the slaves
				this.AddSlavesIteration(indentation + 1, slaves[slave].Slaves);
			}

		}

		/// <summary>
		/// The row is found through the Tag set in FillListView; objects without a row are ignored.
		/// Only column 2, the angle, is rewritten.
		/// </summary>
		private void OnAxisPositionChanged(object sender, System.EventArgs ea)
		{
			Axis axis = (Axis)sender;
			if (axis == null)
			{
				return;
			}

			ListViewItem lvi = (ListViewItem)axis.Tag;
			if (lvi != null)
			{
				lvi.SubItems[2].Text = String.Format("{0:F2}", axis.AxisPosition.Value);
			}

		}

		/// <summary>
		/// Serves master drives and slaves alike; only column 3, the increments, is rewritten.
		/// </summary>
		private void OnIncrementPositionChanged(object sender, System.EventArgs ea)
		{
			Drive drive = (Drive)sender;
			if (drive == null)
			{
				return;
			}

			ListViewItem lvi = (ListViewItem)drive.Tag;
			if (lvi != null)
			{
				if (drive.Increments == System.Int32.MaxValue)
				{			
					lvi.SubItems[3].Text = "-";
				}
				else
				{
					lvi.SubItems[3].Text = String.Format("{0:F0}", drive.Increments);
				}
			}

		}

		/// <summary>
		/// The first call fills the list and then subscribes to each axis's position event and to
		/// the increment events of its master drive and of every slave level. Slaves are subscribed
		/// even while hidden, and their updates touch a row only through Tag.
		/// </summary>
		public override void StartDataRefresh()
		{
			if (!isDataRefreshStarted)
			{
				this.FillListView();

				if (axes != null)
				{
					for (int axis = 0; axis < axes.Length; axis++)
					{
						axes[axis].AxisPositionChanged += new System.EventHandler(this.OnAxisPositionChanged);
						axes[axis].MasterDrive.IncrementsChanged += new System.EventHandler(this.OnIncrementPositionChanged);
						this.StartDataRefreshSlaves(axes[axis].MasterDrive.Slaves);
					}
				}

				isDataRefreshStarted = true;
			}
		}

		private void StartDataRefreshSlaves(Drive[] slaves)
		{
			if ((slaves == null) || (slaves.Length == 0))
			{
				return;
			}

			for (int slave = 0; slave < slaves.Length; slave++)
			{
				slaves[slave].IncrementsChanged += new System.EventHandler(this.OnIncrementPositionChanged);
				this.StartDataRefreshSlaves(slaves[slave].Slaves);
			}
		}

		/// <summary>
		/// Removing a newly created delegate works because delegates compare equal when their
		/// target and method match, so these removals undo the additions made in StartDataRefresh.
		/// </summary>
		public override void StopDataRefresh()
		{
			if (isDataRefreshStarted)
			{
				if (axes != null)
				{
					for (int axis = 0; axis < axes.Length; axis++)
					{
						axes[axis].AxisPositionChanged -= new System.EventHandler(this.OnAxisPositionChanged);
						axes[axis].MasterDrive.IncrementsChanged -= new System.EventHandler(this.OnIncrementPositionChanged);
						this.StopDataRefreshSlaves(axes[axis].MasterDrive.Slaves);
					}
				}

				isDataRefreshStarted = false;
			}
		}

		private void StopDataRefreshSlaves(Drive[] slaves)
		{
			if ((slaves == null) || (slaves.Length == 0))
			{
				return;
			}

			for (int slave = 0; slave < slaves.Length; slave++)
			{
				slaves[slave].IncrementsChanged -= new System.EventHandler(this.OnIncrementPositionChanged);
				this.StopDataRefreshSlaves(slaves[slave].Slaves);
			}
		}

		#endregion

		#region multi language
		/// <summary>
		/// Column 0 is the icon column and keeps no text.
		/// </summary>
		public override void OnNewLanguage()
		{
			base.OnNewLanguage();

			this.Text = RobotPositionMonitor.GetLanguageString("AxisSpecific");
			this.listView.Columns[1].Text = RobotPositionMonitor.GetLanguageString("Axis");
			this.listView.Columns[2].Text = RobotPositionMonitor.GetLanguageString("Angle");
			this.listView.Columns[3].Text = RobotPositionMonitor.GetLanguageString("Increments");
		}
		#endregion

		/// <summary>
		/// Soft key bar: "skAxis" when no slaves exist, otherwise "skAxisShow" or "skAxisHide"
		/// depending on slavesShow. The cast assumes the page sits in the tab control inside the
		/// panel inside the plugin.
		/// </summary>
		public override void SetSoftKeyBar()
		{
			if (!slavesExist)
			{
				((RobotPositionMonitor)this.Parent.Parent.Parent).SetSKBar("skAxis");
			}
			else
			{
				if (this.slavesShow)
				{
					((RobotPositionMonitor)this.Parent.Parent.Parent).SetSKBar("skAxisShow");
				}
				else
				{
					((RobotPositionMonitor)this.Parent.Parent.Parent).SetSKBar("skAxisHide");
				}
			}
		}

		/// <summary>
		/// The list is rebuilt rather than filtered, because slave rows are only created when
		/// slavesShow is true.
		/// </summary>
		public void ToggleSlaves()
		{
			this.slavesShow = !this.slavesShow;
			this.FillListView();
			this.SetSoftKeyBar();
		}

		#region destruction
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
	
		#region windows forms designer
		/// <summary>
		/// imageList is created by the base constructor, so only its image stream is replaced here.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TPAxisSpecific));
			this.listView = new System.Windows.Forms.ListView();
			this.colIcon = new System.Windows.Forms.ColumnHeader();
			this.colAxis = new System.Windows.Forms.ColumnHeader();
			this.colAngle = new System.Windows.Forms.ColumnHeader();
			this.colInc = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// imageList
			//
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			// 
			// listView
			// 
			this.listView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.colIcon,
																					   this.colAxis,
																					   this.colAngle,
																					   this.colInc});
			this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView.FullRowSelect = true;
			this.listView.GridLines = true;
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(100, 424);
			this.listView.SmallImageList = this.imageList;
			this.listView.TabIndex = 0;
			this.listView.View = System.Windows.Forms.View.Details;
			// 
			// colIcon
			//
			this.colIcon.Text = "";
			this.colIcon.Width = 20;
			// 
			// colAxis
			//
			this.colAxis.Text = "Axis";
			this.colAxis.Width = 85;
			// 
			// colAngle
			//
			this.colAngle.Text = "Angle [deg]";
			this.colAngle.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colAngle.Width = 90;
			// 
			// colInc
			//
			this.colInc.Text = "Increment";
			this.colInc.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colInc.Width = 70;
			// 
			// TPAxisSpecific
			//
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.listView});
			this.Size = new System.Drawing.Size(100, 424);
			this.ResumeLayout(false);
		}
		#endregion
	}

	/// <summary>
	/// Cartesian page with a fixed list of 14 rows. The event handlers and OnNewLanguage write to
	/// rows by index, so the row order in FillListView is a contract shared by all three.
	/// </summary>
	public class TPCartesian : TabPageBase
	{
		#region local variables
		/// <summary>
		/// Necessary designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Its PosAct change event drives the position, orientation, status and turn rows.
		/// </summary>
		private BelneVel.KinematicsModel.Implementation.RobotVariables robotVar = null;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colValue;
		private System.Windows.Forms.ColumnHeader colUnit;
		private System.Windows.Forms.ListView listView;
		/// <summary>
		/// This label and the ones below are set in OnNewLanguage and used by FillListView, so rows
		/// built before the first language update get null labels.
		/// </summary>
		private string dbToolBase;
		private string dbTool;
		private string dbBase;
		private string dbPosition;
		private string dbOrientation;
		private string dbRobotPosition;
		private string mm;
		private string deg;
		private string bin;
		/// <summary>
		/// Subitem indices: 0 is name, 1 is value, 2 is unit.
		/// </summary>
		private int posName;
		private int posValue;
		private int posUnit;
		#endregion


		#region construction
		public TPCartesian()
		{
			InitializeComponent();

			this.robotVar = new RobotVariables();
			this.isDataRefreshStarted = false;

			// value columns
			this.posName = 0;
			this.posValue = 1;
			this.posUnit  = 2;
		}
		#endregion

		#region data refresh
		/// <summary>
		/// Rows: 0 tool/base header, 1 tool, 2 base, 3 position header, 4–6 X/Y/Z, 7 orientation
		/// header, 8–10 A/B/C, 11 robot position header, 12 S, 13 T. Values start as "0.00", "000"
		/// or "000000" until the first change event arrives.
		/// </summary>
		private void FillListView()
		{
			// clear list
			this.listView.Items.Clear();

			// fill list with task values
			AddListViewItem(this.dbToolBase, "", "");
			AddListViewItem("-", "-", this.dbTool);
			AddListViewItem("-", "-", this.dbBase);
			AddListViewItem(this.dbPosition, "", "");
			AddListViewItem("   X", string.Format("{0:F2}", 0), this.mm);
			AddListViewItem("   Y", string.Format("{0:F2}", 0), this.mm);
			AddListViewItem("   Z", string.Format("{0:F2}", 0), this.mm);
			AddListViewItem(this.dbOrientation, "", "");
			AddListViewItem("   A", string.Format("{0:F2}", 0), this.deg);
			AddListViewItem("   B", string.Format("{0:F2}", 0), this.deg);
			AddListViewItem("   C", string.Format("{0:F2}", 0), this.deg);
			AddListViewItem(this.dbRobotPosition, "", "");
			AddListViewItem("   S", string.Format("{0:000}", 0), this.bin);
			AddListViewItem("   T", string.Format("{0:000000}", 0), this.bin);
		}

		/// <summary>
		/// text goes in the name column, sub1 in the value column, sub2 in the unit column.
		/// </summary>
		private void AddListViewItem(string text, string sub1, string sub2)
		{
			ListViewItem lvi = new ListViewItem();
			lvi.Text = text;
			lvi.SubItems.Add(sub1);
			lvi.SubItems.Add(sub2);
			this.listView.Items.Add(lvi);
		}

		/// <summary>
		/// Needs all 14 rows, which StartDataRefresh builds before subscribing. X/Y/Z go to rows
		/// 4–6 and A/B/C to rows 8–10 with two decimals; status goes to row 12 padded to 3 digits
		/// and turn to row 13 padded to 6.
		/// </summary>
		private void OnPosActChanged(object sender, System.EventArgs ea)
		{
			// Base 2 gives the bit pattern without leading zeros, for example a status of 2 gives
			// "10", which PadBinary pads to "010".
			string status = System.Convert.ToString(robotVar.PosAct.Value.Status, 2);
			// For example, a turn of 5 gives "101", which PadBinary turns into "000101".
			string turn   = System.Convert.ToString(robotVar.PosAct.Value.Turn, 2);
			listView.Items[4].SubItems[this.posValue].Text = String.Format("{0:F2}", this.robotVar.PosAct.Value.X);
			listView.Items[5].SubItems[this.posValue].Text = String.Format("{0:F2}", this.robotVar.PosAct.Value.Y);
			listView.Items[6].SubItems[this.posValue].Text = String.Format("{0:F2}", this.robotVar.PosAct.Value.Z);
			listView.Items[8].SubItems[this.posValue].Text = String.Format("{0:F2}", this.robotVar.PosAct.Value.A);
			listView.Items[9].SubItems[this.posValue].Text = String.Format("{0:F2}", this.robotVar.PosAct.Value.B);
			listView.Items[10].SubItems[this.posValue].Text = String.Format("{0:F2}", this.robotVar.PosAct.Value.C);
			listView.Items[12].SubItems[this.posValue].Text = PadBinary(status, 3);
			listView.Items[13].SubItems[this.posValue].Text = PadBinary(turn, 6);
		}

		/// <summary>
		/// sender must be a ToolBaseModel. Row 1 shows "   name (index)" and the type tag; with no
		/// current tool it shows "   -" and "#NONE".
		/// </summary>
		private void OnToolChanged(object sender, System.EventArgs ea)
		{
			ToolBaseData currentTool = ((ToolBaseModel)sender).CurrentTool;
			if (currentTool != null)
			{
				listView.Items[1].SubItems[this.posName].Text = "   " + currentTool.Name + " (" + currentTool.Index.ToString() + ")";
				listView.Items[1].SubItems[this.posValue].Text = TransformType(currentTool.Type);
			}
			else
			{
				listView.Items[1].SubItems[this.posName].Text = "   -";
				listView.Items[1].SubItems[this.posValue].Text = TransformType(ToolBaseTypes.None);
			}
		}

		/// <summary>
		/// Same scheme as OnToolChanged, applied to the base in row 2.
		/// </summary>
		private void OnBaseChanged(object sender, System.EventArgs ea)
		{
			ToolBaseData currentBase = ((ToolBaseModel)sender).CurrentBase;
			if (currentBase != null)
			{
				listView.Items[2].SubItems[this.posName].Text = "   " + currentBase.Name + " (" + currentBase.Index.ToString() + ")";
				listView.Items[2].SubItems[this.posValue].Text = TransformType(currentBase.Type);
			}
			else
			{
				listView.Items[2].SubItems[this.posName].Text = "   -";
				listView.Items[2].SubItems[this.posValue].Text = TransformType(ToolBaseTypes.None);
			}
		}

		/// <summary>
		/// Type tag for the value column; any value not listed also gives "#NONE".
		/// </summary>
		private static string TransformType(ToolBaseTypes type)
		{
			switch (type)
			{
				case ToolBaseTypes.None:
					return "#NONE";
				case ToolBaseTypes.Base:
					return "#BASE";
				case ToolBaseTypes.Tool:
					return "#TCP";
				default:
					return "#NONE";
			}
		}

		/// <summary>
		/// Subscription errors are only traced, and the flag is still set, so a later call does not
		/// retry while StopDataRefresh still tries to remove the handlers.
		/// </summary>
		public override void StartDataRefresh()
		{
			if (this.robotVar == null)
			{
				return;
			}

			if (!isDataRefreshStarted)
			{
				this.FillListView();

				try
				{
					this.robotVar.PosAct.Changed += new System.EventHandler(this.OnPosActChanged);
					ToolBaseModel.Instance.ToolChanged += new System.EventHandler(this.OnToolChanged);
					ToolBaseModel.Instance.BaseChanged += new System.EventHandler(this.OnBaseChanged);
				}
				catch (Exception exc)
				{
					Trace.TraceError("Unexpected exeption in BelneVel.RobotPositionMonitor.TPCartesian.StartDataRefresh: {0}", exc.ToString());
				}

				isDataRefreshStarted = true;
			}
		}

		/// <summary>
		/// Mirrors StartDataRefresh; removal errors are traced, and the flag is cleared either way.
		/// </summary>
		public override void StopDataRefresh()
		{
			if (this.robotVar == null)
			{
				return;
			}

			if (isDataRefreshStarted)
			{
				try
				{
					this.robotVar.PosAct.Changed -= new System.EventHandler(this.OnPosActChanged);
					ToolBaseModel.Instance.ToolChanged -= new System.EventHandler(this.OnToolChanged);
					ToolBaseModel.Instance.BaseChanged -= new System.EventHandler(this.OnBaseChanged);	
				}
				catch (Exception exc)
				{
					Trace.TraceError("Unexpected exeption in BelneVel.RobotPositionMonitor.TPCartesian.StopDataRefresh: {0}", exc.ToString());
				}

				isDataRefreshStarted = false;
			}
		}
		#endregion

		#region multi language
		/// <summary>
		/// Caches the labels that FillListView uses and relabels rows in place only when all 14
		/// exist (Count &gt; 13), so an empty list is left alone. Units use the enum names "MM" and
		/// "Degree" as keys.
		/// </summary>
		public override void OnNewLanguage()
		{
			// Update title text
			base.OnNewLanguage();

			this.Text = RobotPositionMonitor.GetLanguageString("Cartesian");
			this.listView.Columns[0].Text = RobotPositionMonitor.GetLanguageString("Name");
			this.listView.Columns[1].Text = RobotPositionMonitor.GetLanguageString("Value");
			this.listView.Columns[2].Text = RobotPositionMonitor.GetLanguageString("Unit");
			this.dbToolBase = RobotPositionMonitor.GetLanguageString("ToolBase");
			this.dbTool = RobotPositionMonitor.GetLanguageString("Tool");
			this.dbBase = RobotPositionMonitor.GetLanguageString("Base");
			this.dbPosition = RobotPositionMonitor.GetLanguageString("Position");
			this.dbOrientation = RobotPositionMonitor.GetLanguageString("Orientation");
			this.dbRobotPosition = RobotPositionMonitor.GetLanguageString("RobotPosition");
			
			this.mm = RobotPositionMonitor.GetLanguageString(AxisPositionUnits.MM.ToString());
			this.deg = RobotPositionMonitor.GetLanguageString(AxisPositionUnits.Degree.ToString());
			this.bin = RobotPositionMonitor.GetLanguageString("Binary");

			if (listView.Items.Count > 13)
			{
				listView.Items[0].Text = this.dbToolBase;
				listView.Items[1].SubItems[this.posUnit].Text = this.dbTool;
				listView.Items[2].SubItems[this.posUnit].Text = this.dbBase;
				listView.Items[3].Text = this.dbPosition;
				listView.Items[4].SubItems[this.posUnit].Text = this.mm;
				listView.Items[5].SubItems[this.posUnit].Text = this.mm;
				listView.Items[6].SubItems[this.posUnit].Text = this.mm;
				listView.Items[7].Text = this.dbOrientation;
				listView.Items[8].SubItems[this.posUnit].Text = this.deg;
				listView.Items[9].SubItems[this.posUnit].Text = this.deg;
				listView.Items[10].SubItems[this.posUnit].Text = this.deg;
				listView.Items[11].Text = this.dbRobotPosition; 
				listView.Items[12].SubItems[this.posUnit].Text = this.bin;
				listView.Items[13].SubItems[this.posUnit].Text = this.bin;
			}
		}
		#endregion

		/// <summary>
		/// Left-pads with zeros up to length and leaves longer strings as they are: ("10", 3) gives
		/// "010" and ("1111", 3) stays "1111".
		/// </summary>
		private static string PadBinary(string val, int length)
		{
			while (val.Length < length)
			{
				val = "0" + val;
			}
			return val;
		}

		/// <summary>
		/// This page has a single soft key bar, "skCart".
		/// </summary>
		public override void SetSoftKeyBar()
		{
			((RobotPositionMonitor)this.Parent.Parent.Parent).SetSKBar("skCart");
		}

		#region destruction
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
	
		#region windows forms designer
		/// <summary>
		/// imageList is created by the base constructor, so this method only replaces its image
		/// stream.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TPCartesian));
			this.listView = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colValue = new System.Windows.Forms.ColumnHeader();
			this.colUnit = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			// 
			// listView
			// 
			this.listView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.colName,
																					   this.colValue,
																					   this.colUnit});
			this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView.FullRowSelect = true;
			this.listView.GridLines = true;
			this.listView.Location = new System.Drawing.Point(17, 17);
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(245, 400);
			this.listView.TabIndex = 0;
			this.listView.View = System.Windows.Forms.View.Details;
			// 
			// colName
			//
			this.colName.Text = "Name";
			this.colName.Width = 140;
			// 
			// colValue
			//
			this.colValue.Text = "Value";
			this.colValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colValue.Width = 65;
			// 
			// colUnit
			//
			this.colUnit.Text = "Unit";
			// 
			// TPCartesian
			//
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.listView});
			this.Size = new System.Drawing.Size(245, 400);
			this.ResumeLayout(false);
		}
		#endregion
	}

}
