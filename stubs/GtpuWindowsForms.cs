// Stand-in for the teach pendant's DRAVEVIO.Robotics.GTPU.Windows.Forms namespace, which can't be
// had here. The program names it in a using and takes nothing from it; a namespace with no types
// exists only in the compilation that declares it, so the program's project compiles this file.
namespace DRAVEVIO.Robotics.GTPU.Windows.Forms
{
}
