// Imported by WipeOut.cs, which uses the global Utility; no type of it is used.
namespace U3D
{
}
