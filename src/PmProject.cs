using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Processes.PickMaster
{
	/// <summary>
	/// A process project: its work areas, tools and robot controllers, read from the project file
	/// and bound to the signals of the controller that the pendant is attached to.
	/// </summary>
	public class PmProject
	{
		private Controller _controller;
		private string _strName;
		private string _strCurrentVersion = string.Empty;
		private PmCollection<PmWorkarea> _pmWorkareas = new PmCollection<PmWorkarea>();
		private PmCollection<PmGripper> _pmGrippers = new PmCollection<PmGripper>();
		private PmCollection<PmController> _pmControllers = new PmCollection<PmController>();

		public PmProject(string fileName, Controller controller)
		{
			_controller = controller;
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(fileName);
			XmlElement xmlProject = xmlDoc.DocumentElement;
			_strName = xmlProject.GetAttribute("Name");
			foreach (XmlElement xmlWorkarea in xmlProject.SelectNodes("Workarea"))
				_pmWorkareas.Add(new PmWorkarea(xmlWorkarea, controller));
			foreach (XmlElement xmlTool in xmlProject.SelectNodes("Tool"))
				_pmGrippers.Add(new PmGripper(xmlTool, controller));
			foreach (XmlElement xmlController in xmlProject.SelectNodes("Controller"))
				_pmControllers.Add(new PmController(xmlController, controller));
		}

		/// <summary>
		/// The controller's system version, such as "5.1". It is empty until CheckVersion has read it.
		/// </summary>
		public string CurrentVersion
		{
			get { return _strCurrentVersion; }
		}

		/// <summary>
		/// Reads the system version of the named controller; "" names the controller that the
		/// pendant is attached to, the only one that this program reaches.
		/// </summary>
		public void CheckVersion(string controllerName)
		{
			_strCurrentVersion = _controller.SystemVersion;
		}

		/// <summary>
		/// A caption of the project's name and the text, such as "Line 1 - Process signals".
		/// </summary>
		public string CaptionText(string text)
		{
			return string.Format("{0} - {1}", _strName, text);
		}

		public PmCollection<PmWorkarea> WorkareaCollection
		{
			get { return _pmWorkareas; }
		}

		public PmCollection<PmGripper> GripperCollection
		{
			get { return _pmGrippers; }
		}

		public PmCollection<PmController> ControllerCollection
		{
			get { return _pmControllers; }
		}
	}

	/// <summary>
	/// An item of the project that has a name.
	/// </summary>
	public interface IPmNamed
	{
		string Name { get; }
	}

	/// <summary>
	/// An ordered list of project items, read by index or by name.
	/// </summary>
	public class PmCollection<T> : IEnumerable where T : IPmNamed
	{
		private List<T> _lstItems = new List<T>();

		public int Count
		{
			get { return _lstItems.Count; }
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public T this[int index]
		{
			get { return _lstItems[index]; }
		}

		public T Item(int index)
		{
			return _lstItems[index];
		}

		/// <summary>
		/// The first item of that name, or the type's default when there is none.
		/// </summary>
		public T Item(string name)
		{
			return _lstItems.Find(delegate(T item) { return item.Name == name; });
		}

		public void Add(T item)
		{
			_lstItems.Add(item);
		}

		public IEnumerator GetEnumerator()
		{
			return _lstItems.GetEnumerator();
		}
	}
}
