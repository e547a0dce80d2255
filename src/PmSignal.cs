using System;
using System.Xml;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Processes.PickMaster
{
	/// <summary>
	/// A process signal, found on the controller by its name.
	/// </summary>
	public class PmSignal : IPmNamed
	{
		private string _strName;
		/// <summary>
		/// Null when the controller has no signal of this name.
		/// </summary>
		private Signal _signal;

		public event EventHandler SignalChanged;

		public PmSignal(string name, Controller controller)
		{
			_strName = name;
			_signal = controller.GetSignal(name);
		}

		/// <summary>
		/// The signals that the element's Signal children name, in their order.
		/// </summary>
		public static PmCollection<PmSignal> ReadSignals(XmlElement xmlUnit, Controller controller)
		{
			PmCollection<PmSignal> pmSignals = new PmCollection<PmSignal>();
			foreach (XmlElement xmlSignal in xmlUnit.SelectNodes("Signal"))
				pmSignals.Add(new PmSignal(xmlSignal.GetAttribute("Name"), controller));
			return pmSignals;
		}

		public string Name
		{
			get { return _strName; }
		}

		/// <summary>
		/// The controller's type (DO, DI, GO or GI), or "N/A" when the controller lacks the signal.
		/// </summary>
		public string Type
		{
			get { return _signal == null ? "N/A" : _signal.Type; }
		}

		public uint CurrentValue
		{
			get { return _signal.Value; }
		}

		public int MaxValue
		{
			get { return (int)_signal.MaxValue; }
		}

		/// <summary>
		/// Attaches the controller's change events, which raise SignalChanged with this signal as sender.
		/// </summary>
		public void Subscribe()
		{
			if (_signal != null)
				_signal.Changed += new EventHandler(Signal_Changed);
		}

		public void UnSubscribe()
		{
			if (_signal != null)
				_signal.Changed -= new EventHandler(Signal_Changed);
		}

		/// <summary>
		/// Writes the value to the controller, whose GeneralException passes to the caller.
		/// </summary>
		public void WriteToController(uint value)
		{
			_signal.Write(value);
		}

		private void Signal_Changed(object sender, EventArgs e)
		{
			if (SignalChanged != null)
				SignalChanged(this, EventArgs.Empty);
		}
	}
}
