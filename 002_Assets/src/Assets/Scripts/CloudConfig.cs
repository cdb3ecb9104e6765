/*
 * Tag names used to find map objects, and the component listing an object's cloud objects.
 */
using UnityEngine;

public class Tags
{
	public const string MapLevel = "Level";
	public const string MapLockLevel = "LockLevel";
	public const string MapCloud = "Cloud";
	public const string FuncBuilding = "FuncBuilding";
}

public class CloudConfig : MonoBehaviour {

	public GameObject[] Clouds;

}
