// Stand-in for the AudioSystem plug-in: PowerUpManager.cs imports its namespace and uses none of its types
// (SoundManager is the game's own, in the global namespace), so the namespace is declared and holds nothing.
namespace AudioSystem
{
}
