/*
 * Drives the IO view end to end from test data. Each test writes the project XML and the
 * controller text from the two constants into a fresh temporary folder, opens the view through
 * Program.CreateView and shows it, then works it through its menu items, taps and keypad buttons.
 * The controller raises signal changes on its own thread, including one event with the current
 * value on each new subscription, so row values arrive late and checks poll with WaitFor. Private
 * lists are read by reflection, and Dispose closes every open form and removes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Processes.PickMaster;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
using ComboBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox;

/// <summary>
/// Drives PmViewIO as the start builds it, on a small project and controller, as a user does:
/// the menus, a tap on a row, the keypad's keys and the Close item.
/// </summary>
public class ViewTests : IDisposable
{
	/// <summary>
	/// Three tools cover the group output cases: Vacuum's goTool exists on the controller, Fingers
	/// names goAbsent, which the controller lacks, and Unconfigured has no GroupOutput at all.
	/// doMissing is also absent from the controller.
	/// </summary>
	const string Project = @"<Project Name='Test'>
		<Workarea Name='Conveyor' Type='1'><Signal Name='diPresent'/><Signal Name='doRun'/><Signal Name='goSpeed'/><Signal Name='giLayer'/></Workarea>
		<Workarea Name='Pallet' Type='2'><Signal Name='doLock'/><Signal Name='doMissing'/></Workarea>
		<Tool Name='Vacuum' GroupOutput='goTool'>
			<Signal Name='doBlow'/>
			<Activator Name='Cup' Type='Vacuum' States='2' Bits='0'/>
			<Activator Name='Clamp' Type='Clamp' States='3' Bits='1 2'/>
			<Config Name='Both'><Zone Name='Zone' Type='Mixed'><Activator Name='Cup'/><Activator Name='Clamp'/></Zone></Config>
		</Tool>
		<Tool Name='Fingers' GroupOutput='goAbsent'>
			<Signal Name='doFinger'/>
			<Activator Name='Finger' Type='Finger' States='2' Bits='0'/>
			<Config Name='Fingers'><Zone Name='Hand' Type='Finger'><Activator Name='Finger'/></Zone></Config>
		</Tool>
		<Tool Name='Unconfigured'>
			<Signal Name='doFinger'/>
			<Activator Name='Finger' Type='Finger' States='2' Bits='0'/>
			<Config Name='Fingers'><Zone Name='Hand' Type='Finger'><Activator Name='Finger'/></Zone></Config>
		</Tool>
		<Controller Name='Robot'><Signal Name='doError'/><Signal Name='goCode'/></Controller>
	</Project>";

	/// <summary>
	/// One signal a line as name, type, bit count, start value and an optional readonly; the
	/// maximum is 2^bits - 1, so goSpeed is at most 15 and goTool at most 7. It starts with a line
	/// break, so the version line written before it ends there.
	/// </summary>
	const string Signals = @"
		diPresent DI 1 1
		doRun DO 1 0
		goSpeed GO 4 5
		giLayer GI 4 3
		doLock DO 1 1 readonly
		goTool GO 3 1
		doBlow DO 1 0
		doFinger DO 1 0
		doError DO 1 0
		goCode GO 8 0";

	/// <summary>
	/// Each test gets its own instance, so each test writes to its own folder.
	/// </summary>
	string _strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
	Controller _controller;
	PmViewIO _view;

	/// <summary>
	/// Opens the view on the test project and a controller of that version, as the start does.
	/// </summary>
	PmViewIO Open(string version = "5.1")
	{
		Directory.CreateDirectory(_strDir);
		File.WriteAllText(Path.Combine(_strDir, "project.xml"), Project);
		File.WriteAllText(Path.Combine(_strDir, "controller.txt"), "version " + version + Signals);
		_controller = new Controller(Path.Combine(_strDir, "controller.txt"));
		_view = Program.CreateView(Path.Combine(_strDir, "project.xml"), _controller);
		_view.Show();
		// Lets the shown form handle its load and paint messages before the test looks at it.
		Application.DoEvents();
		return _view;
	}

	public void Dispose()
	{
		// Copied first, because disposing a form takes it out of OpenForms while the loop runs.
		foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
			form.Dispose();
		Directory.Delete(_strDir, true);
	}

	static bool WaitFor(Func<bool> condition, int ms = 5000)
	{
		Stopwatch watch = Stopwatch.StartNew();
		// Pumping messages while waiting lets the view handle the controller's change events,
		// whose values the condition reads.
		while (!condition() && watch.ElapsedMilliseconds < ms)
		{
			Application.DoEvents();
			System.Threading.Thread.Sleep(5);
		}
		// The condition is checked once more, so a change that lands as time runs out still
		// counts.
		return condition();
	}

	T Field<T>(string name)
	{
		// The name must match a private instance field of PmViewIO, or GetField returns null and
		// the call throws.
		return (T)typeof(PmViewIO).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_view);
	}

	ListView Units { get { return Field<ListView>("_lviewUnits"); } }
	ListView Rows { get { return Field<ListView>("_lviewSignals"); } }
	/// <summary>
	/// These items are taken by position: View first, then the set, clear and idle commands.
	/// </summary>
	System.Windows.Forms.MenuItem ViewMenu { get { return _view.Menu.MenuItems[0]; } }
	System.Windows.Forms.MenuItem SetTrue { get { return _view.Menu.MenuItems[1]; } }
	System.Windows.Forms.MenuItem SetFalse { get { return _view.Menu.MenuItems[2]; } }
	System.Windows.Forms.MenuItem SetIdle { get { return _view.Menu.MenuItems[3]; } }

	/// <summary>
	/// A tap on a row: it is selected, then activated.
	/// </summary>
	static void Tap(ListView list, int index)
	{
		list.SelectedIndex = index;
		// Invoking the virtual method through reflection still runs the pendant list's override,
		// so a tap on a disabled row is ignored just as a user's would be.
		typeof(System.Windows.Forms.ListView).GetMethod("OnItemActivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] {EventArgs.Empty});
	}

	static string[] Row(ListView list, int index)
	{
		// The first sub-item is the item's own text, so a row reads name, value, type.
		return list.Items[index].SubItems.Cast<System.Windows.Forms.ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
	}

	static string[] Messages()
	{
		// Message boxes are not modal, so pending messages are handled first and then the open
		// boxes are read; each box's first Label holds its text.
		Application.DoEvents();
		return Application.OpenForms.OfType<GTPUMessageBox>().Select(box => box.Controls.OfType<Label>().First().Text).ToArray();
	}

	static void Press(PmIONumEditor editor, string keys)
	{
		NumPad numpad = editor.Controls.OfType<NumPad>().First();
		// Keys are separated by spaces and matched to keypad buttons by their text, "<-" being
		// backspace.
		foreach (string key in keys.Split(' '))
			numpad.Controls.Cast<Control>().OfType<System.Windows.Forms.Button>().First(b => b.Text == key).PerformClick();
	}

	static void PressButton(PmIONumEditor editor, string text)
	{
		editor.Controls.OfType<DRAVEVIO.Robotics.Tps.Windows.Forms.Button>().First(b => b.Text == text).PerformClick();
	}

	[Fact]
	public void OpensWithCaptionAndViewMenu()
	{
		Open();
		Assert.Equal("Test - Process signals", _view.Text);
		Assert.Equal("View", ViewMenu.Text);
		Assert.Equal(new[] {"Work areas", "Tool", "Events"}, ViewMenu.MenuItems.Cast<System.Windows.Forms.MenuItem>().Select(m => m.Text).ToArray());
		// The default version 5.1 enables Events.
		Assert.True(ViewMenu.MenuItems[2].Enabled);
		Assert.Equal("Close", _view.CancelItem.Text);
		Assert.Empty(Messages());
	}

	[Theory]
	[InlineData("4.9", false)]
	[InlineData("5.0", false)]
	[InlineData("unknown", true)]
	public void EventsNeedVersion51(string version, bool warned)
	{
		Open(version);
		// Versions below 5.1 disable Events without a message; a version that is not a number also
		// shows a warning.
		Assert.False(ViewMenu.MenuItems[2].Enabled);
		Assert.Equal(warned ? new[] {"The controller's version could not be read. Events are not available."} : new string[0], Messages());
	}

	[Fact]
	public void WorkAreaRowsFollowTheController()
	{
		Open();
		ViewMenu.MenuItems[0].PerformClick();
		Assert.Equal(new[] {"Conveyor", "Pallet"}, Units.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
		Assert.Equal(new[] {5, 6}, Units.Items.Cast<ListViewItem>().Select(i => i.ImageIndex).ToArray());
		Assert.Equal(0, Units.SelectedIndex);
		// Rows fill in as the subscription events arrive; giLayer's 3 in the last row shows that
		// every row has had its value.
		Assert.True(WaitFor(() => Row(Rows, 3)[1] == "3"));
		Assert.Equal(new[] {"diPresent", "1", "DI"}, Row(Rows, 0));
		Assert.Equal(new[] {"doRun", "0", "DO"}, Row(Rows, 1));
		Assert.Equal(new[] {"goSpeed", "5", "GO"}, Row(Rows, 2));
		Assert.Equal(new[] {"giLayer", "3", "GI"}, Row(Rows, 3));

		_controller.GetSignal("doRun").Write(1);
		Assert.True(WaitFor(() => Row(Rows, 1)[1] == "1"));

		Tap(Units, 1);
		Assert.Equal(2, Rows.Items.Count);
		Assert.True(WaitFor(() => Row(Rows, 0)[1] == "1"));
		// With no controller signal, the value stays empty and the type is "N/A".
		Assert.Equal(new[] {"doMissing", "", "N/A"}, Row(Rows, 1));
		Assert.Empty(Messages());
	}

	[Fact]
	public void DigitalOutputIsSetByTheMenu()
	{
		Open();
		ViewMenu.MenuItems[0].PerformClick();
		Tap(Rows, 1);
		Assert.Equal(new[] {"1", "0"}, new[] {SetTrue.Text, SetFalse.Text});
		SetTrue.PerformClick();
		Assert.True(WaitFor(() => Row(Rows, 1)[1] == "1"));
		Assert.Equal(1u, _controller.GetSignal("doRun").Value);
		SetFalse.PerformClick();
		Assert.True(WaitFor(() => Row(Rows, 1)[1] == "0"));
		Assert.Empty(Messages());
	}

	[Fact]
	public void ReadOnlyOutputWarnsAndKeepsItsValue()
	{
		Open();
		ViewMenu.MenuItems[0].PerformClick();
		Tap(Units, 1);
		Tap(Rows, 0);
		// doLock is read-only on the controller, so Write throws a GeneralException; the view must
		// show a warning and keep the old 1.
		SetFalse.PerformClick();
		Assert.Equal(new[] {"The signal's access level does not allow writing it."}, Messages());
		Assert.Equal(1u, _controller.GetSignal("doLock").Value);
		Assert.Equal("1", Row(Rows, 0)[1]);
	}

	/// <summary>
	/// Opens the keypad on the group output goSpeed (shown as 5, maximum 15).
	/// </summary>
	PmIONumEditor OpenKeypad()
	{
		Open();
		ViewMenu.MenuItems[0].PerformClick();
		// Waits until goSpeed's start value 5 is shown before the tap.
		WaitFor(() => Row(Rows, 2)[1] == "5");
		Tap(Rows, 2);
		Assert.Equal("123...", SetTrue.Text);
		SetTrue.PerformClick();
		return _view.MainPanel.Controls.OfType<PmIONumEditor>().Single();
	}

	[Fact]
	public void GroupOutputIsTypedOnTheKeypad()
	{
		PmIONumEditor editor = OpenKeypad();
		Assert.Contains("Max: 15", editor.Controls.OfType<DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox>().Single().Controls.Cast<Control>().Select(c => c.Text));
		// Two backspaces, then 1 and 2; 12 is within the maximum of 15 for a 4-bit signal.
		Press(editor, "<- <- 1 2");
		PressButton(editor, "OK");
		Assert.True(WaitFor(() => Row(Rows, 2)[1] == "12"));
		Assert.Equal(12u, _controller.GetSignal("goSpeed").Value);
		Assert.Empty(_view.MainPanel.Controls.OfType<PmIONumEditor>());
		Assert.True(editor.IsDisposed);
		Assert.Empty(Messages());
	}

	[Fact]
	public void GroupOutputOverMaximumEmptyOrCancelled()
	{
		PmIONumEditor editor = OpenKeypad();
		// 16 is over 15, so the value is refused and the keypad stays open.
		Press(editor, "<- <- 1 6");
		PressButton(editor, "OK");
		Assert.Equal(new[] {"The value is out of range."}, Messages());
		Assert.Contains(editor, _view.MainPanel.Controls.Cast<Control>());
		Assert.Equal(5u, _controller.GetSignal("goSpeed").Value);

		// An empty entry closes the keypad with nothing written.
		Press(editor, "<- <-");
		PressButton(editor, "OK");
		Assert.Empty(_view.MainPanel.Controls.OfType<PmIONumEditor>());
		Assert.Equal("5", Row(Rows, 2)[1]);
		Assert.Equal(5u, _controller.GetSignal("goSpeed").Value);

		Tap(Rows, 2);
		SetTrue.PerformClick();
		editor = _view.MainPanel.Controls.OfType<PmIONumEditor>().Single();
		Press(editor, "<- <- 9");
		PressButton(editor, "Cancel");
		Assert.Equal("5", Row(Rows, 2)[1]);
		Assert.Equal(5u, _controller.GetSignal("goSpeed").Value);
		Assert.Empty(_view.MainPanel.Controls.OfType<PmIONumEditor>());
	}

	[Fact]
	public void ToolRowsShowSignalsZonesAndActivators()
	{
		Open();
		ViewMenu.MenuItems[1].PerformClick();
		Assert.True(Field<ComboBox>("_cmbTool").Visible);
		Assert.Equal(new[] {"Both"}, Units.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
		// goTool starts at 1, bits 0, 0 and 1 from bit 2 down: Cup's bit 0 is set, so it is
		// Active; Clamp's bits 1 and 2 are both clear, so it is Idle.
		Assert.True(WaitFor(() => Row(Rows, 3)[1] == "Idle"));
		Assert.Equal(new[] {"doBlow", "0", "DO"}, Row(Rows, 0));
		Assert.Equal(new[] {"Zone", "", "Mixed"}, Row(Rows, 1));
		Assert.Equal(new[] {"Cup", "Active", "Vacuum"}, Row(Rows, 2));
		Assert.Equal(new[] {"Clamp", "Idle", "Clamp"}, Row(Rows, 3));
		Assert.True(Rows.Items.Cast<ListViewItem>().All(i => i.Enabled));
		Assert.Empty(Messages());
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	public void ToolWithoutGroupOutputIsDisabledAndNotWatched(int tool)
	{
		Open();
		ViewMenu.MenuItems[1].PerformClick();
		// Index 1 is Fingers, whose output the controller lacks, and index 2 is Unconfigured; both
		// kinds give disabled rows.
		Field<ComboBox>("_cmbTool").SelectedIndex = tool;
		Assert.Equal(new[] {"doFinger", "Hand", "Finger"}, Rows.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
		Assert.True(Rows.Items.Cast<ListViewItem>().All(i => !i.Enabled));
		_controller.GetSignal("doFinger").Write(1);
		// The short wait is meant to run out: an unwatched row must not pick up the write.
		Assert.False(WaitFor(() => Row(Rows, 0)[1] != "", 300));

		// Back on a tool with its group output, the reused rows are enabled and watched again.
		Field<ComboBox>("_cmbTool").SelectedIndex = 0;
		Assert.True(Rows.Items.Cast<ListViewItem>().All(i => i.Enabled));
		_controller.GetSignal("doBlow").Write(1);
		Assert.True(WaitFor(() => Row(Rows, 0)[1] == "1"));
		Assert.Empty(Messages());
	}

	[Fact]
	public void ActivatorsAndZonesAreCommanded()
	{
		Open();
		ViewMenu.MenuItems[1].PerformClick();
		WaitFor(() => Row(Rows, 3)[1] == "Idle");

		Tap(Rows, 1);
		Assert.Equal(new[] {"Activate", "Deactivate", "Idle"}, new[] {SetTrue.Text, SetFalse.Text, SetIdle.Text});
		SetTrue.PerformClick();
		Assert.True(WaitFor(() => Row(Rows, 1)[1] == "Active"));
		// Activating the zone sets Cup's bit 0 and Clamp's activate bit 1, so 1 + 2 = 3.
		Assert.Equal(3u, _controller.GetSignal("goTool").Value);
		Assert.Equal(new[] {"Active", "Active"}, new[] {Row(Rows, 2)[1], Row(Rows, 3)[1]});

		Tap(Rows, 3);
		SetFalse.PerformClick();
		Assert.True(WaitFor(() => Row(Rows, 3)[1] == "Deactive"));
		// Clamp deactive sets its bit 2 while Cup stays at 1, so 1 + 4 = 5; the zone's activators
		// now differ, so its state is shown empty.
		Assert.Equal(5u, _controller.GetSignal("goTool").Value);
		Assert.Equal("", Row(Rows, 1)[1]);

		SetIdle.PerformClick();
		Assert.True(WaitFor(() => Row(Rows, 3)[1] == "Idle"));
		// Idle clears both of Clamp's bits, leaving Cup's 1.
		Assert.Equal(1u, _controller.GetSignal("goTool").Value);

		Tap(Rows, 2);
		// Cup has two states, so Idle is disabled for it.
		Assert.False(SetIdle.Enabled);
		SetFalse.PerformClick();
		Assert.True(WaitFor(() => Row(Rows, 2)[1] == "Deactive"));
		// Cup deactive has two states, so it sets no bit, and with Clamp idle the value is 0.
		Assert.Equal(0u, _controller.GetSignal("goTool").Value);

		// The change event of that write leaves Cup selected.
		SetTrue.PerformClick();
		Assert.True(WaitFor(() => Row(Rows, 2)[1] == "Active"));
		Assert.Equal(1u, _controller.GetSignal("goTool").Value);
		Assert.Empty(Messages());
	}

	[Fact]
	public void EventSignalsOfARobotController()
	{
		Open();
		ViewMenu.MenuItems[2].PerformClick();
		Assert.Equal(new[] {"Robot"}, Units.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
		Assert.True(WaitFor(() => Row(Rows, 1)[1] == "0"));
		Assert.Equal(new[] {"doError", "0", "DO"}, Row(Rows, 0));
		Tap(Rows, 0);
		SetTrue.PerformClick();
		Assert.True(WaitFor(() => Row(Rows, 0)[1] == "1"));
		Assert.Empty(Messages());
	}

	[Fact]
	public void CloseEndsTheViewAndItsSubscriptions()
	{
		Open();
		ViewMenu.MenuItems[0].PerformClick();
		WaitFor(() => Row(Rows, 1)[1] == "0");
		_view.CancelItem.PerformClick();
		Assert.True(WaitFor(() => _view.IsDisposed));
		_controller.GetSignal("doRun").Write(1);
		// After Close a write must cause nothing visible, so this wait is meant to run out.
		Assert.False(WaitFor(() => Messages().Length > 0, 500));
	}
}
