using System;
using System.Xml;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Processes.PickMaster
{
	/// <summary>
	/// A unit of the project with a name and its signals on the controller.
	/// </summary>
	public class PmUnit : IPmNamed
	{
		private string _strName;
		private PmCollection<PmSignal> _pmSignals;

		public PmUnit(XmlElement xmlUnit, Controller controller)
		{
			_strName = xmlUnit.GetAttribute("Name");
			_pmSignals = PmSignal.ReadSignals(xmlUnit, controller);
		}

		public string Name
		{
			get { return _strName; }
		}

		public PmCollection<PmSignal> SignalCollection
		{
			get { return _pmSignals; }
		}

		public int NumberOfIOSignals
		{
			get { return _pmSignals.Count; }
		}
	}

	/// <summary>
	/// A work area. Its type is 0 work area, 1 conveyor, 2 pallet, or else slipsheet.
	/// </summary>
	public class PmWorkarea : PmUnit
	{
		private int _iType;

		public PmWorkarea(XmlElement xmlWorkarea, Controller controller) : base(xmlWorkarea, controller)
		{
			_iType = Convert.ToInt32(xmlWorkarea.GetAttribute("Type"));
		}

		public int Type
		{
			get { return _iType; }
		}
	}

	/// <summary>
	/// A robot controller of the project, with its error-event signals.
	/// </summary>
	public class PmController : PmUnit
	{
		public PmController(XmlElement xmlController, Controller controller) : base(xmlController, controller)
		{
		}
	}
}
