// Stand-in for the operator panel's plug-in framework (BelneVel.PlugIn), a part of the panel's host
// program that cannot be had: only what the plug-in and the example host call.
using System;
using System.Drawing;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;

namespace BelneVel.PlugIn
{
	#region attributes
	public enum PlugInRole
	{
		Controller
	}
	public enum PlugInLoadingType
	{
		StartUp
	}
	public enum DispPlacement
	{
		RightSideBar
	}
	public enum DispMode
	{
		Extensions
	}
	public enum CmdBarMode
	{
		Right
	}

	/// <summary>
	/// Role of a plug-in and when the host loads it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class PlugInQualityAttribute : Attribute
	{
		public PlugInQualityAttribute(PlugInRole role)
		{
		}
		public PlugInLoadingType LoadingType { get; set; }
		public bool CanUnLoad { get; set; }
	}

	/// <summary>
	/// Where the host places a plug-in, and the modes it creates it with.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class PlugInPlacementAttribute : Attribute
	{
		public PlugInPlacementAttribute(DispPlacement placement)
		{
		}
		public DispMode DisplayMode { get; set; }
		public CmdBarMode CommandBarMode { get; set; }
	}
	#endregion

	/// <summary>
	/// Marks a class as a plug-in of the panel.
	/// </summary>
	public interface IPlugIn
	{
	}

	/// <summary>
	/// What the host tells a plug-in of itself on connection.
	/// </summary>
	public class PlugInInfo
	{
		public string ModuleName;
	}

	/// <summary>
	/// Base of a plug-in: the plug-in calls its protected members, the host its public ones.
	/// </summary>
	public class PlugInBase : UserControl
	{
		#region local variables
		protected IKRCModel krcModel;
		protected PlugInInfo thisPlugIn;
		private CommandItem[] commandMap = new CommandItem[0];
		#endregion

		#region construction
		public PlugInBase(DispMode dispMode, CmdBarMode cmdBarMode)
		{
		}
		#endregion

		#region plug-in side
		protected void SetCommandMap(CommandItem[] commandMap)
		{
			this.commandMap = commandMap;
		}
		protected void SetPreferedSize(Size size)
		{
			this.PreferedSize = size;
		}
		protected void SetSoftKeyBar(string softKeyBar)
		{
			this.SoftKeyBar = softKeyBar;
			if (this.SoftKeyBarChanged != null)
			{
				this.SoftKeyBarChanged(this, EventArgs.Empty);
			}
		}
		protected virtual void OnConnection()
		{
		}
		protected virtual void OnDisconnection()
		{
		}
		protected virtual void OnNewLanguage()
		{
		}
		protected virtual void OnCancel()
		{
		}
		#endregion

		#region host side
		/// <summary>
		/// Name of the soft-key bar that the plug-in set last.
		/// </summary>
		public string SoftKeyBar { get; private set; }
		public event EventHandler SoftKeyBarChanged;
		public Size PreferedSize { get; private set; }

		public void Connect(IKRCModel model, string moduleName)
		{
			this.krcModel = model;
			this.thisPlugIn = new PlugInInfo();
			this.thisPlugIn.ModuleName = moduleName;
			this.OnConnection();
		}
		public void NewLanguage()
		{
			this.OnNewLanguage();
		}
		public virtual void Show(object[] parameter)
		{
			base.Show();
		}
		/// <summary>
		/// Runs the handler that the command map holds for the command id.
		/// </summary>
		public void Execute(short id, object[] args)
		{
			foreach (CommandItem item in this.commandMap)
			{
				if (item.Id == id)
				{
					item.Handler(args);
				}
			}
		}
		public void Cancel()
		{
			this.OnCancel();
		}
		public void Disconnect()
		{
			this.OnDisconnection();
		}
		#endregion
	}
}
