/*
 * Shows a station map through its own orthographic camera, with scroll-wheel zoom and Fire3-drag
 * panning while it is open, and draws the current mission route over it. Open activates the map,
 * turns on input handling in Update and rebuilds the route. To do that, SetPath maps the mission's
 * stations to scene station objects by Id, and DrawPath stretches one sprite between each
 * consecutive pair. Close hides the map and stops input handling. Station text is sent to UIHelper
 * either from a stored id and name or from a pressed station object.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class InteractiveMap: MonoBehaviour{

    [SerializeField]GameObject _pathSprite;
    [SerializeField]List<GameObject> _dynamicFootPrintList;
    /// <summary>
    /// Scene stations searched by Id when the route is built; with duplicate Ids only the first in
    /// list order is used.
    /// </summary>
    [SerializeField]List<InteractiveMapStation> _stationIdList;
    [SerializeField]GameObject _mapObj;
    [SerializeField]InteractiveMapStation _aux;
    [SerializeField]Camera _mapCam;

    [SerializeField]float _wheelMovSpeed;
    [SerializeField]float _mapSpriteSize;

    [SerializeField]float _maxCamSize;
    [SerializeField]float _minCamSize;

    /// <summary>
    /// Pan bounds for the camera position: x and z are the minimum and maximum x, y and w the
    /// minimum and maximum y.
    /// </summary>
    [SerializeField]Vector4 _mapLimits;

    [SerializeField]float _dragSpeed;
    [SerializeField]float _dragZoomK;

    [SerializeField]Vector3 _currentStationSize;

    float _inputWheelAxis;
    int _currentId;
    string _currentStationName;
    bool _open;
    bool _rdyToDrag;
    InteractiveMapStation _stationPressed;
    InteractiveMapStation _highlightStation;
    List<GameObject> _currentPath;
    List<GameObject> _currentPathTextures;

    Vector2 _lastPos;
    Vector2 _currentPos;
    Vector2 _offSet;

    void Start(){
        _lastPos = _currentPos = Vector2.zero;
    }
	

	void Update () {
	
        // Input is handled only between Open and Close.
        if(_open){
            _inputWheelAxis = Input.GetAxis("Mouse ScrollWheel");

            // Zoom and drag are exclusive within a frame, so any scroll input skips drag handling.
            // A positive axis grows the orthographic size, which zooms out. Scaling by
            // Time.timeScale stops zooming while time is paused, and the result is clamped to the
            // minimum and maximum sizes.
            if (_inputWheelAxis != 0.0f){
                _mapCam.orthographicSize += _wheelMovSpeed*Time.timeScale*_inputWheelAxis;

                if(_mapCam.orthographicSize>_maxCamSize){
                    _mapCam.orthographicSize = _maxCamSize;
                }else if(_mapCam.orthographicSize<_minCamSize){
                    _mapCam.orthographicSize = _minCamSize;
                }
            }else{          
                // Pressing records the starting mouse position. The held branch runs only for a
                // press that began here, because _rdyToDrag is set only on press and cleared on
                // release.
                if(Input.GetButtonDown("Fire3")){
                    _rdyToDrag = true;
                    _currentPos = (Vector2)Input.mousePosition;
                }else if(_rdyToDrag && Input.GetButton("Fire3")){
					Debug.Log("Pressed wheel");
                    _lastPos = _currentPos;
                    _currentPos = (Vector2)Input.mousePosition;
                    // The mouse delta is scaled by speed, frame time and zoom range, then divided
                    // by camera z times _dragZoomK. Example: delta (20, 0), speed 1, deltaTime
                    // 0.02, size range 8, z -10 and K 1 give (-0.32, 0), so with a negative z the
                    // camera moves against the mouse.
                    _offSet = (_currentPos-_lastPos)*_dragSpeed*Time.deltaTime*(_maxCamSize-_minCamSize)/(_mapCam.transform.position.z*_dragZoomK);
					Debug.Log("offset: " + _offSet);
                    _mapCam.transform.position = new Vector3(_mapCam.transform.position.x+_offSet.x, _mapCam.transform.position.y+_offSet.y, _mapCam.transform.position.z);
                    
                    // Each axis is clamped separately to _mapLimits; e.g. with a maximum x of 10,
                    // a position of 12 becomes 10.
                    if(_mapCam.transform.position.x > _mapLimits.z ){
						Debug.Log("x>");
                        _mapCam.transform.position  = new Vector3(_mapLimits.z, _mapCam.transform.position.y, _mapCam.transform.position.z );
                    }else if(_mapCam.transform.position.x < _mapLimits.x ){
                        _mapCam.transform.position  = new Vector3(_mapLimits.x, _mapCam.transform.position.y, _mapCam.transform.position.z );
						Debug.Log("x<");
                    }

                    if(_mapCam.transform.position.y > _mapLimits.w ){
						Debug.Log("Y>");
                        _mapCam.transform.position  = new Vector3(_mapCam.transform.position.x, _mapLimits.w, _mapCam.transform.position.z );
                    }else if(_mapCam.transform.position.y < _mapLimits.y ){
                        _mapCam.transform.position  = new Vector3( _mapCam.transform.position.x, _mapLimits.y, _mapCam.transform.position.z );
						Debug.Log("Y<");
                    }
                }else if(Input.GetButtonUp("Fire3")){
                    _rdyToDrag = false;
					Debug.Log("Pressed up");
                }
            }
        }


	}

    /// <summary>
    /// Rebuilds route sprites from _currentPath, destroying those from the previous call first so
    /// repeated opens don't stack them.
    /// </summary>
    void DrawPath(){
		Debug.Log ("DrawingPath");
        Vector3 dir;
        RectTransform image;

        if (_currentPathTextures == null) {
            _currentPathTextures = new List<GameObject> ();
        } else {
            for (int i = 0; i < _currentPathTextures.Count; i++) {
                Destroy (_currentPathTextures [i]);
            }
            _currentPathTextures.Clear ();


        }


        // One sprite per consecutive pair, so n stations give n-1 segments and a single station
        // draws nothing.
        if(_currentPath!=null && _currentPath.Count >0){
            for (int i = 0; i < _currentPath.Count-1; i++) {
                dir = (_currentPath[i+1].transform.position - _currentPath[i].transform.position);
                Debug.Log("Directionm between "+i+" and "+(i+1)+" is: " + dir);
                GameObject go = (GameObject)Instantiate(_pathSprite, _currentPath[i].transform.position, Quaternion.Euler(dir.normalized));
                // LookAt sets the final facing toward the next station, replacing the rotation
                // passed to Instantiate.
                go.transform.LookAt(_currentPath[i+1].transform);
                // Parenting to _mapObj hides the segments together with the map when it is
                // deactivated.
                go.transform.SetParent(_mapObj.transform);
                _currentPathTextures.Add(go);
                Debug.Log("dir mag: " + dir.magnitude);
                image = go.GetComponentInChildren<RectTransform>();
                // Only the height changes: distance times _mapSpriteSize times 128, e.g. distance
                // 2 with size 0.5 gives 128.
                image.sizeDelta = new Vector2(image.sizeDelta.x, dir.magnitude * _mapSpriteSize*128f);
                Debug.Log("height set to: " + ((dir.magnitude)/_mapSpriteSize)*128);
            }
        }else{
            Debug.Log("X X X X X");
        }
    }

    /// <summary>
    /// SetPath runs after activation, so the route is rebuilt from the game manager's current
    /// mission on every open.
    /// </summary>
    public void Open(){
        Debug.Log("OPEN");
        _mapObj.SetActive(true);
        _open = true;
        SetPath();
    }

    public void Close(){
        
        // Restores the highlighted station's scale to 1 before hiding.
        if(_highlightStation!=null){
            _highlightStation.gameObject.transform.localScale = Vector3.one;
        }

        _mapObj.SetActive(false);
        _open = false;
    }

    /// <summary>
    /// Sends the values stored by SetCurrentStationId and SetCurrentStationName, so those must be
    /// called first; otherwise 0 and null are sent.
    /// </summary>
    public void ReadStationText(){
   		Debug.Log("Read station");
        UIHelper.Instance.ReadText(new IntStringKeyPair(_currentId, _currentStationName), UIHelper.TEXT_TYPE.ST);
    }

    public void SetCurrentStationId(int id){
        _currentId = id;
    }

    public void SetCurrentStationName(string name){
        _currentStationName = name;
    }

    /// <summary>
    /// The given object must carry an InteractiveMapStation component, whose id and name are read.
    /// </summary>
    public void ReadStation(GameObject gO){
    	Debug.Log("Reading station...");
    	_stationPressed = gO.GetComponent<InteractiveMapStation>();
        UIHelper.Instance.ReadText(new IntStringKeyPair(_stationPressed.Id, _stationPressed.StationName), UIHelper.TEXT_TYPE.ST);
    }

    /// <summary>
    /// Without a mission path the previous route and its sprites stay as they were.
    /// </summary>
    void SetPath(){
        if(GameMgr.Instance.CurrentMissionPath == null)
            return;

        Debug.Log("Crrent st : "+GameMgr.Instance.CurrentStation.Name+" and target is  "+GameMgr.Instance.TargetStation.Name);
        Debug.Log("Trying to setup path "+GameMgr.Instance.CurrentMissionPath.Count);

        InteractiveMapStation aux = null;
        List<Station> path= GameMgr.Instance.CurrentMissionPath;
        if (_currentPath == null) {
            _currentPath = new List<GameObject>();
        } else {
            _currentPath.Clear();
        }
        // Stations are added in mission order. Any with no matching map station are logged and
        // skipped, so the drawn route joins their neighbours directly.
        for (int i = 0; i < path.Count; i++) {
            aux = _stationIdList.Find(delegate (InteractiveMapStation s) {
                return s.Id == path[i].Id;
            });

            if (aux != null) {
                _currentPath.Add(aux.gameObject);
            } else {
                Debug.LogError("Crap! couldn't find station");
            }
        }
        DrawPath();
    }
}
