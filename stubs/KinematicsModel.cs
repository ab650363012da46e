// Stand-in for the robot controller and the host's kinematics model (BelneVel.KinematicsModel), which
// cannot be had: RobotController reads the robot's state from a plain robot state file, at start and
// again on each change, and each changed value raises its event with the changed object as sender.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using BelneVel.KinematicsModel.Implementation;

namespace BelneVel.KinematicsModel
{
	public enum AxisPositionUnits
	{
		MM,
		Degree
	}

	public enum ToolBaseTypes
	{
		None,
		Base,
		Tool
	}

	public class AxisPosition
	{
		public double Value;
	}

	/// <summary>
	/// A drive with its increments (Int32.MaxValue where it has none) and its slave drives.
	/// </summary>
	public class Drive
	{
		internal List<Drive> slaves = new List<Drive>();

		public Drive(string loopType, int increments)
		{
			this.LoopType = loopType;
			this.Increments = increments;
		}
		public string LoopType { get; private set; }
		public int Increments { get; private set; }
		public Drive[] Slaves
		{
			get { return this.slaves.ToArray(); }
		}
		public object Tag { get; set; }
		public event EventHandler IncrementsChanged;

		internal void Update(Drive read)
		{
			if (this.Increments != read.Increments)
			{
				this.Increments = read.Increments;
				if (this.IncrementsChanged != null)
				{
					this.IncrementsChanged(this, EventArgs.Empty);
				}
			}
			for (int slave = 0; slave < Math.Min(this.slaves.Count, read.slaves.Count); slave++)
			{
				this.slaves[slave].Update(read.slaves[slave]);
			}
		}
	}

	public class Axis
	{
		public Axis(string name, double angle, Drive masterDrive, bool isExternal)
		{
			this.Name = name;
			this.AxisPosition = new AxisPosition();
			this.AxisPosition.Value = angle;
			this.MasterDrive = masterDrive;
			this.IsExternal = isExternal;
		}
		public string Name { get; private set; }
		public AxisPosition AxisPosition { get; private set; }
		public Drive MasterDrive { get; private set; }
		public bool IsExternal { get; private set; }
		public object Tag { get; set; }
		public event EventHandler AxisPositionChanged;

		internal void Update(Axis read)
		{
			if (this.AxisPosition.Value != read.AxisPosition.Value)
			{
				this.AxisPosition.Value = read.AxisPosition.Value;
				if (this.AxisPositionChanged != null)
				{
					this.AxisPositionChanged(this, EventArgs.Empty);
				}
			}
			this.MasterDrive.Update(read.MasterDrive);
		}
	}

	/// <summary>
	/// The robot's axes. Axes returns the same objects until Refresh() takes the axis list last read.
	/// </summary>
	public class KinematicsModel
	{
		public static readonly KinematicsModel Instance = new KinematicsModel();
		private Axis[] read = new Axis[0];
		private Axis[] axes = new Axis[0];

		public Axis[] Axes
		{
			get { return this.axes; }
		}
		public void Refresh()
		{
			this.axes = this.read;
		}
		internal void Update(Axis[] read)
		{
			this.read = read;
			for (int axis = 0; axis < Math.Min(this.axes.Length, read.Length); axis++)
			{
				this.axes[axis].Update(read[axis]);
			}
		}
	}

	public class ToolBaseData
	{
		public ToolBaseData(int index, string name, ToolBaseTypes type)
		{
			this.Index = index;
			this.Name = name;
			this.Type = type;
		}
		public int Index { get; private set; }
		public string Name { get; private set; }
		public ToolBaseTypes Type { get; private set; }
	}

	/// <summary>
	/// The current tool and base, null where there is none. A handler added to ToolChanged or
	/// BaseChanged gets the current value at once, as a variable monitor delivers its first reading.
	/// </summary>
	public class ToolBaseModel
	{
		public static readonly ToolBaseModel Instance = new ToolBaseModel();
		private EventHandler toolChanged;
		private EventHandler baseChanged;

		public ToolBaseData CurrentTool { get; private set; }
		public ToolBaseData CurrentBase { get; private set; }
		public event EventHandler ToolChanged
		{
			add { this.toolChanged += value; value(this, EventArgs.Empty); }
			remove { this.toolChanged -= value; }
		}
		public event EventHandler BaseChanged
		{
			add { this.baseChanged += value; value(this, EventArgs.Empty); }
			remove { this.baseChanged -= value; }
		}

		internal void Update(ToolBaseData tool, ToolBaseData currentBase)
		{
			if (!Same(this.CurrentTool, tool))
			{
				this.CurrentTool = tool;
				if (this.toolChanged != null)
				{
					this.toolChanged(this, EventArgs.Empty);
				}
			}
			if (!Same(this.CurrentBase, currentBase))
			{
				this.CurrentBase = currentBase;
				if (this.baseChanged != null)
				{
					this.baseChanged(this, EventArgs.Empty);
				}
			}
		}
		private static bool Same(ToolBaseData a, ToolBaseData b)
		{
			return (a == null) ? (b == null) : ((b != null) && (a.Index == b.Index) && (a.Name == b.Name) && (a.Type == b.Type));
		}
	}

