/*
 * Implemented by objects that expose the spawnable save data they hold.
 */
using System.Collections.Generic;

public interface IWorldObjectSpawner
{
	List<WorldObjectSaveDataSpawnable> SpawnableData { get; }
}
