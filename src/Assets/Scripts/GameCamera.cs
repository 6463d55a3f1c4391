/*
 * Places the game camera in one of three modes. Follow keeps a fixed offset and rotation from the
 * player's camera pivot once CharacterLoaded is set. Fixed_Free_Rot turns with the mouse axes, and
 * Fixed_No_Rot holds still. SetCam, SetObservingCam and SetTrainCam save the current placement
 * before switching, but only when nothing is saved yet. RecoverCam restores that placement and
 * clears the save, so nested switches return to the first saved placement. LateUpdate records each
 * frame's parent for SaveCam while no save is held.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour {

    public enum CAM_MODE
    {
        Follow,
        Fixed_Free_Rot,
        Fixed_No_Rot
    }

    [SerializeField]
    private float _rotationSpeed;

    private CAM_MODE _mode;
    private bool _characterLoaded;
    private Transform _pivot;
    private Vector3 _followOffset;
    private Quaternion _followRotation;

    private bool _saved;
    private Transform _lastParent;
    private Transform _savedParent;
    private Vector3 _savedPosition;
    private Quaternion _savedRotation;
    private CAM_MODE _savedMode;

    public bool CharacterLoaded
    {
        get { return _characterLoaded; }
        set
        {
            _characterLoaded = value;
            if (_characterLoaded)
            {
                // Offset and rotation are captured when this is set to true. For example, a camera
                // at (0,12,-8) with the pivot at the origin keeps the offset (0,12,-8).
                _pivot = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().CameraPivot.transform;
                _followOffset = transform.position - _pivot.position;
                _followRotation = transform.rotation;
            }
        }
    }

    void Awake()
    {
        _lastParent = transform.parent;
    }

    void LateUpdate()
    {
        if (!_saved)
        {
            // While a save is held, _lastParent stays frozen at the parent from before the switch.
            _lastParent = transform.parent;
        }
        switch (_mode)
        {
            case CAM_MODE.Follow:
                if (_characterLoaded)
                {
                    transform.position = _pivot.position + _followOffset;
                    transform.rotation = _followRotation;
                }
                break;
            case CAM_MODE.Fixed_Free_Rot:
                // Each frame adds the mouse deltas to the Euler angles, scaled by _rotationSpeed:
                // the negated Mouse Y changes pitch and Mouse X changes yaw.
                transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + new Vector3(-Input.GetAxis("Mouse Y"), Input.GetAxis("Mouse X"), 0f) * _rotationSpeed);
                break;
        }
    }

    public void SetParent(Transform parent)
    {
        transform.parent = parent;
    }

    public void SetCam(Transform anchor, CAM_MODE mode)
    {
        Debug.Log("Setting cam at " + anchor.name + " in mode " + mode);
        // Follow neither saves nor moves the camera here; LateUpdate snaps it back to the pivot
        // once the character is loaded. An existing save is left in place.
        if (mode != CAM_MODE.Follow)
        {
            SaveCam();
            transform.position = anchor.position;
            transform.rotation = anchor.rotation;
        }
        _mode = mode;
    }

    public void SetObservingCam()
    {
        SaveCam();
        _mode = CAM_MODE.Fixed_No_Rot;
    }

    public void SetTrainCam()
    {
        SaveCam();
        _mode = CAM_MODE.Fixed_Free_Rot;
    }

    public void RecoverCam()
    {
        if (!_saved)
        {
            return;
        }
        Debug.Log("Recovering cam");
        transform.parent = _savedParent;
        transform.localPosition = _savedPosition;
        transform.localRotation = _savedRotation;
        _mode = _savedMode;
        _saved = false;
    }

    private void SaveCam()
    {
        if (_saved)
        {
            return;
        }
        // The parent the camera had in the last frame, as an observed object sets the camera's parent before calling SetCam
        Transform current = transform.parent;
        _savedParent = _lastParent;
        // Setting Transform.parent keeps the world position. So the camera is briefly reparented
        // to measure its local placement relative to the old parent, then the new parent is
        // restored without moving it.
        transform.parent = _savedParent;
        _savedPosition = transform.localPosition;
        _savedRotation = transform.localRotation;
        transform.parent = current;
        _savedMode = _mode;
        _saved = true;
    }
}