	/// <summary>
	/// The robot controller: reads the robot state file into the models.
	/// </summary>
	public static class RobotController
	{
		private static FileSystemWatcher watcher;

		/// <summary>
		/// Reads the robot state file. Its lines: "axis NAME ANGLE INCREMENTS [external]"; below a
		/// drive its slave drives, indented two spaces a level, "LOOPTYPE INCREMENTS"; "tool INDEX NAME
		/// TYPE" and "base INDEX NAME TYPE", or "tool none" and "base none"; "pos X Y Z A B C S T".
		/// INCREMENTS "-" is none; lines starting with "#" are comments.
		/// </summary>
		public static void Load(string path)
		{
			List<Axis> axes = new List<Axis>();
			List<Drive> drives = new List<Drive>();	// the last drive read on each level
			ToolBaseData tool = null;
			ToolBaseData currentBase = null;
			Position position = RobotVariables.posAct.Value;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] word = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				int level = (line.Length - line.TrimStart().Length) / 2;
				if ((word.Length == 0) || word[0].StartsWith("#"))
				{
					continue;
				}
				if (level > 0)
				{
					Drive slave = new Drive(word[0], Increments(word[1]));
					drives[level - 1].slaves.Add(slave);
					drives.RemoveRange(level, drives.Count - level);
					drives.Add(slave);
				}
				else if (word[0] == "axis")
				{
					drives.Clear();
					drives.Add(new Drive(null, Increments(word[3])));
					axes.Add(new Axis(word[1], Number(word[2]), drives[0], (word.Length > 4) && (word[4] == "external")));
				}
				else if (word[0] == "tool")
				{
					tool = ToolBase(word);
				}
				else if (word[0] == "base")
				{
					currentBase = ToolBase(word);
				}
				else if (word[0] == "pos")
				{
					position.X = Number(word[1]);
					position.Y = Number(word[2]);
					position.Z = Number(word[3]);
					position.A = Number(word[4]);
					position.B = Number(word[5]);
					position.C = Number(word[6]);
					position.Status = int.Parse(word[7]);
					position.Turn = int.Parse(word[8]);
				}
			}
			RobotVariables.posAct.Update(position);
			ToolBaseModel.Instance.Update(tool, currentBase);
			KinematicsModel.Instance.Update(axes.ToArray());
		}

		/// <summary>
		/// Reads the robot state file again on each change, on the thread of the synchronizing object.
		/// </summary>
		public static void Watch(string path, ISynchronizeInvoke synchronizingObject)
		{
			path = Path.GetFullPath(path);
			watcher = new FileSystemWatcher(Path.GetDirectoryName(path), Path.GetFileName(path));
			watcher.SynchronizingObject = synchronizingObject;
			FileSystemEventHandler reload = delegate
			{
				try
				{
					Load(path);
				}
				catch (Exception)
				{
					// a file still being written; its next change reads it whole
				}
			};
			watcher.Changed += reload;
			watcher.Created += reload;
			watcher.Renamed += delegate { reload(null, null); };
			watcher.EnableRaisingEvents = true;
		}

		private static double Number(string word)
		{
			return double.Parse(word, CultureInfo.InvariantCulture);
		}
		private static int Increments(string word)
		{
			return (word == "-") ? Int32.MaxValue : int.Parse(word);
		}
		private static ToolBaseData ToolBase(string[] word)
		{
			return (word[1] == "none") ? null : new ToolBaseData(int.Parse(word[1]), word[2], (ToolBaseTypes)Enum.Parse(typeof(ToolBaseTypes), word[3]));
		}
	}
}

namespace BelneVel.KinematicsModel.Implementation
{
	public struct Position
	{
		public double X, Y, Z, A, B, C;
		public int Status, Turn;
	}

	/// <summary>
	/// A monitored robot variable. A handler added to Changed gets the current value at once, as a
	/// variable monitor delivers its first reading.
	/// </summary>
	public class PositionVariable
	{
		private EventHandler changed;

		public Position Value { get; private set; }
		public event EventHandler Changed
		{
			add { this.changed += value; value(this, EventArgs.Empty); }
			remove { this.changed -= value; }
		}

		internal void Update(Position value)
		{
			if (!value.Equals(this.Value))
			{
				this.Value = value;
				if (this.changed != null)
				{
					this.changed(this, EventArgs.Empty);
				}
			}
		}
	}

	/// <summary>
	/// The robot's variables; all instances share the controller's values.
	/// </summary>
	public class RobotVariables
	{
		internal static readonly PositionVariable posAct = new PositionVariable();

		public PositionVariable PosAct
		{
			get { return posAct; }
		}
	}
}
