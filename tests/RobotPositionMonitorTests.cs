// Tests of what the plug-in does, each through the plug-in as the example host joins it, on a robot state
// file of the test's own.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BelneVel.KinematicsModel;
using BelneVel.RobotPositionMonitor.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelneVel.RobotPositionMonitor.Tests
{
	/// <summary>
	/// Each test gets a new instance, so it runs on its own fresh host and temp file. The models
	/// and RobotController are static and shared, so parallel test runs are turned off.
	/// </summary>
	public class RobotPositionMonitorTests : IDisposable
	{
		/// <summary>
		/// In this state, A2's "-" reads as Int32.MaxValue. A3's master drive has a slave Gear (two
		/// spaces, level 1) that has a slave Motor (four spaces, level 2). E1 is external. The pos
		/// line is X Y Z A B C, then Status 2 and Turn 35.
		/// </summary>
		private const string state =
			"axis A1 1.5 100\naxis A2 -2 -\naxis A3 3 300\n  Gear 30\n    Motor 31\naxis E1 4 400 external\n" +
			"tool 1 Gripper Tool\nbase 2 Table Base\npos 1 2.5 -3 4 5 6 2 35\n";
		private string path = Path.GetTempFileName();
		private HostForm host;

		/// <summary>
		/// The state is loaded before the host is built, so the models already hold it when the
		/// plug-in connects and shows.
		/// </summary>
		public RobotPositionMonitorTests()
		{
			this.Load(state);
			this.host = new HostForm("ShowCartesian");
			this.host.Show();
		}
		public void Dispose()
		{
			this.host.Dispose();
			File.Delete(this.path);
		}

		/// <summary>
		/// Watch is never called here, so each Load raises its change events on the test thread
		/// before the next assertion runs.
		/// </summary>
		private void Load(string text)
		{
			File.WriteAllText(this.path, text);
			RobotController.Load(this.path);
		}
		private TabControl Tabs
		{
			// This depends on the TabControl being the first child of the plug-in's first child.
			get { return (TabControl)this.host.PlugIn.Controls[0].Controls[0]; }
		}
		private ListView List(int page)
		{
			return (ListView)this.Tabs.TabPages[page].Controls[0];
		}
		private string Cell(int page, int row, int column)
		{
			return this.List(page).Items[row].SubItems[column].Text;
		}
		/// <summary>
		/// Clicks the example's soft-key button with the text.
		/// </summary>
		private void Press(string text)
		{
			// The host's children are the language combo, the soft-key panel and the plug-in.
			// Buttons sit one level down, in the panel.
			foreach (Control control in this.host.Controls)
			{
				foreach (Control button in control.Controls)
				{
					if ((button is Button) && (button.Text == text))
					{
						((Button)button).PerformClick();
						return;
					}
				}
			}
			Assert.Fail("no soft key " + text);
		}

		[Fact]
		public void StartUpDocksTheConnectedPlugInAtItsWidthInEnglish()
		{
			Assert.Equal(DockStyle.Right, this.host.PlugIn.Dock);
			// 245 is the plug-in's PreferedSize width, which the host copies into Width.
			Assert.Equal(245, this.host.PlugIn.Width);
			Assert.Equal("Robot position", this.host.Text);
			Assert.Equal("Cartesian", this.Tabs.TabPages[0].Text);
		}

		[Fact]
		public void ShowSelectsTheNamedPageAndItsSoftKeyBar()
		{
			Assert.Equal(0, this.Tabs.SelectedIndex);
			Assert.Equal("skCart", this.host.PlugIn.SoftKeyBar);
			this.host.PlugIn.Show(new object[] { "ShowAxisSpecific" });
			Assert.Equal(1, this.Tabs.SelectedIndex);
			Assert.Equal("skAxisHide", this.host.PlugIn.SoftKeyBar);
			// The test expects a page name the plug-in does not know to fall back to the Cartesian
			// page and its bar.
			this.host.PlugIn.Show(new object[] { "Unknown" });
			Assert.Equal(0, this.Tabs.SelectedIndex);
			Assert.Equal("skCart", this.host.PlugIn.SoftKeyBar);
		}

		[Fact]
		public void SoftKeysAndTabClicksSwitchPages()
		{
			this.Press("Axis-specific");
			Assert.Equal(1, this.Tabs.SelectedIndex);
			Assert.Equal("skAxisHide", this.host.PlugIn.SoftKeyBar);
			this.Press("Cartesian");
			Assert.Equal(0, this.Tabs.SelectedIndex);
			Assert.Equal("skCart", this.host.PlugIn.SoftKeyBar);

			this.Tabs.SelectedIndex = 1;
			// OnClick is protected, so it is called through reflection. Setting SelectedIndex
			// alone does not raise a click.
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this.Tabs, new object[] { EventArgs.Empty });
			Assert.Equal("skAxisHide", this.host.PlugIn.SoftKeyBar);
		}

		[Fact]
		public void NewLanguageRelabelsTitlePagesColumnsAndFilledRows()
		{
			((ComboBox)this.host.Controls[0]).SelectedIndex = 1;
			// Index 1 is the second entry of the module's "Languages" section. The change handler
			// sets Current, calls NewLanguage, copies the title and rebuilds the buttons. The
			// Press at the end only finds its button if that rebuild happened.
			Assert.Equal("Roboterposition", this.host.Text);
			Assert.Equal("Kartesisch", this.Tabs.TabPages[0].Text);
			Assert.Equal("Achsspezifisch", this.Tabs.TabPages[1].Text);
			Assert.Equal("Wert", this.List(0).Columns[1].Text);
			Assert.Equal("Inkremente", this.List(1).Columns[3].Text);
			Assert.Equal("Werkzeug/Basis", this.Cell(0, 0, 0));
			Assert.Equal("Werkzeug", this.Cell(0, 1, 2));
			Assert.Equal("Grad", this.Cell(0, 8, 2));
			this.Press("Achsspezifisch");
		}

		[Fact]
		public void CancelAndDisconnectionStopLiveDataUntilTheNextShow()
		{
			this.host.PlugIn.Cancel();
			this.Load(state.Replace("pos 1 ", "pos 7 ").Replace("A1 1.5", "A1 8"));
			// Cancelled, the pages keep the old X (1.00, row 4) and the old A1 angle (1.50).
			Assert.Equal("1.00", this.Cell(0, 4, 1));
			Assert.Equal("1.50", this.Cell(1, 0, 2));

			this.host.PlugIn.Show(new object[] { "ShowCartesian" });
			this.Load(state.Replace("pos 1 ", "pos 9 ").Replace("A1 1.5", "A1 10"));
			// Show resumes updates, so the next Load reaches both pages.
			Assert.Equal("9.00", this.Cell(0, 4, 1));
			Assert.Equal("10.00", this.Cell(1, 0, 2));

			this.host.PlugIn.Disconnect();
			this.Load(state);
			// After Disconnect, reloading pos 1 leaves the 9.00 that was last shown.
			Assert.Equal("9.00", this.Cell(0, 4, 1));
		}

		[Fact]
		public void PositionChangeRewritesTwoDecimalsAndPaddedBinary()
		{
			Assert.Equal("2.50", this.Cell(0, 5, 1));
			// Status 2 shows as "010" (three digits) and Turn 35 as "100011" (six digits). After
			// the change, Status 9 shows as "1001", wider than three digits and not cut. Turn 5
			// pads to "000101".
			Assert.Equal("010", this.Cell(0, 12, 1));
			Assert.Equal("100011", this.Cell(0, 13, 1));
			this.Load(state.Replace("pos 1 2.5 -3 4 5 6 2 35", "pos 1.5 2 -3.25 4 5 -6.5 9 5"));
			// Rows 4 to 13 are X, Y, Z, a blank row, A, B, C, a blank row, S and T.
			string[] values = { "1.50", "2.00", "-3.25", "", "4.00", "5.00", "-6.50", "", "1001", "000101" };
			for (int row = 4; row < 14; row++)
			{
				Assert.Equal(values[row - 4], this.Cell(0, row, 1));
			}
		}

		[Fact]
		public void ToolAndBaseRowsShowNameIndexAndTypeOrNone()
		{
			Assert.Equal("   Gripper (1)", this.Cell(0, 1, 0));
			Assert.Equal("#TCP", this.Cell(0, 1, 1));
			Assert.Equal("   Table (2)", this.Cell(0, 2, 0));
			Assert.Equal("#BASE", this.Cell(0, 2, 1));
			this.Load(state.Replace("tool 1 Gripper Tool", "tool none").Replace("base 2 Table Base", "base none"));
			Assert.Equal("   -", this.Cell(0, 1, 0));
			Assert.Equal("#NONE", this.Cell(0, 1, 1));
			Assert.Equal("   -", this.Cell(0, 2, 0));
			Assert.Equal("#NONE", this.Cell(0, 2, 1));
		}

		[Fact]
		public void AxisPageListsAxesAndRewritesAngleAndIncrements()
		{
			ListView list = this.List(1);
			Assert.Equal(new[] { "A1", "1.50", "100" }, new[] { this.Cell(1, 0, 1), this.Cell(1, 0, 2), this.Cell(1, 0, 3) });
			Assert.Equal("-", this.Cell(1, 1, 3));
			// A1 and A2 share index 1. A3, which has slaves, gets 4 and the external E1 gets 2.
			Assert.Equal(new[] { 1, 1, 4, 2 }, new[] { list.Items[0].ImageIndex, list.Items[1].ImageIndex, list.Items[2].ImageIndex, list.Items[3].ImageIndex });
			this.Load(state.Replace("A1 1.5 100", "A1 1.25 -").Replace("A2 -2 -", "A2 -2 200"));
			Assert.Equal("1.25", this.Cell(1, 0, 2));
			Assert.Equal("-", this.Cell(1, 0, 3));
			Assert.Equal("200", this.Cell(1, 1, 3));
		}

		[Fact]
		public void SlaveSoftKeysShowAndHideNestedSlaveDrives()
		{
			this.Press("Axis-specific");
			this.Press("Show slaves");
			Assert.Equal("skAxisShow", this.host.PlugIn.SoftKeyBar);
			// With slaves shown, Gear and Motor follow A3 at three spaces of indent per level, and
			// E1 moves down to row 5.
			Assert.Equal(new[] { "   Gear", "30", "      Motor", "31", "E1" }, new[] { this.Cell(1, 3, 1), this.Cell(1, 3, 3), this.Cell(1, 4, 1), this.Cell(1, 4, 3), this.Cell(1, 5, 1) });
			Assert.Equal(3, this.List(1).Items[4].ImageIndex);
			// The new increment reaches Motor through Axis.Update, then MasterDrive.Update, then
			// each slave's Update in turn.
			this.Load(state.Replace("Motor 31", "Motor 32"));
			Assert.Equal("32", this.Cell(1, 4, 3));

			this.Press("Hide slaves");
			Assert.Equal("skAxisHide", this.host.PlugIn.SoftKeyBar);
			Assert.Equal(4, this.List(1).Items.Count);

			// With a single axis and no slave drives, a new host expects the plain "skAxis" bar,
			// with no slave keys.
			this.Load("axis A1 0 0\n");
			using (HostForm noSlaves = new HostForm("ShowAxisSpecific"))
			{
				Assert.Equal("skAxis", noSlaves.PlugIn.SoftKeyBar);
			}
		}
	}
}
