/*
 * Displays a scrollable, zoomable metro map and, for mobility missions, animates footprints from
 * the current station to the target. OnEnable builds _Path, the scene station objects for the
 * route given by MapMgr. It then draws static footprints for segments before the current station
 * and marks the current and target stations. Update places one future footprint per interval,
 * moving segment by segment and looping back to the current station after the last. Dragging and
 * zooming pause the animation and, when they end, the active segment is recomputed because step
 * size depends on map scale. Footprints are reused through two queues; OnDisable returns them and
 * restores the camera size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InteractiveMetroMap : MonoBehaviour,  IBeginDragHandler, IEndDragHandler {
    [SerializeField]
    private GameObject _StationsRootObj;
    [SerializeField]
    private GameObject _MetroMapImageObj;
    [SerializeField]
    private Camera _mapCamera;
    /// <summary>
    /// Orthographic size restored on disable; _mapCameraSize is the one applied on enable.
    /// </summary>
    [SerializeField]
    private int _currentCameraSize = 5;
	[SerializeField]
	private int _mapCameraSize = 230;

    [SerializeField]
    private float _minZoomScale;
    [SerializeField]
    private float _maxZoomScale;
    [SerializeField]
    private float _zoomStep = 0.25f;
    [SerializeField]
    private Slider _sliderZoom;
	[SerializeField]
	private float _StepsSeparation = 10;

    [SerializeField]
    private float _imagesScale = 3;
    [SerializeField]
    private Image _leftFeetFuture;
    [SerializeField]
    private Image _rightFeetFuture;
    [SerializeField]
    private Image _feetsPast;

    [SerializeField]
    private float _timeBetweenFutureFeets;

    [SerializeField]
    private GameObject _CurrentStationImg;
    [SerializeField]
    private GameObject _TargetStationImg;

    /// <summary>
    /// Time since the last future footprint was placed.
    /// </summary>
    private float _elapsedTime;
    /// <summary>
    /// Path index of the current station, where each loop of future footprints restarts.
    /// </summary>
    private int _currentStaIndex;
    /// <summary>
    /// Path index of the end station of the segment being animated, so that segment starts at
    /// _StaIndex - 1.
    /// </summary>
    private int _StaIndex;
    /// <summary>
    /// Footprint count of the active segment; _currentStepIndex counts how many are already placed.
    /// </summary>
    private int _segmentSteps;
    private int _currentStepIndex;

    private Vector3 _stepPosition;

    private Vector3 _segmentDirection;

    private float _segmentAngle;
    private float _stepSize;
    
    /// <summary>
    /// Hidden footprints ready for reuse, future and walked kinds kept apart; the two lists hold
    /// the ones currently shown.
    /// </summary>
    private Queue<GameObject> _stepsPool;
    private Queue<GameObject> _walkedStepsPool;

    private List<GameObject> _createdSteps;
    private List<GameObject> _createdWalkedSteps;

    private bool _leftFeet;
    private bool _draging;
    private bool _scaling;

    /// <summary>
    /// Step index saved when a drag or zoom starts and restored when it ends.
    /// </summary>
    private int _stepIndexAfterDrag;
    private List<GameObject> _Path;
    private GameObject _currentStation;

    private bool _isMovilityMision;

    private ScrollRect _scroll;
    private RectTransform _scrollTrans;

    

    private void Awake()
    {
        _stepsPool = new Queue<GameObject>();
        _walkedStepsPool = new Queue<GameObject>();
        _createdSteps = new List<GameObject>();
        _createdWalkedSteps = new List<GameObject>();
        _scrollTrans = GetComponent<RectTransform>();
        _scroll = GetComponent<ScrollRect>();
    }

    // Use this for initialization
    void Start () {
        _sliderZoom.minValue = _minZoomScale;
        _sliderZoom.maxValue = _maxZoomScale;
    }
	
	// Update is called once per frame
	void Update () {
        // The animation and its timer pause while the map is dragged or rescaled.
        if (!_draging && !_scaling)
        {
            if (_isMovilityMision)
            {
                DrawFuturePath();
                _elapsedTime += Time.deltaTime;
            }            
        }        
    }

    #region OnEnableDisableMethods

    void OnEnable()
    {
        GameMgr gameManager = GameMgr.Instance;

        if (_mapCamera == null)
        {
            _mapCamera = Camera.main.camera;
        }
        // Starts the slider at the map image's current x scale, so enabling keeps the existing
        // zoom.
        _sliderZoom.value = _MetroMapImageObj.GetComponent<RectTransform>().localScale.x;
        ZoomMap();
        _mapCamera.orthographicSize = _mapCameraSize;

        _TargetStationImg.SetActive(false);
        _CurrentStationImg.SetActive(false);
        // The stations root is active only during the lookups below, since FindObjectsOfType
        // returns only active objects.
        _StationsRootObj.SetActive(true);

        _currentStation = gameManager.CurrentStation != null ? SearchSceneStation(gameManager.CurrentStation.Id) : null;

        if (gameManager.CurrentMissionObjective.Type == GameMgr.MISSION_TYPE.MOBILITY)
        {
            Debug.Log("mision de movilidad?");
            _isMovilityMision = true;

            // Route from the first station of the mission path on the current line to the target
            // station on the target line.
            List<StaNode> lstStations = MapMgr.Instance.GetStationListPath(gameManager.CurrentMissionPath[0].Id, gameManager.CurrentLine.Id, gameManager.TargetStation.Id, gameManager.TargetLine.Id);
            
            SearchSceneStations(lstStations);
            // A segment needs two stations; with fewer, only markers and walked footprints are
            // shown.
            _isMovilityMision = _Path.Count > 1;

            DrawWalkedPath();
        }
        else
        {
            _isMovilityMision = false;
            ShowCurrentStation();
        }

        _StationsRootObj.SetActive(false);
    }

    void OnDisable()
    {
        ResetElements();
    }

    #endregion

    #region DragNScaleEvents
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (_isMovilityMision)
        {
            _stepIndexAfterDrag = _currentStepIndex;
        }
        
        _draging = true;
    }

    /// <summary>
    /// Restores the saved index, then recomputes the segment from _StaIndex - 1 at the current
    /// scale, advanced by that many steps.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (_isMovilityMision)
        {
            _currentStepIndex = _stepIndexAfterDrag;
            GetGlobalSegmentData(_leftFeetFuture, _StaIndex - 1, _currentStepIndex);
        }
        
        _draging = false;
    }

    /// <summary>
    /// The slider keeps its value inside the range set in Start, so repeated zooming stops at the
    /// limits.
    /// </summary>
    public void ZoomIn()
    {
        _sliderZoom.value += _zoomStep;
        ZoomMap();
    }

    public void ZoomOut()
    {
        _sliderZoom.value -= _zoomStep;
        ZoomMap();
    }

    /// <summary>
    /// Applies the slider value as a uniform scale and pauses the animation. DisableScaleSwitch
    /// resumes it 0.25 seconds later; Invoke finds it by name, so renaming that method breaks this
    /// call.
    /// </summary>
    public void ZoomMap()
    {
        Vector3 newScale = new Vector3(_sliderZoom.value, _sliderZoom.value, _sliderZoom.value);
        _MetroMapImageObj.GetComponent<RectTransform>().localScale = newScale;
        _scaling = true;
        _stepIndexAfterDrag = _currentStepIndex;
        Invoke("DisableScaleSwitch", 0.25f);
    }

    #endregion

    /// <summary>
    /// Example: anchorMin.y 0, anchoredPosition.y -500, sibling 2 of 4 give y = 500.5, then 0.5005,
    /// then 1 - 0.5005 = 0.4995 after clamping to 0..1.
    /// </summary>
    void CenterTo(RectTransform obj)
    {
        float y = _scrollTrans.anchorMin.y - obj.anchoredPosition.y;
        y += (float)obj.transform.GetSiblingIndex() / _scroll.content.transform.childCount;
        y /= 1000;
        y = Mathf.Clamp01(1 - y);
        _scroll.verticalNormalizedPosition = y;
    }

    /// <summary>
    /// Fills _Path in lstStations order. Each node adds every scene station with its Id, and
    /// unmatched nodes add nothing. A null list leaves only the current station.
    /// </summary>
    private void SearchSceneStations(List<StaNode> lstStations)
    {
        if (_Path == null)
        {
            _Path = new List<GameObject>();
        }
        else
        {
            _Path.Clear();
        }

        if (lstStations == null)
        {
            _Path.Add(_currentStation);
            return;
        }

        InteractiveMapStation[] mapSta = (InteractiveMapStation[]) FindObjectsOfType(typeof(InteractiveMapStation));
        
        foreach (StaNode lstSta in lstStations)
        {
            for (int i = 0; i < mapSta.Length; i++)
            {
                if (mapSta[i].Id == lstSta.id)
                {
                    _Path.Add(mapSta[i].gameObject);
                }
            }
        }
    }


    /// <summary>
    /// Returns the first scene station with the Id, or null.
    /// </summary>
    private GameObject SearchSceneStation(int id)
    {
        InteractiveMapStation[] mapSta = (InteractiveMapStation[])FindObjectsOfType(typeof(InteractiveMapStation));

        for (int i = 0; i < mapSta.Length; i++)
        {
            if (mapSta[i].Id == id)
            {
                return mapSta[i].gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns walked footprints to their pool, clears future ones and zeroes counters, so the next
    /// enable starts a fresh animation.
    /// </summary>
    private void ResetElements()
    {
        _mapCamera.orthographicSize = _currentCameraSize;

        for (int i = 0; i < _createdWalkedSteps.Count; i++)
        {
            _createdWalkedSteps[i].SetActive(false);
            _walkedStepsPool.Enqueue(_createdWalkedSteps[i]);
        }
        _createdWalkedSteps.Clear();

        ResetFutureSteps();
        _currentStepIndex = 0;
        _segmentSteps = 0;
        _elapsedTime = 0;
    }

    private void DisableScaleSwitch()
    {
        if (_isMovilityMision)
        {
            GetGlobalSegmentData(_leftFeetFuture, _StaIndex - 1, _currentStepIndex);
        }

        _scaling = false;
    }

    /// <summary>
    /// Once the interval passes, places the next footprint, alternating left and right images. With
    /// _segmentSteps and _currentStepIndex both 0, the first call computes the first segment.
    /// </summary>
    private void DrawFuturePath()
    {
        if (_elapsedTime > _timeBetweenFutureFeets && !_draging)
        {
            Image imageToDraw = _leftFeet ? _leftFeetFuture : _rightFeetFuture;
            if (_currentStepIndex >= _segmentSteps)
            {
                CalculateSegmentStepsData(imageToDraw);
                _currentStepIndex = 0;
            }

            CreateStepImage(imageToDraw);

            _stepPosition += _segmentDirection * _stepSize;
            _currentStepIndex++;
            _leftFeet = !_leftFeet;
            _elapsedTime = 0;
        }
        
    }

    /// <summary>
    /// Destroys objects still waiting in the pool, then hides and queues the shown ones, so the
    /// pool holds only the latest batch.
    /// </summary>
    private void ResetFutureSteps()
    {
        foreach (GameObject pooledStep in _stepsPool)
        {
            Destroy(pooledStep);
        }
        _stepsPool.Clear();
        for (int i = 0; i < _createdSteps.Count; i++)
        {
            _createdSteps[i].SetActive(false);
            _stepsPool.Enqueue(_createdSteps[i]);
        }

        _createdSteps.Clear();
    }


    /// <summary>
    /// Trace for 3 stations with _currentStaIndex 0: _StaIndex 0 gives segment 0→1 and becomes 1,
    /// then 1→2 and becomes 2. Next time it equals the last index, so it wraps to 0, future steps
    /// are cleared and 0→1 starts again.
    /// </summary>
    private void CalculateSegmentStepsData(Image imageToDraw)
    {
        if (_StaIndex == _Path.Count - 1)
        {
            _StaIndex = _currentStaIndex;
            ResetFutureSteps();
        }


        GetGlobalSegmentData(imageToDraw, -1, 0);

        _StaIndex++;
    }

    /// <summary>
    /// indexSta -1 means the segment starting at _StaIndex, or the one before it when _StaIndex is
    /// the last index. stepNum advances the start by that many steps, so a recomputed segment
    /// continues where the footprints were.
    /// </summary>
    private void GetGlobalSegmentData(Image imageToDraw, int indexSta = -1, int stepNum = 0)
    {
        int _start;
        if (indexSta == -1)
        {
            _start = _StaIndex == _Path.Count - 1 ? _StaIndex - 1 : _StaIndex;;
        }
        else
        {
            _start = indexSta;
        }
        GameObject from = _Path[_start];
        GameObject to = _Path[_start + 1];
        _segmentDirection = (to.transform.position - from.transform.position).normalized;

        _stepPosition = from.transform.position;

        _segmentAngle = Mathf.Atan2(_segmentDirection.y, _segmentDirection.x) * Mathf.Rad2Deg;

        // Example: width 20, separation 10 and map scale 2 give 40; a distance of 130 then needs
        // ceil(3.25) = 4 steps.
        _stepSize = imageToDraw.gameObject.GetComponent<RectTransform>().rect.width + _StepsSeparation * _MetroMapImageObj.GetComponent<RectTransform>().localScale.x; 
        float segmentDistance = (to.transform.position - _stepPosition).magnitude;
        _segmentSteps = Mathf.CeilToInt(segmentDistance / _stepSize);

        _stepPosition += _segmentDirection * _stepSize * stepNum;
    }

    /// <summary>
    /// New footprints go under the first child as its first sibling, so they draw behind its other
    /// children. Pooled ones are reset to identity rotation because Rotate adds to the current
    /// rotation.
    /// </summary>
    private void CreateStepImage(Image feets)
    {
        GameObject newImg;
        if (_stepsPool.Count == 0)
        {
            newImg = (GameObject)Instantiate(feets.gameObject);
            newImg.transform.SetParent(transform.GetChild(0));
            newImg.transform.SetAsFirstSibling();
            _createdSteps.Add(newImg);
        }
        else
        {
            newImg = _stepsPool.Dequeue();
            newImg.transform.rotation = Quaternion.identity;
            newImg.SetActive(true);
            _createdSteps.Add(newImg);
        }

        newImg.transform.localScale = new Vector3(_imagesScale, _imagesScale, _imagesScale);
        newImg.transform.Rotate(new Vector3(0, 0, _segmentAngle));
        newImg.transform.position = _stepPosition;
    }

    private void ShowCurrentStation()
    {
        _CurrentStationImg.SetActive(true);
        if (_currentStation != null)
        {
            _CurrentStationImg.transform.position = _currentStation.transform.position;
            // Moves the map image to a fixed position whenever the current station is known.
            _MetroMapImageObj.transform.position = new Vector3(70, -200, 0);
        }
    }

    /// <summary>
    /// Footprints cover each segment before the current station. At the current station the index
    /// is recorded, the marker is placed and drawing stops. If the current station never starts a
    /// segment, every segment gets footprints and both indexes keep their earlier values.
    /// </summary>
    private void DrawWalkedPath()
    {
        _TargetStationImg.SetActive(true);
        _CurrentStationImg.SetActive(true);

        if (_TargetStationImg != null)
        {
            _TargetStationImg.transform.position = _Path[_Path.Count - 1].transform.position;
        }

		for (int i = 0; i < _Path.Count - 1; i++) 
		{
			
            GameObject from = _Path[i];
            GameObject to = _Path[i + 1];

            if (from == _currentStation)
            {
                _currentStaIndex = i;
                _StaIndex = i;
                if (_CurrentStationImg != null)
                {
                    _CurrentStationImg.transform.position = from.transform.position;
                }

                return;
            }

			Vector3 direction = (to.transform.position - from.transform.position).normalized;
            Vector3 pos = from.transform.position;

			float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
			// Uses canvas scale, not map scale. Example: width 20, scale 1, separation 10 give 30;
			// a distance of 100 gives 4 footprints at 0, 30, 60 and 90.
			float step = _feetsPast.gameObject.GetComponent<RectTransform>().rect.width * _feetsPast.canvas.transform.localScale.x + _StepsSeparation;
			float segmentDistance = (to.transform.position - pos).magnitude;
			float totalSteps = Mathf.CeilToInt(segmentDistance / step);
			for (int j = 0; j < totalSteps; j++) 
			{
				GameObject newImg;
				if (_walkedStepsPool.Count == 0)
				{
					newImg = (GameObject)Instantiate(_feetsPast.gameObject);
					newImg.transform.SetParent(transform.GetChild(0));
					newImg.transform.SetAsFirstSibling();
					_createdWalkedSteps.Add(newImg);
				}
				else
				{
					newImg = _walkedStepsPool.Dequeue(); 
					_createdWalkedSteps.Add(newImg);
					newImg.transform.rotation = Quaternion.identity;
					newImg.SetActive(true);
				}

				newImg.transform.localScale = new Vector3(_imagesScale, _imagesScale, _imagesScale);

				newImg.transform.Rotate(new Vector3(0, 0, angle));
				newImg.transform.position = pos;

				pos += direction * step;
			}
		}
    }

}
