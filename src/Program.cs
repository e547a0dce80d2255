using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.Processes.PickMaster
{
	/// <summary>
	/// The start: PmViewIO project-file controller-file
	/// </summary>
	public class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Application.Run(CreateView(args[0], new Controller(args[1])));
		}

		/// <summary>
		/// Loads the project on the controller and builds the view over the program's strings and icons.
		/// </summary>
		public static PmViewIO CreateView(string projectFile, Controller controller)
		{
			TpsResourceManager resMan = new TpsResourceManager("DRAVEVIO.Robotics.Processes.PickMaster.Strings", typeof(Program).Assembly);
			return new PmViewIO(new PmProject(projectFile, controller), resMan);
		}
	}
}
