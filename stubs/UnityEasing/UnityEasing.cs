// Stand-in for the UnityEasing library: ValaharMask imports the namespace and uses nothing of it.
namespace UnityEasing
{
}
