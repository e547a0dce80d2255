/*
 * Shows live I/O values for work areas, tools and controller event signals, and lets the user
 * write outputs and tool zone or activator states. The View menu sets CurActiveUnit and fills the
 * left list. Units_Click then refills the right list from preallocated row arrays and subscribes
 * to the shown objects. Signals_Click resolves the chosen row to a model object and sets up the
 * three action menu items. SetTrue_Click, SetFalse_Click and SetIdle_Click write through that
 * object. Change events are marshalled to the UI thread and rewrite the value column, and
 * UnSubscribe(PrevActiveUnit) must run before _pmGripper, _pmWorkarea or _pmController is
 * replaced.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using DRAVEVIO.Robotics;
using GTPUMessageBox = DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUMessageBox;
using TpsFont = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
using ColumnHeader = DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using MainMenu = DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu;
using ComboBox = DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Processes.PickMaster
{
	/// <summary>
	/// MainPanel, Menu, CancelItem and CancelItemEnabled are not declared here and come from the
	/// GTPUMasterDialog base; all controls are placed on MainPanel.
	/// </summary>
	public class PmViewIO : GTPUMasterDialog
	{
		#region Variables
		/// <summary>
		/// Supplies every caption, menu text, image and error string, including the text shown by
		/// the constructor's catch block.
		/// </summary>
		TpsResourceManager _ResMan;
		private ListView _lviewUnits;
		private ListView _lviewSignals;
		private ColumnHeader _columnHeaderUnits;
		private ColumnHeader _columnHeaderName;
		private ColumnHeader _columnHeaderType;
		private ColumnHeader _columnHeaderValue;
		private MenuItem _mitemSetTrue;
		private MenuItem _mitemSetFalse;
		private MenuItem _mitemSetIdle;
		private MenuItem _mitemView;
		private MenuItem _mitemWorkareas;
		private MenuItem _mitemGrippers;
		private MenuItem _mitemErrorEvents;
		
		/// <summary>
		/// Work-area unit items are built once in DRAVEVIOInitialize and re-added every time the
		/// work-area view is chosen.
		/// </summary>
		ArrayList _alvitemWorkareaItems;
		/// <summary>
		/// Gripper rows are shared by every tool configuration of every gripper. Rows are reused
		/// rather than recreated, so Units_Click must clear their sub-items before filling them
		/// again.
		/// </summary>
		ListViewItem[] _alvitemGripperSignal;
		ListViewItem[] _alvitemWorkareaSignal;
		ListViewItem[] _alvitemEventSignal;
		ListViewItem[] _alvitemToolConfigs;

		private PmProject _pmProject;
		private PmGripper _pmGripper;
		private PmSignal _pmSignal;
		private PmZone _pmZone;
		private PmActivator _pmActivator;
		private PmWorkarea _pmWorkarea;
		private PmController _pmController;
		private PmIONumEditor _pmIONumEditor;
		private PmToolConfig _pmToolConfig;

		/// <summary>
		/// Stays -1 until Units_Click copies the left list's selection into it. The tool branch
		/// only fills rows when this is 0 or more.
		/// </summary>
		int _iCurSelectedUnitIndex = -1;

		private System.Windows.Forms.TextBox _tbxGroupSignalvalue;
		/// <summary>
		/// Holds the value-column text of the group output being edited, so it can be restored when
		/// the editor is cancelled or an empty value is confirmed.
		/// </summary>
		private string strSavedValue = string.Empty;

		private ComboBox _cmbTool;
		private System.Windows.Forms.PictureBox _PicBox;

		/// <summary>
		/// Kind of unit shown in the left list. Subscribe, Units_Click and Signals_Click all branch
		/// on it, and NONE (the start value) matches no case in any of them.
		/// </summary>
		enum ActiveUnit
		{
			NONE = 0,
			WORKAREA = 1,
			GRIPPER = 2,
			TOOLCONFIG = 3,
			ERROREVENT = 4
		};

		/// <summary>
		/// Kind of the selected row. The Set*_Click handlers use it to choose what to write; GO is
		/// handled only by SetTrue_Click, and DI, GI and NONE by none of them.
		/// </summary>
		enum ActiveSignal
		{
			NONE = 0,
			DO = 1,
			DI = 2,
			ZONE = 4,
			ACTIVATOR = 5,
			GO = 6,
			GI = 7
		};

		/// <summary>
		/// CurActiveUnit is set by View_Click. PrevActiveUnit names the unit kind whose objects are
		/// currently subscribed and is the argument every UnSubscribe call receives.
		/// </summary>
		ActiveUnit CurActiveUnit;
		ActiveUnit PrevActiveUnit;
		ActiveSignal CurActiveSignal;
		/// <summary>
		/// Guards against attaching the change handler twice, which would process every change
		/// twice. Subscribe sets it even when its switch matches no case, and UnSubscribe always
		/// clears it.
		/// </summary>
		bool _bIsSubscribing = false;

		#endregion

		#region Constructor
		/// <summary>
		/// The two fields are assigned before InitializeComponent because DRAVEVIOInitialize reads
		/// both. If anything throws, the error box is shown and the dialog is still constructed,
		/// possibly half-initialised.
		/// </summary>
		public PmViewIO(PmProject PmProj, TpsResourceManager ResMan)
		{
			try
			{
				_ResMan = ResMan;
				_pmProject = PmProj;
				InitializeComponent();
				DRAVEVIOInitialize();
			}
			catch(Exception) 
			{
				GTPUMessageBox.Show(this, null, string.Format("PmViewIO(): {0}", _ResMan.GetString("OPTPM_COMMON_UNEXPERROR")), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// Two layouts share the width split of 220 and 420 px. The tool layout starts 50 px lower
		/// and is 50 px shorter (275 against 325), which leaves room for the tool picture and combo
		/// box at y 13 to 18.
		/// </summary>
		Point UnitsToolLocation = new Point(0,50);
		Point UnitsWALocation = new Point(0,0);
		Point SignalsToolLocation = new Point(220,50);
		Point SignalsWALocation = new Point(220,0);

		Size UnitsToolSize = new Size(220,275);
		Size UnitsWASize = new Size(220,325);
		Size SignalsToolSize = new Size(420,275);
		Size SignalsWASize = new Size(420,325);

		/// <summary>
		/// Starts in the work-area layout. The signal list's columns are name, value and type, so
		/// sub-item 1 is the value cell written by the change handlers and by the group-output
		/// editor.
		/// </summary>
		void InitializeComponent()
		{		       		
			_lviewUnits = new ListView();
			_columnHeaderUnits = new ColumnHeader();
			_lviewSignals = new ListView();
			_columnHeaderName = new ColumnHeader();
			_columnHeaderValue = new ColumnHeader();
			_columnHeaderType = new ColumnHeader();
			_lviewSignals.Columns.Add(_columnHeaderName);
			_lviewSignals.Columns.Add(_columnHeaderValue);
			_lviewSignals.Columns.Add(_columnHeaderType);
			_lviewSignals.Location = SignalsWALocation;
			_lviewSignals.Size = SignalsWASize;
			_lviewSignals.View = View.Details;
			_columnHeaderName.Width = 200;
			_columnHeaderValue.Width = 120;
			_columnHeaderType.Width = 100;

			_lviewUnits.Columns.Add(_columnHeaderUnits);
			_lviewUnits.Size = UnitsWASize;
			_lviewUnits.Location = UnitsWALocation;
			_lviewUnits.View = View.Details;
			_columnHeaderUnits.Width = 220;

			MainPanel.Controls.Add(_lviewSignals);
			MainPanel.Controls.Add(_lviewUnits);

			this.Text = "";
		}
		/// <summary>
		/// Image indexes follow the Add order below: 0 PmWorkarea, 1 PmTool, 2 PmToolzone, 3
		/// PmToolactivator, 4 PmToolconfig, 5 PmConveyor, 6 PmPallet, 7 PmSlipsheet. The ImageIndex
		/// values used elsewhere depend on this order.
		/// </summary>
		private ImageList _imgList;
	
		
		// DRAVEVIOInitialize
		private void DRAVEVIOInitialize()
		{
			try
			{
				_imgList = new ImageList();
				// A failed image load is ignored. The images after it are then not added, so some
				// later indexes have no image.
				try
				{
					_imgList.Images.Add(_ResMan.GetImage("PmWorkarea.gif"));
					_imgList.Images.Add(_ResMan.GetImage("PmTool.gif"));
					_imgList.Images.Add(_ResMan.GetImage("PmToolzone.gif"));
					_imgList.Images.Add(_ResMan.GetImage("PmToolactivator.gif"));
					_imgList.Images.Add(_ResMan.GetImage("PmToolconfig.gif"));
					_imgList.Images.Add(_ResMan.GetImage("PmConveyor.gif"));
					_imgList.Images.Add(_ResMan.GetImage("PmPallet.gif"));
			        _imgList.Images.Add(_ResMan.GetImage("PmSlipsheet.gif")); 
				}
				catch(Exception) {}
				
				_lviewUnits.SmallImageList = _imgList;	

				// Overlay for the group-output value cell. It stays hidden until SetTrue_Click
				// opens the numeric editor for a GO row.
				_tbxGroupSignalvalue = new System.Windows.Forms.TextBox();
				_tbxGroupSignalvalue.Visible = false;
				_tbxGroupSignalvalue.Font = _lviewSignals.Font;
				this.MainPanel.Controls.Add(_tbxGroupSignalvalue);

				
				// The three action items start with empty text and are disabled below.
				// Signals_Click and setSignals rewrite their text and enabled state for each
				// selected row.
				Menu = new MainMenu();
				_mitemSetTrue = new MenuItem(""); //NOTRANS
				_mitemSetFalse = new MenuItem(""); //NOTRANS
				_mitemSetIdle = new MenuItem(""); //NOTRANS
				_mitemView = new MenuItem(_ResMan.GetString("OPTPM_IO_VIEW"));
				_mitemWorkareas = new MenuItem(_ResMan.GetString("OPTPM_IO_WORKAREAS"));
				_mitemGrippers = new MenuItem(_ResMan.GetString("OPTPM_IO_TOOL"));
				_mitemErrorEvents = new MenuItem(_ResMan.GetString("OPTPM_IO_EVENTS"));

				
				_columnHeaderName.Text = _ResMan.GetString("OPTPM_IO_NAME"); 
				_columnHeaderValue.Text = _ResMan.GetString("OPTPM_IO_VALUE"); 
				_columnHeaderType.Text = _ResMan.GetString("OPTPM_IO_TYPE"); 
				_columnHeaderUnits.Text = _ResMan.GetString("OPTPM_IO_UNITS"); 

				try
				{
					// An empty version is checked once against the controller before it is parsed;
					// if it is still empty, the events view is disabled.
					if(_pmProject.CurrentVersion == "")
						_pmProject.CheckVersion("");

					if(_pmProject.CurrentVersion != "")
					{
						string[] SystemVersion = _pmProject.CurrentVersion.Split('.');
						// The events view needs at least major 5, minor 1. For example, "4.9"
						// fails the first test, "5.0" fails the second (5 <= 5 and 0 < 1), and
						// "5.1" and "6.0" stay enabled. A version that cannot be parsed, or has no
						// minor part, throws and lands in the catch below.
						if(Convert.ToUInt32(SystemVersion[0]) < 
							5)
							_mitemErrorEvents.Enabled = false;
						else if(Convert.ToUInt32(SystemVersion[0]) <= 5 &&
							Convert.ToUInt32(SystemVersion[1]) < 1)
							_mitemErrorEvents.Enabled = false;
					}
					else
						_mitemErrorEvents.Enabled = false;
				}
				catch
				{
					_mitemErrorEvents.Enabled = false;
					GTPUMessageBox.Show(this, null, 
						string.Format("{0}",_ResMan.GetString("OPTPM_IO_EVENT")),
						_ResMan.GetString("OPTPM_COMMON_WARNING"), 
						MessageBoxIcon.Warning, MessageBoxButtons.OK);
				}

	
				// The order of these Adds fixes the Index values View_Click tests: 0 work areas, 1
				// tool, 2 events.
				_mitemView.MenuItems.Add(_mitemWorkareas);
				_mitemView.MenuItems.Add(_mitemGrippers);	
				_mitemView.MenuItems.Add(_mitemErrorEvents);
				Menu.MenuItems.Add(_mitemView);				
				Menu.MenuItems.Add(_mitemSetTrue);
				Menu.MenuItems.Add(_mitemSetFalse);
				Menu.MenuItems.Add(_mitemSetIdle);
		
				_mitemSetTrue.Enabled = false;
				_mitemSetFalse.Enabled = false;
				_mitemSetIdle.Enabled = false;

				// All three view items share View_Click, which tells them apart by their menu
				// Index.
				_mitemWorkareas.Click += new System.EventHandler(this.View_Click);
				_mitemGrippers.Click += new System.EventHandler(this.View_Click);
				_mitemErrorEvents.Click += new System.EventHandler(this.View_Click);
				
				_mitemSetTrue.Click += new System.EventHandler(this.SetTrue_Click);
				_mitemSetFalse.Click += new System.EventHandler(this.SetFalse_Click);
				_mitemSetIdle.Click += new System.EventHandler(this.SetIdle_Click);
				// ItemActivate, not selection change, drives both lists. Code that sets
				// SelectedIndex therefore calls Units_Click itself.
				_lviewUnits.ItemActivate += new System.EventHandler(this.Units_Click);
				_lviewSignals.ItemActivate += new System.EventHandler(this.Signals_Click);

				
				_lviewUnits.ItemHeigth = 30;
				_lviewSignals.ItemHeigth = 30;
	
				CancelItemEnabled = true;
				CancelItem.Text = _ResMan.GetString("OPTPM_COMMON_CLOSE");
				_lviewSignals.ShowSelection = true;
				_lviewUnits.ShowSelection = true;
				_lviewSignals.MultiSelect = false;
				_lviewUnits.MultiSelect = false;

				this.Text = _pmProject.CaptionText(_ResMan.GetString("OPTPM_IO_PROCSIG"));		

				// Work-area unit items are built once, and their icon is chosen by type: 0 gives
				// image 0, 1 gives 5, 2 gives 6, and any other type gives 7.
				_alvitemWorkareaItems = new ArrayList();
				foreach (PmWorkarea pmwork in _pmProject.WorkareaCollection)
				{
					ListViewItem alvitemWorkareaItem = new ListViewItem(pmwork.Name);
					if (pmwork.Type == 0)
						alvitemWorkareaItem.ImageIndex =0;
					else if(pmwork.Type == 1)
						alvitemWorkareaItem.ImageIndex =5;
					else if(pmwork.Type == 2)
						alvitemWorkareaItem.ImageIndex =6;
					else 
						alvitemWorkareaItem.ImageIndex =7;
					_alvitemWorkareaItems.Add(alvitemWorkareaItem);
				}
				
				// The gripper row array must hold the largest zones-plus-activators count of any
				// single tool configuration, plus the largest NumberOfIOSignals of any gripper.
				// Example: configs with zones of 3 and 1 activators give 2+4=6, and another config
				// gives 3, so iSubunits is 6; with NumberOfIOSignals 4 the array gets 10 rows. The
				// zone and activator counters are reset after each configuration, so
				// configurations are never summed together.
				int iSubunits = 0;
				int iSaveNumberofZones = 0;
				int iSaveNumberofActivators = 0;
				int iSaveNumberofItems = 0;

				foreach (PmGripper pmgrip in _pmProject.GripperCollection)
				{
					// count zones and activators in tool and all configs
					foreach(PmToolConfig ptc in pmgrip.ToolConfigList)
					{					
						foreach (PmZone pmz in ptc.ZoneList)
						{
							iSaveNumberofActivators += pmz.NumberOfActivators;
							iSaveNumberofZones++;
						}
						// count largest number of zone+activators in config list
						if(iSaveNumberofZones + iSaveNumberofActivators > iSubunits)
							iSubunits = iSaveNumberofZones + iSaveNumberofActivators;
						iSaveNumberofZones = 0;
						iSaveNumberofActivators = 0;
					}
					if(pmgrip.NumberOfIOSignals > iSaveNumberofItems)
						iSaveNumberofItems = pmgrip.NumberOfIOSignals;
				}
		
				// Units_Click indexes this array with one running k over signals, then zones, then
				// activators.
				_alvitemGripperSignal = new ListViewItem[iSubunits+iSaveNumberofItems];
				for (int i = 0; i < iSubunits+iSaveNumberofItems; i++)
					_alvitemGripperSignal[i] = new ListViewItem();

				// One work-area row array, sized for the work area with the most signals, is
				// reused for whichever work area is selected.
				iSaveNumberofItems = 0;
				foreach (PmWorkarea pmwork in _pmProject.WorkareaCollection)
				{
					if (pmwork.NumberOfIOSignals > iSaveNumberofItems)
						iSaveNumberofItems = pmwork.NumberOfIOSignals;
				}
				_alvitemWorkareaSignal = new ListViewItem[iSaveNumberofItems];
				for (int i = 0; i < iSaveNumberofItems; i++)
					_alvitemWorkareaSignal[i] = new ListViewItem();
				
				// The event-signal rows are sized the same way, from the controller with the most
				// signals.
				iSaveNumberofItems = 0;
				foreach (PmController pmcon in _pmProject.ControllerCollection)
				{
					if (pmcon.NumberOfIOSignals > iSaveNumberofItems)
						iSaveNumberofItems = pmcon.NumberOfIOSignals;
				}
				_alvitemEventSignal = new ListViewItem[iSaveNumberofItems];
				for (int i = 0; i < iSaveNumberofItems; i++)
					_alvitemEventSignal[i] = new ListViewItem();


				// Tool-configuration rows are sized by the longest ToolConfigList of any gripper,
				// and FillList and _cmbTool_SelectedIndexChanged fill them from index 0.
				int iSaveToolConfigs = 0;

				foreach (PmGripper pmgrip in _pmProject.GripperCollection)
				{
					if (pmgrip.ToolConfigList.Count > iSaveToolConfigs)
						iSaveToolConfigs = pmgrip.ToolConfigList.Count;
				}
				_alvitemToolConfigs = new ListViewItem[iSaveToolConfigs];
				for (int i = 0; i < iSaveToolConfigs; i++)
					_alvitemToolConfigs[i] = new ListViewItem();
				
				// The tool icon and gripper combo sit in the 50 px band above the tool layout and
				// are shown only in the tool view.
				_PicBox = new System.Windows.Forms.PictureBox();
				_PicBox.Location = new Point(5,18);
				_PicBox.Size = new Size(16,16);
				_PicBox.Image = _ResMan.GetImage("PmTool.gif");
				MainPanel.Controls.Add(_PicBox);
			
				// Combo index i holds GripperCollection.Item(i), so _cmbTool_SelectedIndexChanged
				// can use SelectedIndex directly as the gripper index. The index is set to 0
				// before the handler is attached, so no handler runs during construction.
				_cmbTool = new ComboBox();
				for (int i = 0; i < _pmProject.GripperCollection.Count; i++)
					_cmbTool.Items.Add(_pmProject.GripperCollection.Item(i).GripperName);
				_cmbTool.Size = new Size(200, 30);
				_cmbTool.Location = new Point(30,13); 	
				_cmbTool.Font = TpsFont.Font12b;
	   			_cmbTool.SelectedIndex = 0;
				_cmbTool.Visible = false;
				_cmbTool.SelectedIndexChanged += new EventHandler(this._cmbTool_SelectedIndexChanged);
				MainPanel.Controls.Add(_cmbTool);
			}
			catch(Exception) 
			{
				GTPUMessageBox.Show(this, null, string.Format("DRAVEVIOInitialize(): \n{0}", _ResMan.GetString("OPTPM_COMMON_UNEXPERROR")), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}
		#endregion

		/// <summary>
		/// Shows the access-level or not-allowed warning for the two HResults listed here, and the
		/// unexpected-error message for any other GeneralException. HResult is cast to uint so that
		/// the comparison with the unsigned hex constants matches on its bit pattern.
		/// </summary>
		private void ShowGTPUMessageBox(GeneralException ge)
		{
			if ((uint)ge.HResult == 0xc0040024)
			{
				GTPUMessageBox.Show(this, null, _ResMan.GetString("OPTPM_IO_ACCLEV"), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Warning, MessageBoxButtons.OK);
			}
			else if ((uint)ge.HResult == 0xc004001d)
			{
				GTPUMessageBox.Show(this, null, _ResMan.GetString("OPTPM_IO_NOTALLOWED"), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Warning, MessageBoxButtons.OK);
			}
			else
			{
				GTPUMessageBox.Show(this, null, _ResMan.GetString("OPTPM_COMMON_UNEXPERROR"), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// Loads gripper 0 into the tool view, repeating what _cmbTool_SelectedIndexChanged does
		/// for index 0. The old unit is unsubscribed first because UnSubscribe detaches from the
		/// objects still held in the fields. The Subscribe here is undone by the UnSubscribe in
		/// Units_Click, which subscribes again only when the first row is enabled.
		/// </summary>
		private void FillList()
		{
			UnSubscribe(PrevActiveUnit);
			PrevActiveUnit = ActiveUnit.TOOLCONFIG;
			_pmGripper = _pmProject.GripperCollection.Item(0);
			if (!_pmGripper.GroupOutputNotConfigured && !_pmGripper.GroupOutputNotInRC)
			{
				Subscribe();
			}
			_lviewUnits.Items.Clear();
			if(_pmGripper.ToolConfigList.Count > 0)
			{
				for(int j = 0; j < _pmGripper.ToolConfigList.Count; j++ )
				{
					_pmToolConfig = _pmGripper.ToolConfigList[j];
					_alvitemToolConfigs[j].Text = _pmToolConfig.Name;
					_alvitemToolConfigs[j].ImageIndex = 4;
					_lviewUnits.Items.Add(_alvitemToolConfigs[j]);
				}
				// Selecting row 0 gives Units_Click a SelectedIndex to read. With no
				// configurations, nothing is selected, and Units_Click lists rows only when the
				// index is 0 or more.
				_lviewUnits.Items[0].Selected = true;
				_lviewUnits.SelectedIndex = 0;
			}
			Units_Click(this, EventArgs.Empty);
		}

		/// <summary>
		/// Used for work-area and event signals. It maps the selected row's Tag to CurActiveSignal
		/// and the menu: a DO offers "1" and "0", a GO offers "123..." to open the editor, and DI,
		/// GI and "N/A" are read-only. A Tag outside these cases leaves the previous state
		/// unchanged.
		/// </summary>
		private void setSignals()
		{
			switch ((string)_lviewSignals.SelectedItem.Tag)
			{
				case "DO":
					CurActiveSignal = ActiveSignal.DO;
					_mitemSetTrue.Enabled = true;
					_mitemSetFalse.Enabled = true;
					_mitemSetIdle.Enabled = false;
					_mitemSetTrue.Text = "1";
					_mitemSetFalse.Text = "0";
					_mitemSetIdle.Text = "";
					break;
				case "DI":
					CurActiveSignal = ActiveSignal.DI;
					_mitemSetTrue.Enabled = false;
					_mitemSetFalse.Enabled = false;
					_mitemSetIdle.Enabled = false;
					_mitemSetTrue.Text = "";
					_mitemSetFalse.Text = "";
					_mitemSetIdle.Text = "";
					break;
				case "GO":
					CurActiveSignal = ActiveSignal.GO;
					_mitemSetTrue.Enabled = true;
					_mitemSetFalse.Enabled = false;
					_mitemSetIdle.Enabled = false;
					_mitemSetTrue.Text = "123...";
					_mitemSetFalse.Text = "";
					_mitemSetIdle.Text = "";
					break;
				case "GI":
					CurActiveSignal = ActiveSignal.GI;
					_mitemSetTrue.Enabled = false;
					_mitemSetFalse.Enabled = false;
					_mitemSetIdle.Enabled = false;
					_mitemSetTrue.Text = "";
					_mitemSetFalse.Text = "";
					_mitemSetIdle.Text = "";
					break;
				case "N/A":
					CurActiveSignal = ActiveSignal.NONE;
					_mitemSetTrue.Enabled = false;
					_mitemSetFalse.Enabled = false;
					_mitemSetIdle.Enabled = false;
					_mitemSetTrue.Text = "";
					_mitemSetFalse.Text = "";
					_mitemSetIdle.Text = "";
					break;
			}			
		}

		/// <summary>
		/// Attaches the change handler and starts the subscription on each signal of the current
		/// unit kind. In the tool case the gripper itself is subscribed as well, because its
		/// group-signal change drives the activator and zone states. The needed object field must
		/// already be set.
		/// </summary>
		private void Subscribe()
		{		
			try
			{
				if(!_bIsSubscribing)
				{
					switch(CurActiveUnit)
					{
						case ActiveUnit.TOOLCONFIG:
							foreach(PmSignal pmsignal in _pmGripper.SignalCollection)
							{
								pmsignal.SignalChanged += new EventHandler(this.PmSignal_SignalChanged); 
								pmsignal.Subscribe();
							}
							_pmGripper.SignalChanged += new EventHandler(this.PmSignal_SignalChanged); 
							_pmGripper.Subscribe();
							break;
		
						case ActiveUnit.WORKAREA:
							foreach(PmSignal pmsignal in _pmWorkarea.SignalCollection)
							{
								pmsignal.SignalChanged += new EventHandler(this.PmSignal_SignalChanged); 
								pmsignal.Subscribe();
							}			
							break;
						case ActiveUnit.ERROREVENT:
							foreach(PmSignal pmsignal in _pmController.SignalCollection)
							{
								pmsignal.SignalChanged += new EventHandler(this.PmSignal_SignalChanged); 
								pmsignal.Subscribe();
							}			
							break;
					}
					_bIsSubscribing = true;
				}
			}
			catch (Exception) 
			{
				GTPUMessageBox.Show(this, null, string.Format("Subscribe(): \n{0}", _ResMan.GetString("OPTPM_COMMON_UNEXPERROR")), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// Must receive the kind that was subscribed and run before that kind's object field is
		/// reassigned, because it detaches from whatever object the field holds now. A new delegate
		/// instance can remove the handler because delegates with the same target and method
		/// compare equal.
		/// </summary>
		private void UnSubscribe(ActiveUnit Unit)
		{		
			try
			{
				if(_bIsSubscribing)
				{
					switch(Unit)
					{
						case ActiveUnit.TOOLCONFIG:
							foreach(PmSignal pmsignal in _pmGripper.SignalCollection)
							{
								pmsignal.SignalChanged -= new EventHandler(this.PmSignal_SignalChanged); 
								pmsignal.UnSubscribe();
							}
							_pmGripper.SignalChanged -= new EventHandler(this.PmSignal_SignalChanged); 
							_pmGripper.UnSubscribe();
							break;
						case ActiveUnit.WORKAREA:
							foreach(PmSignal pmsignal in _pmWorkarea.SignalCollection)
							{
								pmsignal.SignalChanged -= new EventHandler(this.PmSignal_SignalChanged); 
								pmsignal.UnSubscribe();
							}
							break;
						case ActiveUnit.ERROREVENT:
							foreach(PmSignal pmsignal in _pmController.SignalCollection)
							{
								pmsignal.SignalChanged -= new EventHandler(this.PmSignal_SignalChanged); 
								pmsignal.UnSubscribe();
							}
							break;
					}
				}
				_bIsSubscribing = false;
			}
			catch (Exception) 
			{
				GTPUMessageBox.Show(this, null, string.Format("UnSubscribe(): \n{0}", _ResMan.GetString("OPTPM_COMMON_UNEXPERROR")), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// Used to lock the rows while the group-output editor is open and to release them when it
		/// closes.
		/// </summary>
		private void UpdateSignalListView(bool enable)
		{
			for(int i = 0; i< _lviewSignals.Items.Count; i++)
			{
				_lviewSignals.Items[i].Enabled = enable;
			}
		}


		/// <summary>
		/// State 2 is the idle state; the change handler displays state 2 as idle. Zone and
		/// activator states are only set on the model, and a single gripper WriteToController then
		/// sends them. GeneralException goes to ShowGTPUMessageBox for its access or not-allowed
		/// texts.
		/// </summary>
		private void SetIdle_Click(object sender, EventArgs e)
		{
			try
			{
				switch (CurActiveSignal)
				{
					case ActiveSignal.DO:
						_pmSignal.WriteToController(1);
						break;
					case ActiveSignal.ACTIVATOR:
						_pmActivator.SetActivatorState(2);
						_pmGripper.WriteToController();
						break;
					case ActiveSignal.ZONE:
						foreach(PmActivator pmactivator in _pmZone.ActivatorCollection)
						{
							pmactivator.SetActivatorState(2);
						}
						_pmGripper.WriteToController();
						break;
				}
			}
			catch (GeneralException ge)
			{
				ShowGTPUMessageBox(ge);
			}
			catch (Exception) 
			{
				GTPUMessageBox.Show(this, null, string.Format("SetIdle_Click(): \n{0}", _ResMan.GetString("OPTPM_COMMON_UNEXPERROR")), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// State 0 activates, matching the change handler, which shows state 0 as active. In the GO
		/// case _pmSignal must already have been resolved by Signals_Click.
		/// </summary>
		private void SetTrue_Click(object sender, EventArgs e)
		{
			try
			{
				switch (CurActiveSignal)
				{
					case ActiveSignal.DO:
						_pmSignal.WriteToController(1);
						break;
					case ActiveSignal.ACTIVATOR:
						_pmActivator.SetActivatorState(0);
						_pmGripper.WriteToController();
						break;
					case ActiveSignal.ZONE:
						foreach(PmActivator pmactivator in _pmZone.ActivatorCollection)
						{
							pmactivator.SetActivatorState(0);
						}
						_pmGripper.WriteToController();
						break;
					// Opens the numeric editor for a group output. The signal list moves to x 0 so
					// the editor fits at x = list width. Close, View, the action items and every
					// row stay locked until _pmIONumEditor_Closed.
					case ActiveSignal.GO:
						strSavedValue = _lviewSignals.Items[_lviewSignals.SelectedIndex].SubItems[1].Text;
		
						_lviewSignals.Location = new Point(0,0);
						if (_pmIONumEditor == null)
						{
							_pmIONumEditor = new PmIONumEditor(_tbxGroupSignalvalue, _ResMan);
						}
						// The editor shows the selected signal's maximum as its limit. _pmSignal
						// must already be set by Signals_Click.
						_pmIONumEditor.MaxValue = _pmSignal.MaxValue;
						MainPanel.Controls.Add(_pmIONumEditor);
						_pmIONumEditor.Location = new Point(_lviewSignals.Width, 0);
						_pmIONumEditor.Show();
						// A handler is attached each time the editor opens; Closed removes it and
						// disposes the editor, so the next edit creates a fresh one.
						_pmIONumEditor.Closed += new System.EventHandler(this._pmIONumEditor_Closed);
						// The overlay covers the selected value cell. Example: with ItemHeigth 30,
						// selected index 5 and top visible index 2, the top is 0 + 26 + 30 × 3 =
						// 116, and the left is the 200 px name column.
						_tbxGroupSignalvalue.Location = new Point(_lviewSignals.Left + _columnHeaderName.Width,_lviewSignals.Top + 26 + _lviewSignals.ItemHeigth * (_lviewSignals.SelectedIndex - _lviewSignals.TopItem.Index));
						_tbxGroupSignalvalue.Size = new Size(_lviewSignals.Columns[1].Width,_lviewSignals.ItemHeigth);
						_tbxGroupSignalvalue.Visible = true;
						_tbxGroupSignalvalue.Text = strSavedValue;
						_tbxGroupSignalvalue.BringToFront(); _tbxGroupSignalvalue.Focus();
						CancelItemEnabled = false;
						_mitemSetTrue.Enabled = false;
						_mitemView.Enabled = false;
						UpdateSignalListView(false);
						_lviewSignals.Invalidate();
						break;
				}
			}
			catch (GeneralException ge)
			{
				ShowGTPUMessageBox(ge);
			}
			catch (Exception) 
			{
				GTPUMessageBox.Show(this, null, string.Format("SetTrue_Click(): \n{0}", _ResMan.GetString("OPTPM_COMMON_UNEXPERROR")), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}
			
		/// <summary>
		/// State 1 deactivates and is shown as deactive by the change handler.
		/// </summary>
		private void SetFalse_Click(object sender, EventArgs e)
		{
			try
			{
				switch (CurActiveSignal)
				{
					case ActiveSignal.DO:
						_pmSignal.WriteToController(0);
						break;
					case ActiveSignal.ACTIVATOR:
						_pmActivator.SetActivatorState(1);
						_pmGripper.WriteToController();
						break;
					case ActiveSignal.ZONE:
						foreach(PmActivator pmactivator in _pmZone.ActivatorCollection)
						{
							pmactivator.SetActivatorState(1);
						}
						_pmGripper.WriteToController();
						break;
				}
			}
			catch (GeneralException ge)
			{
				ShowGTPUMessageBox(ge);
			}
			catch (Exception) 
			{
				GTPUMessageBox.Show(this, null, string.Format("SetFalse_Click(): \n{0}", _ResMan.GetString("OPTPM_COMMON_UNEXPERROR")), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}
		
			
		/// <summary>
		/// Resolves the selected row to its model object by matching names; the search does not
		/// stop at the first match, so with duplicate names the last one wins. If nothing matches,
		/// the previously resolved object stays in its field, and the Set*_Click handlers read
		/// these fields later.
		/// </summary>
		private void Signals_Click(object sender, EventArgs e) 
		{
			try
			{
				switch (CurActiveUnit)
				{
					case ActiveUnit.TOOLCONFIG:
						switch ((string)_lviewSignals.SelectedItem.Tag)
						{
							case "DO":
								CurActiveSignal = ActiveSignal.DO;
								for (int k = 0; k < _pmGripper.SignalCollection.Count; k++)
								{
									if (_pmGripper.SignalCollection.Item(k).Name.Equals(_lviewSignals.SelectedItem.Text))
									{
										_pmSignal = _pmGripper.SignalCollection.Item(k);
									}
								}

								_mitemSetTrue.Enabled = true;
								_mitemSetFalse.Enabled = true;
								_mitemSetIdle.Enabled = false;
								_mitemSetTrue.Text = "1";
								_mitemSetFalse.Text = "0";
								_mitemSetIdle.Text = "";
							break;
							case "DI":
								CurActiveSignal = ActiveSignal.DI;
								for (int k = 0; k < _pmGripper.SignalCollection.Count; k++)
								{
									if (_pmGripper.SignalCollection.Item(k).Name.Equals(_lviewSignals.SelectedItem.Text))
									{
										_pmSignal = _pmGripper.SignalCollection.Item(k);
									}
								}

								_mitemSetTrue.Enabled = false;
								_mitemSetFalse.Enabled = false;
								_mitemSetIdle.Enabled = false;
								_mitemSetTrue.Text = "";
								_mitemSetFalse.Text = "";
								_mitemSetIdle.Text = "";
								break;
							case "Zone":
								CurActiveSignal = ActiveSignal.ZONE;
								for (int k = 0; k < _pmToolConfig.ZoneList.Count; k++)
								{
									if (_pmToolConfig.ZoneList[k].Name.Equals(_lviewSignals.SelectedItem.Text))
									{
										_pmZone = _pmToolConfig.ZoneList[k];
									}
								}
								
								// The idle item is offered when any activator in the zone has
								// three states. SetIdle_Click then sets state 2 on every activator
								// of the zone.
								bool bIdle = false;
								for (int k = 0; k < _pmZone.ActivatorCollection.Count; k++)
								{
									if (_pmZone.ActivatorCollection.Item(k).NumberOfStates == 3)
										bIdle = true;
								}
								
								if (bIdle)
								{
									_mitemSetTrue.Enabled = true;
									_mitemSetFalse.Enabled = true;
									_mitemSetIdle.Enabled = true;
									_mitemSetTrue.Text = _ResMan.GetString("OPTPM_IO_ACT");
									_mitemSetFalse.Text = _ResMan.GetString("OPTPM_IO_DEAC");
									_mitemSetIdle.Text = _ResMan.GetString("OPTPM_IO_IDLE");
								}
								else
								{
									_mitemSetTrue.Enabled = true;
									_mitemSetFalse.Enabled = true;
									_mitemSetIdle.Enabled = false;
									_mitemSetTrue.Text = _ResMan.GetString("OPTPM_IO_ACT");
									_mitemSetFalse.Text = _ResMan.GetString("OPTPM_IO_DEAC");
									_mitemSetIdle.Text = "";
								}
								break;
							case "Activator":
								CurActiveSignal = ActiveSignal.ACTIVATOR;
								
								// Activators are looked up by name in the gripper's Activators
								// table, which holds every activator of the gripper. The change
								// handler reads the same table.
								_pmActivator = (PmActivator)_pmGripper.Activators[_lviewSignals.SelectedItem.Text];
				
								if (_pmActivator.NumberOfStates == 3)
								{
									_mitemSetTrue.Enabled = true;
									_mitemSetFalse.Enabled = true;
									_mitemSetIdle.Enabled = true;
									_mitemSetTrue.Text = _ResMan.GetString("OPTPM_IO_ACT");
									_mitemSetFalse.Text = _ResMan.GetString("OPTPM_IO_DEAC");
									_mitemSetIdle.Text = _ResMan.GetString("OPTPM_IO_IDLE");
								}
								else
								{
									_mitemSetTrue.Enabled = true;
									_mitemSetFalse.Enabled = true;
									_mitemSetIdle.Enabled = false;
									_mitemSetTrue.Text = _ResMan.GetString("OPTPM_IO_ACT");
									_mitemSetFalse.Text = _ResMan.GetString("OPTPM_IO_DEAC");
									_mitemSetIdle.Text = "";
								}
								break;
						}
						break;
				
					case ActiveUnit.WORKAREA:
						for (int k = 0; k < _pmWorkarea.SignalCollection.Count; k++)
						{
							if (_pmWorkarea.SignalCollection.Item(k).Name.Equals(_lviewSignals.SelectedItem.Text))
							{
								_pmSignal = _pmWorkarea.SignalCollection.Item(k);
							}
						}
						setSignals();
						break;
					case ActiveUnit.ERROREVENT:
						for (int k = 0; k < _pmController.SignalCollection.Count; k++)
						{
							if (_pmController.SignalCollection.Item(k).Name.Equals(_lviewSignals.SelectedItem.Text))
							{
								_pmSignal = _pmController.SignalCollection.Item(k);
							}
						}
						setSignals();
						break;
				}
			}
			catch (Exception) 
			{
				GTPUMessageBox.Show(this, null, string.Format("Signals_Click(): \n{0}", _ResMan.GetString("OPTPM_COMMON_UNEXPERROR")), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}
		
		/// <summary>
		/// Rebuilds the signal rows for the selected unit: it drops the old rows, unsubscribes the
		/// old unit, fills the shared row arrays, and subscribes again. It is called both from the
		/// list's ItemActivate and directly after code changes the selection.
		/// </summary>
		private void Units_Click(object sender, EventArgs e)
		{
			try
			{
				// Each fill adds two sub-items to a reused row. Clearing them first keeps the
				// value cell at sub-item 1 and the type at sub-item 2 instead of letting the
				// sub-items pile up.
				for (int j = 0; j < _lviewSignals.Items.Count; j++)
				{
					_lviewSignals.Items[j].SubItems.Clear();
				}
				_lviewSignals.Items.Clear();
				// Selection is hidden while rows are replaced and shown again at the end.
				// CurActiveSignal is reset so no action item writes to a stale object.
				_lviewSignals.ShowSelection = false;
				CurActiveSignal = ActiveSignal.NONE;
				_mitemSetTrue.Text = "";
				_mitemSetFalse.Text = "";
				_mitemSetIdle.Text = "";

				_iCurSelectedUnitIndex = _lviewUnits.SelectedIndex;
				// This runs before any object field below is reassigned, so the detach reaches the
				// objects that were actually subscribed.
				UnSubscribe(PrevActiveUnit);

				switch (CurActiveUnit)
				{
					case ActiveUnit.TOOLCONFIG:
						if(_iCurSelectedUnitIndex >= 0)
						{
							_lviewSignals.SmallImageList = _imgList;
							_pmToolConfig = _pmGripper.ToolConfigList[_iCurSelectedUnitIndex];
				
							// The order of rows is gripper signals, then zones, then every
							// activator of each zone. k runs through the whole shared array, which
							// was sized for this layout in DRAVEVIOInitialize.
							int k = 0;
							for(int i = 0; i < _pmGripper.SignalCollection.Count; i++)
							{
								_pmSignal = _pmGripper.SignalCollection.Item(i);
								_alvitemGripperSignal[k].Text = _pmSignal.Name;
								_alvitemGripperSignal[k].ImageIndex = -1;
								// The Tag is cleared first, so a reused row whose signal is
								// neither DO nor DI gets no Tag, and Signals_Click then matches no
								// case for it.
								_alvitemGripperSignal[k].Tag = null;
								_alvitemGripperSignal[k].SubItems.Add(string.Empty);
								_alvitemGripperSignal[k].SubItems.Add(_pmSignal.Type);
								switch (_pmSignal.Type)
								{
									case "DO": 
										_alvitemGripperSignal[k].Tag = "DO";
										break;
									case "DI": 
										_alvitemGripperSignal[k].Tag = "DI";
										break;
									}
								_lviewSignals.Items.Add(_alvitemGripperSignal[k]);
								k++;
							}
				
							for(int j = 0; j < _pmToolConfig.ZoneList.Count; j++)
							{
								_pmZone = _pmToolConfig.ZoneList[j];
								_alvitemGripperSignal[k].Text = _pmZone.Name;
								_alvitemGripperSignal[k].ImageIndex = 2;
								_alvitemGripperSignal[k].SubItems.Add(string.Empty);
								_alvitemGripperSignal[k].SubItems.Add(_pmZone.Type);
								_alvitemGripperSignal[k].Tag = "Zone";
								_lviewSignals.Items.Add(_alvitemGripperSignal[k]);
								k++;
							}
				
							for(int j = 0; j < _pmToolConfig.ZoneList.Count; j++)
							{
								_pmZone = _pmToolConfig.ZoneList[j];
								for(int i = 0; i < _pmZone.ActivatorCollection.Count; i++)
								{
									_pmActivator = _pmZone.ActivatorCollection.Item(i);
									_alvitemGripperSignal[k].Text = _pmActivator.Name;
									_alvitemGripperSignal[k].ImageIndex = 3;
									_alvitemGripperSignal[k].SubItems.Add(string.Empty);
									_alvitemGripperSignal[k].SubItems.Add(_pmActivator.Type);
									_alvitemGripperSignal[k].Tag = "Activator";
									_lviewSignals.Items.Add(_alvitemGripperSignal[k]);
									k++;
								}
							}
						}

						// If the group output is missing, all tool rows are disabled. Because the
						// first row is then disabled, the check below skips Subscribe. Otherwise
						// the reused rows are enabled again.
						foreach(ListViewItem alvitemSignal in _lviewSignals.Items)
						{
							if (_pmGripper.GroupOutputNotConfigured || _pmGripper.GroupOutputNotInRC)
							{
								alvitemSignal.Enabled = false;
							}
							else
							{
								alvitemSignal.Enabled = true;
							}
						}
						break;

					// The work area is looked up by the name shown in the selected unit row, not
					// by index. PrevActiveUnit is set here because this branch becomes the
					// subscribed unit.
					case ActiveUnit.WORKAREA:
						_lviewSignals.SmallImageList = null;
						PrevActiveUnit = ActiveUnit.WORKAREA;
						_pmWorkarea = _pmProject.WorkareaCollection.Item(_lviewUnits.Items[_iCurSelectedUnitIndex].Text);
			
						for(int i = 0; i < _pmWorkarea.SignalCollection.Count; i++)
						{
							_pmSignal = _pmWorkarea.SignalCollection.Item(i);
							_alvitemWorkareaSignal[i].Text = _pmSignal.Name;
							_alvitemWorkareaSignal[i].SubItems.Add(string.Empty);
							_alvitemWorkareaSignal[i].SubItems.Add(_pmSignal.Type);
							switch (_pmSignal.Type)
							{
								case "DO": 
									_alvitemWorkareaSignal[i].Tag = "DO";
									break;
								case "DI": 
									_alvitemWorkareaSignal[i].Tag = "DI";
									break;
								case "GO": 
									_alvitemWorkareaSignal[i].Tag = "GO";
									break;
								case "GI": 
									_alvitemWorkareaSignal[i].Tag = "GI";
									break;
								case "N/A": 
									_alvitemWorkareaSignal[i].Tag = "N/A";
									break;
							}
							_lviewSignals.Items.Add(_alvitemWorkareaSignal[i]);
						}
						// Rows are enabled again in case they were left disabled, for example by
						// the group-output editor.
						foreach(ListViewItem alvitemSignal in _lviewSignals.Items)
						{
							if (!alvitemSignal.Enabled)
							{
								alvitemSignal.Enabled = true;
							}
						}
						break;
					// Same pattern as the work-area branch, using controllers and the event row
					// array.
					case ActiveUnit.ERROREVENT:
						_lviewSignals.SmallImageList = null;
						PrevActiveUnit = ActiveUnit.ERROREVENT;
						_pmController = _pmProject.ControllerCollection.Item(_lviewUnits.Items[_iCurSelectedUnitIndex].Text);
			
						for(int i = 0; i < _pmController.SignalCollection.Count; i++)
						{
							_pmSignal = _pmController.SignalCollection.Item(i);
							_alvitemEventSignal[i].Text = _pmSignal.Name;
							_alvitemEventSignal[i].SubItems.Add(string.Empty);
							_alvitemEventSignal[i].SubItems.Add(_pmSignal.Type);
							switch (_pmSignal.Type)
							{
								case "DO": 
									_alvitemEventSignal[i].Tag = "DO";
									break;
								case "DI": 
									_alvitemEventSignal[i].Tag = "DI";
									break;
								case "GO": 
									_alvitemEventSignal[i].Tag = "GO";
									break;
								case "GI": 
									_alvitemEventSignal[i].Tag = "GI";
									break;
								case "N/A": 
									_alvitemEventSignal[i].Tag = "N/A";
									break;
							}
							_lviewSignals.Items.Add(_alvitemEventSignal[i]);
						}
						foreach(ListViewItem alvitemSignal in _lviewSignals.Items)
						{
							if (!alvitemSignal.Enabled)
							{
								alvitemSignal.Enabled = true;
							}
						}
						break;
				}

				// Subscribes only when the first row is enabled. In the tool view that is false
				// when the group output is missing, and an empty list skips subscribing too.
				if (_lviewSignals.Items.Count > 0)
				{
					if(_lviewSignals.Items[0].Enabled)
						Subscribe();
				}
				_lviewSignals.ShowSelection = true;
			}
			catch(Exception) 
			{
				GTPUMessageBox.Show(this, null, string.Format("Units_Click(): \n{0}", _ResMan.GetString("OPTPM_COMMON_UNEXPERROR")), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}
		
		
		/// <summary>
		/// The item's Index under View selects the kind: 0 work areas, 1 tool, 2 events.
		/// PrevActiveUnit keeps the old kind so the next UnSubscribe detaches the right objects.
		/// Work-area and event views select row 0 and call Units_Click; the tool view fills its
		/// list through the combo handler and FillList instead.
		/// </summary>
		private void View_Click(object sender, EventArgs e)
		{
			try
			{
				MenuItem menuitem = (MenuItem)sender;
				_lviewUnits.Items.Clear();
				_mitemSetTrue.Text = "";
				_mitemSetFalse.Text = "";
				_mitemSetIdle.Text = "";
				PrevActiveUnit = CurActiveUnit;

				if (menuitem.Index == 0)
				{
					CurActiveUnit = ActiveUnit.WORKAREA;
					foreach(ListViewItem alvitemWorkareaItem in _alvitemWorkareaItems)
					{
						_lviewUnits.Items.Add(alvitemWorkareaItem);
						alvitemWorkareaItem.Selected = false;
					}
					_columnHeaderUnits.Text = _ResMan.GetString("OPTPM_IO_WORKAREAS");
					_lviewUnits.SmallImageList = _imgList;
					
					this._lviewUnits.Location = UnitsWALocation;
					this._lviewSignals.Location = SignalsWALocation;

					this._lviewUnits.Size = UnitsWASize;
					this._lviewSignals.Size = SignalsWASize;
					this._cmbTool.Visible = false;
					this._PicBox.Visible = false;
				}
				else if (menuitem.Index == 1)
				{
					CurActiveUnit = ActiveUnit.TOOLCONFIG;
					_columnHeaderUnits.Text = _ResMan.GetString("OPTPM_IO_TOOLCONF");		
					_lviewUnits.SmallImageList = _imgList;
					this._lviewUnits.Location = UnitsToolLocation;
					this._lviewSignals.Location = SignalsToolLocation;

					this._lviewUnits.Size = UnitsToolSize;
					this._lviewSignals.Size = SignalsToolSize;
					this._cmbTool.Visible = true;
					this._PicBox.Visible = true;
				}
				else if (menuitem.Index == 2)
				{
					CurActiveUnit = ActiveUnit.ERROREVENT;
					foreach (PmController pmcontroller in _pmProject.ControllerCollection)
					{
						// Controller rows are created anew on every visit to the events view,
						// unlike the cached work-area items.
						ListViewItem alvitemRobot = new ListViewItem(pmcontroller.Name);
						_lviewUnits.Items.Add(alvitemRobot);
					}
					_columnHeaderUnits.Text = "Events";
					_lviewUnits.SmallImageList = _imgList;
					
					this._lviewUnits.Location = UnitsWALocation;
					this._lviewSignals.Location = SignalsWALocation;

					this._lviewUnits.Size = UnitsWASize;
					this._lviewSignals.Size = SignalsWASize;
					this._cmbTool.Visible = false;
					this._PicBox.Visible = false;
				}
				if (CurActiveUnit == ActiveUnit.TOOLCONFIG)
				{
	   				// The handler is also called explicitly, so the list is rebuilt whether or not
	   				// setting the index raises the event. FillList then loads gripper 0 again.
	   				_cmbTool.SelectedIndex = 0;
					this._cmbTool_SelectedIndexChanged(this, EventArgs.Empty);
					FillList();
				}
				else if (_lviewUnits.Items.Count > 0)
				{
					_lviewUnits.Items[0].Selected = true; 
					_lviewUnits.SelectedIndex = 0;
					Units_Click(this, EventArgs.Empty);
				}				
			}			
			catch (Exception) 
			{
				GTPUMessageBox.Show(this, null, string.Format("View_Click(): \n{0}", _ResMan.GetString("OPTPM_COMMON_UNEXPERROR")), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// Change events can be raised off the UI thread. Invoke runs the update on the form's
		/// thread and waits for it to finish.
		/// </summary>
		private void PmSignal_SignalChanged(object sender, EventArgs e)
		{
			try
			{
				this.Invoke(new EventHandler(PmSignal_SignalChanged_UI), new object[] {sender,e}); 
			}
			catch (Exception) 
			{
				GTPUMessageBox.Show(this, null, string.Format("PmSignal_SignalChanged(): \n{0}", _ResMan.GetString("OPTPM_COMMON_UNEXPERROR")), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// A PmSignal sender updates the value cell of each row with the same name. A PmGripper
		/// sender carries the group value, which is decoded into activator states and then into
		/// zone states. The zones come from _pmToolConfig, so the displayed configuration must be
		/// the current one.
		/// </summary>
		private void PmSignal_SignalChanged_UI(object sender, EventArgs e)
		{
			try
			{
				if (sender is PmSignal)
				{
					PmSignal pmsignal = (PmSignal)sender;
					for(int j = 0; j<_lviewSignals.Items.Count; j++ )
					{
						if (_lviewSignals.Items[j].Text.Equals(pmsignal.Name))
						{
							_lviewSignals.Items[j].SubItems[1].Text = pmsignal.CurrentValue.ToString();
						}
					}
				}
				if (sender is PmGripper)
				{
					PmGripper pmgripper = (PmGripper)sender;
					
					string strBinaryValue = string.Empty;
					// The bit count is the binary length of the group maximum, and bits are filled
					// least significant first. Example: maximum 15 gives "1111", so 4 bits; a
					// current value of 5 gives "101", so barray is true, false, true, false.
					int maxbits = Convert.ToString((long)pmgripper.MaxValueOnGroupSignal, 2).Length;
					strBinaryValue = Convert.ToString((long)pmgripper.CurrentGroupSignalValue, 2);
					bool[] barray = new bool[maxbits];
					for (int k = 0; k < maxbits; k++)
						barray[k] = false;
					
					int i = strBinaryValue.Length - 1;
					int j = 0;
					while (i >= 0)
					{
						if (strBinaryValue[i] == '1')
							barray[j] = true;
						else
							barray[j] = false;
						i--;
						j++;
					}

					// Each activator derives its state from the bit array. States 0, 1 and 2 are
					// shown as active, deactive and idle, and names are matched against every row.
					foreach(DictionaryEntry de in _pmGripper.Activators )
					{
						PmActivator pmactivator = (PmActivator)de.Value;
						pmactivator.SetActivatorState(barray);
						if (pmactivator.State == 0)
						{
							for(int k = 0; k<_lviewSignals.Items.Count; k++ )
							{
								if (_lviewSignals.Items[k].Text.Equals(pmactivator.Name))
								{
									_lviewSignals.Items[k].SubItems[1].Text = _ResMan.GetString("OPTPM_IO_ACTIVE");
								}
							}
						}
						if (pmactivator.State == 1)
						{
							for(int k = 0; k<_lviewSignals.Items.Count; k++ )
							{
								if (_lviewSignals.Items[k].Text.Equals(pmactivator.Name))
								{
									_lviewSignals.Items[k].SubItems[1].Text = _ResMan.GetString("OPTPM_IO_DEACTIVE");
								}
							}
						}
						if (pmactivator.State == 2)
						{
							for(int k = 0; k<_lviewSignals.Items.Count; k++ )
							{
								if (_lviewSignals.Items[k].Text.Equals(pmactivator.Name))
								{
									_lviewSignals.Items[k].SubItems[1].Text = _ResMan.GetString("OPTPM_IO_IDLE");
								}
							}
						}
					}
		
					// Zones compute their state from their activators, so activators must be
					// updated first. State 99 blanks the value cell.
					foreach (PmZone pmzone in _pmToolConfig.ZoneList)
					{ 
						pmzone.SetZoneState();
						if (pmzone.State == 0)
						{
							for(int k = 0; k<_lviewSignals.Items.Count; k++ )
							{
								if (_lviewSignals.Items[k].Text.Equals(pmzone.Name))
								{
									_lviewSignals.Items[k].SubItems[1].Text = _ResMan.GetString("OPTPM_IO_ACTIVE");
								}
							}
						}
						if (pmzone.State == 1)
						{
							for(int k = 0; k<_lviewSignals.Items.Count; k++ )
							{
								if (_lviewSignals.Items[k].Text.Equals(pmzone.Name))
								{
									_lviewSignals.Items[k].SubItems[1].Text = _ResMan.GetString("OPTPM_IO_DEACTIVE");
								}
							}
						}
						if (pmzone.State == 2)
						{
							for(int k = 0; k<_lviewSignals.Items.Count; k++ )
							{
								if (_lviewSignals.Items[k].Text.Equals(pmzone.Name))
								{
									_lviewSignals.Items[k].SubItems[1].Text = _ResMan.GetString("OPTPM_IO_IDLE");
								}
							}
						}
						if (pmzone.State == 99)
						{
							for(int k = 0; k<_lviewSignals.Items.Count; k++ )
							{
								if (_lviewSignals.Items[k].Text.Equals(pmzone.Name))
								{
									_lviewSignals.Items[k].SubItems[1].Text = string.Empty;
								}
							}
						}
					}
				}
			}
			catch (Exception) 
			{
				GTPUMessageBox.Show(this, null, string.Format("PmSignal_SignalChanged_UI(): \n{0}", _ResMan.GetString("OPTPM_COMMON_UNEXPERROR")), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}
	
		/// <summary>
		/// On OK, an empty entry falls back to the saved value, which is parsed as an unsigned
		/// integer and written when it is at most the signal's maximum. An out-of-range value shows
		/// an error and returns before the restore steps. On cancel, the cell text is restored, and
		/// then the layout, menus and rows are unlocked.
		/// </summary>
		private void _pmIONumEditor_Closed(object sender, EventArgs e)
		{
			try
			{
				if (_pmIONumEditor.DialogResult == DialogResult.OK)
				{
					if(_tbxGroupSignalvalue.Text == string.Empty)
						_tbxGroupSignalvalue.Text = strSavedValue;

					uint Value = Convert.ToUInt32(_tbxGroupSignalvalue.Text);
					if (Value >= 0 && Value <= _pmSignal.MaxValue)
					{
						_pmSignal.WriteToController(Value);
					}
					else
					{
						GTPUMessageBox.Show(this, null, string.Format("{0}",_ResMan.GetString("OPTPM_IO_VALOUTRANGE")), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Error, MessageBoxButtons.OK);
						return;
					}
				}
				else
				{
					_lviewSignals.Items[_lviewSignals.SelectedIndex].SubItems[1].Text = strSavedValue;
				}
				// Moves the list back to the right of the units list (x 220), where the layouts
				// place it.
				_lviewSignals.Left = _lviewUnits.Width;
				_tbxGroupSignalvalue.Visible = false;
				_tbxGroupSignalvalue.SendToBack();
				CancelItemEnabled = true;
				_mitemSetTrue.Enabled = true;
				_mitemView.Enabled = true;
				UpdateSignalListView(true);
				_lviewSignals.Invalidate();
				// The editor is removed, detached, disposed and nulled, so SetTrue_Click builds a
				// new one next time.
				MainPanel.Controls.Remove(_pmIONumEditor);
				_pmIONumEditor.Closed -= new System.EventHandler(this._pmIONumEditor_Closed);
				if (_pmIONumEditor != null)
				{
					_pmIONumEditor.Dispose();
					_pmIONumEditor = null;
				}
			}
			catch (GeneralException ge)
			{
				ShowGTPUMessageBox(ge);
			}
			catch (Exception) 
			{
				GTPUMessageBox.Show(this, null, string.Format("_pmIONumEditor_Closed(): \n{0}", _ResMan.GetString("OPTPM_COMMON_UNEXPERROR")), _ResMan.GetString("OPTPM_COMMON_APPERROR"), MessageBoxIcon.Error, MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// Switches the tool view to the gripper at the combo's index. It unsubscribes the previous
		/// unit before replacing _pmGripper, lists that gripper's configurations with row 0
		/// selected, then lets Units_Click fill the signals. The Subscribe here is replaced by the
		/// one in Units_Click.
		/// </summary>
		private void _cmbTool_SelectedIndexChanged(object sender, EventArgs e)
		{
			UnSubscribe(PrevActiveUnit);
			PrevActiveUnit = ActiveUnit.TOOLCONFIG;
			_pmGripper = _pmProject.GripperCollection.Item(_cmbTool.SelectedIndex);
			if (!_pmGripper.GroupOutputNotConfigured && !_pmGripper.GroupOutputNotInRC)
			{
				Subscribe();
			}
			_lviewUnits.Items.Clear();
			if(_pmGripper.ToolConfigList.Count > 0)
			{
				for(int j = 0; j < _pmGripper.ToolConfigList.Count; j++ )
				{
					_pmToolConfig = _pmGripper.ToolConfigList[j];
					_alvitemToolConfigs[j].Text = _pmToolConfig.Name;
					_alvitemToolConfigs[j].ImageIndex = 4;
					_lviewUnits.Items.Add(_alvitemToolConfigs[j]);
				}
				_lviewUnits.Items[0].Selected = true;
				_lviewUnits.SelectedIndex = 0;
			}
			Units_Click(this, EventArgs.Empty);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The subscribed unit is unsubscribed before the controls are disposed, so that no
			// SignalChanged event reaches a disposed form.
			UnSubscribe(PrevActiveUnit);
			// A second Dispose call skips this block, and base.Dispose runs only inside it.
			if(!this.IsDisposed)
			{
				if( disposing )
				{
					if(_lviewUnits != null)
					{
						_lviewUnits.Dispose();
						_lviewUnits = null;
					}
					if(_columnHeaderUnits != null)
					{
						_columnHeaderUnits.Dispose();
						_columnHeaderUnits = null;
					}
					if(_lviewSignals != null)
					{
						_lviewSignals.Dispose();
						_lviewSignals = null;
					}
					if(_columnHeaderName != null)
					{
						_columnHeaderName.Dispose();
						_columnHeaderName = null;
					}
					if(_columnHeaderValue != null)
					{
						_columnHeaderValue.Dispose();
						_columnHeaderValue = null;
					}
					if(_columnHeaderType != null)
					{
						_columnHeaderType.Dispose();
						_columnHeaderType = null;
					}
					if(_tbxGroupSignalvalue != null)
					{
						_tbxGroupSignalvalue.Dispose();
						_tbxGroupSignalvalue = null;
					}
					if(_mitemSetTrue != null)
					{
						_mitemSetTrue.Dispose();
						_mitemSetTrue = null;
					}
					if(_mitemSetFalse != null)
					{
						_mitemSetFalse.Dispose();
						_mitemSetFalse = null;
					}
					if(_mitemSetIdle != null)
					{
						_mitemSetIdle.Dispose();
						_mitemSetIdle = null;
					}
					if(_mitemView != null)
					{
						_mitemView.Dispose();
						_mitemView = null;
					}
					if(_mitemWorkareas != null)
					{
						_mitemWorkareas.Dispose();
						_mitemWorkareas = null;
					}
					if(_mitemGrippers != null)
					{
						_mitemGrippers.Dispose();
						_mitemGrippers = null;
					}
					// The numeric editor is still alive only if the dialog is closed while a
					// group-output edit is open.
					if(_pmIONumEditor != null)
					{
						_pmIONumEditor.Dispose();
						_pmIONumEditor = null;
					}
				}

				base.Dispose(disposing);
			}
		}
	}
}
