using System;
using System.Collections;
using System.Xml;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Processes.PickMaster
{
	/// <summary>
	/// A tool: its signals, its activators and the configurations of zones that group them. The
	/// states of all its activators are held together in one group output on the controller.
	/// </summary>
	public class PmGripper : PmUnit
	{
		private string _strGroupOutput;
		/// <summary>
		/// Null when the group output is not configured or the controller lacks it.
		/// </summary>
		private Signal _groupSignal;
		private Hashtable _htActivators = new Hashtable();
		private PmCollection<PmToolConfig> _pmToolConfigs = new PmCollection<PmToolConfig>();

		/// <summary>
		/// Raised with the tool as sender when its group output changes.
		/// </summary>
		public event EventHandler SignalChanged;

		public PmGripper(XmlElement xmlTool, Controller controller) : base(xmlTool, controller)
		{
			_strGroupOutput = xmlTool.GetAttribute("GroupOutput");
			if (_strGroupOutput != string.Empty)
				_groupSignal = controller.GetSignal(_strGroupOutput);
			foreach (XmlElement xmlActivator in xmlTool.SelectNodes("Activator"))
			{
				PmActivator pmactivator = new PmActivator(xmlActivator);
				_htActivators[pmactivator.Name] = pmactivator;
			}
			foreach (XmlElement xmlConfig in xmlTool.SelectNodes("Config"))
				_pmToolConfigs.Add(new PmToolConfig(xmlConfig, _htActivators));
		}

		public string GripperName
		{
			get { return Name; }
		}

		public PmCollection<PmToolConfig> ToolConfigList
		{
			get { return _pmToolConfigs; }
		}

		/// <summary>
		/// Every activator of the tool by name.
		/// </summary>
		public Hashtable Activators
		{
			get { return _htActivators; }
		}

		public bool GroupOutputNotConfigured
		{
			get { return _strGroupOutput == string.Empty; }
		}

		public bool GroupOutputNotInRC
		{
			get { return !GroupOutputNotConfigured && _groupSignal == null; }
		}

		public uint MaxValueOnGroupSignal
		{
			get { return _groupSignal.MaxValue; }
		}

		public uint CurrentGroupSignalValue
		{
			get { return _groupSignal.Value; }
		}

		public void Subscribe()
		{
			_groupSignal.Changed += new EventHandler(GroupSignal_Changed);
		}

		public void UnSubscribe()
		{
			_groupSignal.Changed -= new EventHandler(GroupSignal_Changed);
		}

		/// <summary>
		/// Writes the group value made from the states of all the tool's activators, in one write.
		/// </summary>
		public void WriteToController()
		{
			uint uValue = 0;
			foreach (PmActivator pmactivator in _htActivators.Values)
				uValue |= pmactivator.GroupBits();
			_groupSignal.Write(uValue);
		}

		private void GroupSignal_Changed(object sender, EventArgs e)
		{
			if (SignalChanged != null)
				SignalChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// A configuration of the tool: the zones in use.
	/// </summary>
	public class PmToolConfig : IPmNamed
	{
		private string _strName;
		private PmCollection<PmZone> _pmZones = new PmCollection<PmZone>();

		public PmToolConfig(XmlElement xmlConfig, Hashtable activators)
		{
			_strName = xmlConfig.GetAttribute("Name");
			foreach (XmlElement xmlZone in xmlConfig.SelectNodes("Zone"))
				_pmZones.Add(new PmZone(xmlZone, activators));
		}

		public string Name
		{
			get { return _strName; }
		}

		public PmCollection<PmZone> ZoneList
		{
			get { return _pmZones; }
		}
	}

	/// <summary>
	/// A zone of the tool: the activators that work together.
	/// </summary>
	public class PmZone : IPmNamed
	{
		private string _strName;
		private string _strType;
		private int _iState = 99;
		private PmCollection<PmActivator> _pmActivators = new PmCollection<PmActivator>();

		/// <summary>
		/// The zone's activators are the tool's, named by the zone's Activator children.
		/// </summary>
		public PmZone(XmlElement xmlZone, Hashtable activators)
		{
			_strName = xmlZone.GetAttribute("Name");
			_strType = xmlZone.GetAttribute("Type");
			foreach (XmlElement xmlActivator in xmlZone.SelectNodes("Activator"))
				_pmActivators.Add((PmActivator)activators[xmlActivator.GetAttribute("Name")]);
		}

		public string Name
		{
			get { return _strName; }
		}

		public string Type
		{
			get { return _strType; }
		}

		public PmCollection<PmActivator> ActivatorCollection
		{
			get { return _pmActivators; }
		}

		public int NumberOfActivators
		{
			get { return _pmActivators.Count; }
		}

		/// <summary>
		/// 0 active, 1 deactive or 2 idle when all its activators are in that state, else 99.
		/// </summary>
		public int State
		{
			get { return _iState; }
		}

		public void SetZoneState()
		{
			_iState = -1;
			foreach (PmActivator pmactivator in _pmActivators)
			{
				if (_iState == -1)
					_iState = pmactivator.State;
				else if (_iState != pmactivator.State)
					_iState = 99;
			}
			if (_iState == -1)
				_iState = 99;
		}
	}

	/// <summary>
	/// An activator of the tool, such as a vacuum cup, with two states (one bit of the group output:
	/// set is active, clear is deactive) or three (an activate bit and a deactivate bit: neither
	/// set is idle). States are 0 active, 1 deactive and 2 idle.
	/// </summary>
	public class PmActivator : IPmNamed
	{
		private string _strName;
		private string _strType;
		private int _iNumberOfStates;
		/// <summary>
		/// The activate bit, then with three states the deactivate bit.
		/// </summary>
		private int[] _aiBits;
		private int _iState = 1;

		public PmActivator(XmlElement xmlActivator)
		{
			_strName = xmlActivator.GetAttribute("Name");
			_strType = xmlActivator.GetAttribute("Type");
			_iNumberOfStates = Convert.ToInt32(xmlActivator.GetAttribute("States"));
			string[] astrBits = xmlActivator.GetAttribute("Bits").Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
			_aiBits = Array.ConvertAll(astrBits, new Converter<string, int>(Convert.ToInt32));
		}

		public string Name
		{
			get { return _strName; }
		}

		public string Type
		{
			get { return _strType; }
		}

		public int NumberOfStates
		{
			get { return _iNumberOfStates; }
		}

		public int State
		{
			get { return _iState; }
		}

		public void SetActivatorState(int state)
		{
			_iState = state;
		}

		/// <summary>
		/// Reads the state from the group output's bits, least significant first.
		/// </summary>
		public void SetActivatorState(bool[] bits)
		{
			if (bits[_aiBits[0]])
				_iState = 0;
			else if (_iNumberOfStates == 3 && !bits[_aiBits[1]])
				_iState = 2;
			else
				_iState = 1;
		}

		/// <summary>
		/// The activator's bits of the group value for its state.
		/// </summary>
		public uint GroupBits()
		{
			if (_iState == 0)
				return 1u << _aiBits[0];
			if (_iState == 1 && _iNumberOfStates == 3)
				return 1u << _aiBits[1];
			return 0;
		}
	}
}
