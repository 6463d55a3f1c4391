// Plain stand-in for the FingerGestures plug-in (the gestures the host sends with OnTap/OnDrag, ScreenRaycaster): not its code; written from how src/ calls it.
using UnityEngine;

public enum GestureRecognitionState { Started, InProgress, Ended }

public abstract class Gesture
{
    public GestureRecognitionState State { get; set; }
    public GameObject Selection { get; set; }
}

public class TapGesture : Gesture
{
}

public class DragGesture : Gesture
{
    public Vector2 DeltaMove { get; set; }
}

public class ScreenRaycaster : MonoBehaviour
{
    public Camera[] Cameras = new Camera[1];
}
