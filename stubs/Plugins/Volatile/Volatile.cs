// Stand-in for the Volatile physics plug-in: Main.cs imports its namespace and uses none of its types,
// so the namespace is declared and holds nothing.
namespace Volatile
{
}
