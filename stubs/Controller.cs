// Stand-in for the robot controller, a device that can't be had here: a plain controller read
// from a small text file (see controller.txt), with no network. Its signals hold their values in
// memory and report changes on the controller's own thread, as a real controller does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace DRAVEVIO.Robotics
{
	/// <summary>
	/// The controller's error. HResult is the controller's error code.
	/// </summary>
	public class GeneralException : Exception
	{
		public GeneralException(string message, uint code) : base(message)
		{
			HResult = unchecked((int)code);
		}
	}
}

namespace DRAVEVIO.Robotics.Controllers
{
	/// <summary>
	/// A robot controller: its system version and its IO signals by name.
	/// </summary>
	public class Controller
	{
		private Hashtable _signals = new Hashtable();
		private string _strSystemVersion = string.Empty;
		private BlockingCollection<ThreadStart> _events = new BlockingCollection<ThreadStart>();

		/// <summary>
		/// Reads the controller file: "version 5.1", then "name type bits value [readonly]" a line.
		/// </summary>
		public Controller(string fileName)
		{
			foreach (string line in File.ReadAllLines(fileName))
			{
				string[] words = line.Split(new char[] {' ', '\t'}, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0 || words[0].StartsWith("#"))
					continue;
				if (words[0] == "version")
					_strSystemVersion = words[1];
				else
					_signals[words[0]] = new Signal(this, words[0], words[1], Convert.ToInt32(words[2]),
						Convert.ToUInt32(words[3]), words.Length > 4 && words[4] == "readonly");
			}
			Thread thread = new Thread(new ThreadStart(Deliver));
			thread.IsBackground = true;
			thread.Start();
		}

		public string SystemVersion
		{
			get { return _strSystemVersion; }
		}

		/// <summary>
		/// The signal of that name, or null when the controller has none.
		/// </summary>
		public Signal GetSignal(string name)
		{
			return (Signal)_signals[name];
		}

		internal void Post(ThreadStart action)
		{
			_events.Add(action);
		}

		/// <summary>
		/// The controller's event thread: it raises the queued change events one after another.
		/// </summary>
		private void Deliver()
		{
			foreach (ThreadStart action in _events.GetConsumingEnumerable())
				action();
		}
	}

	/// <summary>
	/// An IO signal of the controller.
	/// </summary>
	public class Signal
	{
		private Controller _controller;
		private ArrayList _handlers = new ArrayList();
		private bool _bReadOnly;
		private uint _uValue;

		internal Signal(Controller controller, string name, string type, int bits, uint value, bool readOnly)
		{
			_controller = controller;
			Name = name;
			Type = type;
			MaxValue = (uint)((1UL << bits) - 1);
			_uValue = value;
			_bReadOnly = readOnly;
		}

		public string Name { get; private set; }

		/// <summary>
		/// DO, DI, GO or GI.
		/// </summary>
		public string Type { get; private set; }

		public uint MaxValue { get; private set; }

		public uint Value
		{
			get { lock (_handlers) return _uValue; }
		}

		/// <summary>
		/// Raised on the controller's thread after each change. A handler that is added gets one
		/// event with the current value first.
		/// </summary>
		public event EventHandler Changed
		{
			add
			{
				lock (_handlers)
					_handlers.Add(value);
				Raise(new object[] {value});
			}
			remove
			{
				lock (_handlers)
					_handlers.Remove(value);
			}
		}

		/// <summary>
		/// Writes the signal. Inputs and read-only signals refuse it with a GeneralException.
		/// </summary>
		public void Write(uint value)
		{
			if (Type == "DI" || Type == "GI")
				throw new GeneralException("Writing an input is not allowed", 0xc004001d);
			if (_bReadOnly)
				throw new GeneralException("The signal's access level is read-only", 0xc0040024);
			object[] handlers;
			lock (_handlers)
			{
				if (_uValue == value)
					return;
				_uValue = value;
				handlers = _handlers.ToArray();
			}
			Raise(handlers);
		}

		/// <summary>
		/// Queues the event for the handlers. A handler removed before the event's turn is skipped,
		/// and no lock is held while a handler runs.
		/// </summary>
		private void Raise(object[] handlers)
		{
			_controller.Post(delegate
			{
				foreach (EventHandler handler in handlers)
				{
					bool bSubscribed;
					lock (_handlers)
						bSubscribed = _handlers.Contains(handler);
					if (bSubscribed)
						handler(this, EventArgs.Empty);
				}
			});
		}
	}
}
