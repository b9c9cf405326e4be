// Stand-in for the particle effects plug-in's spawner (CFX_SpawnSystem): each call instantiates the
// given prefab through the engine (no pooling).
using UnityEngine;

public class CFX_SpawnSystem : MonoBehaviour
{
	public static GameObject GetNextObject(GameObject sourceObj, bool activateObject = true)
	{
		GameObject clone = (GameObject)Instantiate(sourceObj);
		clone.SetActive(activateObject);
		return clone;
	}
}
