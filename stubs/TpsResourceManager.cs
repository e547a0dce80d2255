// Stand-in for the teach pendant's resource manager (DRAVEVIO.Robotics.Tps.Resources), which can't
// be had here: the program's strings and the images it ships, read from its assembly.
using System.Drawing;
using System.Reflection;
using System.Resources;

namespace DRAVEVIO.Robotics.Tps.Resources
{
	/// <summary>
	/// Reads strings from the string table baseName and images from the resources named as the
	/// image files, both in the given assembly.
	/// </summary>
	public class TpsResourceManager
	{
		private ResourceManager _resMan;
		private Assembly _assembly;

		public TpsResourceManager(string baseName, Assembly assembly)
		{
			_resMan = new ResourceManager(baseName, assembly);
			_assembly = assembly;
		}

		public string GetString(string key)
		{
			return _resMan.GetString(key);
		}

		public Image GetImage(string name)
		{
			return Image.FromStream(_assembly.GetManifestResourceStream(name));
		}
	}
}
