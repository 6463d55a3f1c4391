/*
 * Unity component that stores a station's integer Id and display name.
 */
using UnityEngine;

public class InteractiveMapStation : MonoBehaviour {
    public int Id;
    public string StationName;
}
