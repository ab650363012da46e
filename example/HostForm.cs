// The example start: does the operator panel host's part for the plug-in and no more. Its argument is a
// robot state file (the sample beside the exe by default), then the page to show (ShowCartesian by default).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelneVel.KinematicsModel;
using BelneVel.KRCModel;
using BelneVel.PlugIn;

namespace BelneVel.RobotPositionMonitor.Example
{
	/// <summary>
	/// A window with the plug-in docked on the right, a row of buttons for its current soft-key bar
	/// and a choice of the module's languages.
	/// </summary>
	public class HostForm : System.Windows.Forms.Form
	{
		#region constants
		private const string moduleName = "RobotPositionMonitor";
		#endregion

		#region local variables
		private System.Windows.Forms.ComboBox languages;
		private System.Windows.Forms.FlowLayoutPanel softKeys;
		private HostModel model;
		public readonly RobotPositionMonitor PlugIn;
		#endregion

		#region construction
		public HostForm(string page)
		{
			InitializeComponent();

			this.model = new HostModel(AppDomain.CurrentDomain.BaseDirectory);
			PlugInPlacementAttribute placement = (PlugInPlacementAttribute)Attribute.GetCustomAttribute(typeof(RobotPositionMonitor), typeof(PlugInPlacementAttribute));
			this.PlugIn = new RobotPositionMonitor(placement.DisplayMode, placement.CommandBarMode);
			this.PlugIn.Dock = System.Windows.Forms.DockStyle.Right;
			this.PlugIn.Width = this.PlugIn.PreferedSize.Width;
			this.PlugIn.SoftKeyBarChanged += new System.EventHandler(this.OnSoftKeyBarChanged);
			this.Controls.Add(this.PlugIn);
			this.PlugIn.Connect(this.model, moduleName);

			foreach (KeyValuePair<string, string> language in this.model.Language.GetSection(moduleName, "Languages"))
			{
				this.languages.Items.Add(language);
			}
			this.languages.SelectedIndex = 0;
			this.PlugIn.Show(new object[] { page });
		}
		#endregion

		#region event handling
		private void languages_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.model.Language.Current = ((KeyValuePair<string, string>)this.languages.SelectedItem).Key;
			this.PlugIn.NewLanguage();
			this.Text = this.PlugIn.Text;
			this.OnSoftKeyBarChanged(this, e);
		}

		/// <summary>
		/// A button for each soft key of the current bar, running its command through the plug-in.
		/// </summary>
		private void OnSoftKeyBarChanged(object sender, System.EventArgs e)
		{
			this.softKeys.Controls.Clear();
			foreach (KeyValuePair<string, string> softKey in this.model.Language.GetSection(moduleName, this.PlugIn.SoftKeyBar))
			{
				string[] command = softKey.Value.Split(' ');
				Button button = new Button();
				button.AutoSize = true;
				button.Text = this.model.Language.GetLanguageString(moduleName, softKey.Key);
				button.Click += delegate { this.PlugIn.Execute(short.Parse(command[0]), command.Skip(1).ToArray()); };
				this.softKeys.Controls.Add(button);
			}
		}

		protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e)
		{
			this.PlugIn.Cancel();
			this.PlugIn.Disconnect();
			base.OnFormClosed(e);
		}
		#endregion

		#region windows forms designer
		private void InitializeComponent()
		{
			this.languages = new System.Windows.Forms.ComboBox();
			this.softKeys = new System.Windows.Forms.FlowLayoutPanel();
			this.SuspendLayout();
			// 
			// languages
			// 
			this.languages.DisplayMember = "Value";
			this.languages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.languages.Location = new System.Drawing.Point(8, 8);
			this.languages.Name = "languages";
			this.languages.SelectedIndexChanged += new System.EventHandler(this.languages_SelectedIndexChanged);
			// 
			// softKeys
			// 
			this.softKeys.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.softKeys.Height = 34;
			this.softKeys.Name = "softKeys";
			// 
			// HostForm
			// 
			this.ClientSize = new System.Drawing.Size(520, 420);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.languages,
																		  this.softKeys});
			this.Name = "HostForm";
			this.ResumeLayout(false);
		}
		#endregion

		[STAThread]
		public static void Main(string[] args)
		{
			string stateFile = (args.Length > 0) ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "robot-state.txt");
			RobotController.Load(stateFile);
			HostForm form = new HostForm((args.Length > 1) ? args[1] : "ShowCartesian");
			RobotController.Watch(stateFile, form);
			Application.Run(form);
		}
	}
}
