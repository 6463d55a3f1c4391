/*
 * Spawn takes the next object from PropManager's pool entry for _propType, advancing TopIndex, and
 * places it at this spot under the parent StationModule's spawned-props root.
 */
using UnityEngine;

public class GenericProp : MonoBehaviour {

	[SerializeField]
	private PropManager.PROP_TYPE _propType;

	public void Spawn() {
		PropManager.PropPoolEntry entry = PropManager.Instance.PropPoolStack.Find(p => p.Key == _propType);
		GameObject prop = entry.ObjectPool[entry.TopIndex];
		entry.TopIndex++;
		prop.transform.parent = GetComponentInParent<StationModule>().SpawnedProps_root.transform;
		prop.transform.position = transform.position;
		prop.transform.rotation = transform.rotation;
		prop.SetActive(true);
	}
}
