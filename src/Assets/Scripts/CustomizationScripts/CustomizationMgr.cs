/*
 * Drives a character-customisation screen from one scene-persistent singleton by toggling
 * GameObjects on and off. Each body model holds per-slot lists of part objects, and exactly one
 * part per slot of the current model is meant to be active, as tracked by the index fields. UI
 * calls switch parts, colours, models or rotation. Each change hides the object at the old index,
 * stores the new index, then shows the new one, so the stored indices must match the visible state
 * before any call. A parallel list of per-model UI panel sets tracks which section and colour
 * sub-panel are open, using two shared indices.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomizationMgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Other scripts reach the manager through it, and it is replaced whenever a
    /// newer instance wakes.
    /// </summary>
    public static CustomizationMgr Instance;

    [SerializeField]
    private List<Model> _models;
    [SerializeField]
    private List<GenderCustomizationUI> _genderPanelList;

    [SerializeField]
    private Text _playerNameText;

    /// <summary>
    /// Degrees added about the up axis per RotateLeft call, and subtracted per RotateRight call.
    /// </summary>
    [SerializeField]
    private float _rotationAngle;

    private int _currentModelId;
    private int _currentHairId;
    private int _currentHeadId;
    private int _currentTorsoId;
    private int _currentLegsId;
    private int _currentFeetId;
    private int _currentBodyColorId;

    /// <summary>
    /// Open section: 0 is hair, 2 chest, 3 pants and 4 shoes. Section 1 has no colour sub-panel
    /// list in any switch below.
    /// </summary>
    private int _currentPannelIndex;
    /// <summary>
    /// One colour sub-panel index shared by all sections. It is read against whichever list the
    /// open section uses, so it must be in range for that list.
    /// </summary>
    private int _currentColorPannelIndex;

    void Awake()
    {
        // When a second instance wakes, it takes over the singleton and the older object is
        // destroyed. The newest scene's copy is kept rather than the first.
        if (null == Instance)
        {
            DontDestroyOnLoad(this.gameObject);
            Instance = this;
        }
        else if (Instance != this)
        {
            GameObject g = Instance.gameObject;
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
            Destroy(g);
        }
    }

    // Use this for initialization
    void Start()
    {
        Setup();
    }

    /// <summary>
    /// First deactivates every body and part of every model, then activates only the ones at the
    /// stored indices. Values set through the properties before Start therefore decide what
    /// appears. The body colour is not applied here. The name label reads
    /// GameMgr.Instance.CurrentPlayer, so that singleton must already exist.
    /// </summary>
    public void Setup()
    {
        Debug.Log("____SETUP____");
        foreach (var avatar in _models)
        {
            avatar.ModelBody.SetActive(false);
            foreach (var h in avatar.HairElements)
                h.SetActive(false);
            foreach (var h in avatar.HeadElements)
                h.SetActive(false);
            foreach (var t in avatar.TorsoElements)
                t.SetActive(false);
            foreach (var l in avatar.LegsElements)
                l.SetActive(false);
            foreach (var f in avatar.FeetElements)
                f.SetActive(false);
        }
        _models[_currentModelId].ModelBody.SetActive(true);
        _models[_currentModelId].HairElements[_currentHairId].SetActive(true);
        _models[_currentModelId].HeadElements[_currentHeadId].SetActive(true);
        _models[_currentModelId].TorsoElements[_currentTorsoId].SetActive(true);
        _models[_currentModelId].LegsElements[_currentLegsId].SetActive(true);
        _models[_currentModelId].FeetElements[_currentFeetId].SetActive(true);

        // Both panel indices are reset, but no panel is activated here.
        _currentColorPannelIndex = _currentPannelIndex = 0;
        if (_playerNameText != null)
            _playerNameText.text = GameMgr.Instance.CurrentPlayer.Name;
    }

    /// <summary>
    /// Hides the current outfit using the old indices before overwriting them. The new indices are
    /// used as given, with no range check, and then shown. The panel state is left untouched.
    /// </summary>
    public void _ChangeAvatar(int Model, int Hair, int Head, int Torso, int Legs, int Feet)
    {
        _models[_currentModelId].ModelBody.SetActive(false);
        _models[_currentModelId].HairElements[_currentHairId].SetActive(false);
        _models[_currentModelId].HeadElements[_currentHeadId].SetActive(false);
        _models[_currentModelId].TorsoElements[_currentTorsoId].SetActive(false);
        _models[_currentModelId].LegsElements[_currentLegsId].SetActive(false);
        _models[_currentModelId].FeetElements[_currentFeetId].SetActive(false);

        _currentModelId = Model;
        _currentHairId = Hair;
        _currentHeadId = Head;
        _currentTorsoId = Torso;
        _currentLegsId = Legs;
        _currentFeetId = Feet;
        // Body colour follows the head index, as in _ChangeHead. So BodyColors needs at least as
        // many entries as HeadElements.
        _currentBodyColorId = Head;

        _models[_currentModelId].ModelBody.SetActive(true);
        _models[_currentModelId].HairElements[_currentHairId].SetActive(true);
        _models[_currentModelId].HeadElements[_currentHeadId].SetActive(true);
        _models[_currentModelId].TorsoElements[_currentTorsoId].SetActive(true);
        _models[_currentModelId].LegsElements[_currentLegsId].SetActive(true);
        _models[_currentModelId].FeetElements[_currentFeetId].SetActive(true);
        // Only the first material of the first Renderer found under the body is tinted.
        _models[_currentModelId].ModelBody.GetComponentInChildren<Renderer>().materials[0].color = _models[_currentModelId].BodyColors[_currentBodyColorId];
    }

    /// <summary>
    /// Switching model keeps the same open section and colour sub-panel but moves them to the new
    /// model's panel set. This relies on both models having that many panels. The old model's
    /// panels are hidden before _currentModelId is overwritten, because they are looked up by it.
    /// </summary>
    public void _ChangeModel(int id)
    {
        _models[_currentModelId].ModelBody.SetActive(false);
        _models[_currentModelId].HairElements[_currentHairId].SetActive(false);
        _models[_currentModelId].HeadElements[_currentHeadId].SetActive(false);
        _models[_currentModelId].TorsoElements[_currentTorsoId].SetActive(false);
        _models[_currentModelId].LegsElements[_currentLegsId].SetActive(false);
        _models[_currentModelId].FeetElements[_currentFeetId].SetActive(false);

        _genderPanelList[_currentModelId].PanelList[_currentPannelIndex].SetActive(false);
        _genderPanelList[id].PanelList[_currentPannelIndex].SetActive(true);
        switch (_currentPannelIndex)
        {
            case 0:
                _genderPanelList[_currentModelId].HairColorPanelList[_currentColorPannelIndex].SetActive(false);
                _genderPanelList[id].HairColorPanelList[_currentColorPannelIndex].SetActive(true);
                break;
            case 1:
                break;
            case 2:
                _genderPanelList[_currentModelId].ChestColorPanelList[_currentColorPannelIndex].SetActive(false);
                _genderPanelList[id].ChestColorPanelList[_currentColorPannelIndex].SetActive(true);
                break;
            case 3:
                _genderPanelList[_currentModelId].PantsColorPanelList[_currentColorPannelIndex].SetActive(false);
                _genderPanelList[id].PantsColorPanelList[_currentColorPannelIndex].SetActive(true);
                break;
            case 4:
                _genderPanelList[_currentModelId].ShoesColorPanelList[_currentColorPannelIndex].SetActive(false);
                _genderPanelList[id].ShoesColorPanelList[_currentColorPannelIndex].SetActive(true);
                break;
        }

        _currentModelId = id;
        // Every slot restarts at index 0 on the new model. For example, moving from hair 3 on
        // model 0 to model 1 shows hair 0 of model 1, not hair 3.
        _currentHairId = 0;
        _currentHeadId = 0;
        _currentTorsoId = 0;
        _currentLegsId = 0;
        _currentFeetId = 0;
        _currentBodyColorId = 0;

        _models[_currentModelId].ModelBody.SetActive(true);
        _models[_currentModelId].HairElements[_currentHairId].SetActive(true);
        _models[_currentModelId].HeadElements[_currentHeadId].SetActive(true);
        _models[_currentModelId].TorsoElements[_currentTorsoId].SetActive(true);
        _models[_currentModelId].LegsElements[_currentLegsId].SetActive(true);
        _models[_currentModelId].FeetElements[_currentFeetId].SetActive(true);
        _models[_currentModelId].ModelBody.GetComponentInChildren<Renderer>().materials[0].color = _models[_currentModelId].BodyColors[_currentBodyColorId];
    }

    /// <summary>
    /// Like the other single-slot setters, it needs the current index to point at the shown object;
    /// otherwise the old part stays visible. The Animator rebind afterwards restarts the pose so
    /// the new part moves in step with the rest.
    /// </summary>
    public void _ChangeHair(int id)
    {
        _models[_currentModelId].HairElements[_currentHairId].SetActive(false);
        _currentHairId = id;
        _models[_currentModelId].HairElements[_currentHairId].SetActive(true);
        ResetAnimation();
    }

    public void _ChangeHead(int id)
    {
        _models[_currentModelId].HeadElements[_currentHeadId].SetActive(false);
        _currentHeadId = id;
        _models[_currentModelId].HeadElements[_currentHeadId].SetActive(true);
        // The head choice also picks the body colour, so changing the head recolours the body. The
        // animation reset happens inside TintBody.
        TintBody(_currentHeadId);
    }

    public void _ChangeTorso(int id)
    {
        _models[_currentModelId].TorsoElements[_currentTorsoId].SetActive(false);
        _currentTorsoId = id;
        _models[_currentModelId].TorsoElements[_currentTorsoId].SetActive(true);
        ResetAnimation();
    }

    public void _ChangeLegs(int id)
    {
        _models[_currentModelId].LegsElements[_currentLegsId].SetActive(false);
        _currentLegsId = id;
        _models[_currentModelId].LegsElements[_currentLegsId].SetActive(true);
        ResetAnimation();
    }

    public void _ChangeFeet(int id)
    {
        _models[_currentModelId].FeetElements[_currentFeetId].SetActive(false);
        _currentFeetId = id;
        _models[_currentModelId].FeetElements[_currentFeetId].SetActive(true);
        ResetAnimation();
    }

    /// <summary>
    /// The id indexes the current model's BodyColors. Calling this directly sets a colour that
    /// _ChangeHead will overwrite later.
    /// </summary>
    public void TintBody(int id)
    {
        Debug.Log("Body ID: " + id);
        _currentBodyColorId = id;
        _models[_currentModelId].ModelBody.GetComponentInChildren<Renderer>().materials[0].color = _models[_currentModelId].BodyColors[_currentBodyColorId];
        ResetAnimation();
    }

    /// <summary>
    /// Rebind restarts every active piece's Animator from its default state so all pieces play in
    /// sync. Each of the six current objects needs an Animator component, or the call throws a
    /// NullReferenceException.
    /// </summary>
    public void ResetAnimation()
    {
        Debug.Log("RESETN ANIM!!!");
        _models[_currentModelId].ModelBody.GetComponent<Animator>().Rebind();
        _models[_currentModelId].HairElements[_currentHairId].GetComponent<Animator>().Rebind();
        _models[_currentModelId].HeadElements[_currentHeadId].GetComponent<Animator>().Rebind();
        _models[_currentModelId].TorsoElements[_currentTorsoId].GetComponent<Animator>().Rebind();
        _models[_currentModelId].LegsElements[_currentLegsId].GetComponent<Animator>().Rebind();
        _models[_currentModelId].FeetElements[_currentFeetId].GetComponent<Animator>().Rebind();
    }

    /// <summary>
    /// Closes the open section's colour sub-panel, then the section itself, and opens the requested
    /// one. The colour index drops to 0, but no colour sub-panel is shown until a Show*ColorPanel
    /// call follows.
    /// </summary>
    public void ShowPanel(int panelId)
    {
        switch (_currentPannelIndex)
        {
            case 0:
                _genderPanelList[_currentModelId].HairColorPanelList[_currentColorPannelIndex].SetActive(false);
                break;
            case 1:
                break;
            case 2:
                _genderPanelList[_currentModelId].ChestColorPanelList[_currentColorPannelIndex].SetActive(false);
                break;
            case 3:
                _genderPanelList[_currentModelId].PantsColorPanelList[_currentColorPannelIndex].SetActive(false);
                break;
            case 4:
                _genderPanelList[_currentModelId].ShoesColorPanelList[_currentColorPannelIndex].SetActive(false);
                break;
        }

        _genderPanelList[_currentModelId].PanelList[_currentPannelIndex].SetActive(false);

        _currentPannelIndex = panelId;
        _genderPanelList[_currentModelId].PanelList[_currentPannelIndex].SetActive(true);
        _currentColorPannelIndex = 0;
    }

    public void ShowHairColorPanel(int colorPanelId)
    {
        // The guard skips hiding when the sub-panel is already inactive, for example right after
        // ShowPanel. The index used is the shared one, which may have been set by another section.
        if (_genderPanelList[_currentModelId].HairColorPanelList[_currentColorPannelIndex].activeInHierarchy)
            _genderPanelList[_currentModelId].HairColorPanelList[_currentColorPannelIndex].SetActive(false);

        _currentColorPannelIndex = colorPanelId;
        _genderPanelList[_currentModelId].HairColorPanelList[_currentColorPannelIndex].SetActive(true);
    }

    public void ShowChestColorPanel(int colorPanelId)
    {
        if (_genderPanelList[_currentModelId].ChestColorPanelList[_currentColorPannelIndex].activeInHierarchy)
            _genderPanelList[_currentModelId].ChestColorPanelList[_currentColorPannelIndex].SetActive(false);

        _currentColorPannelIndex = colorPanelId;
        _genderPanelList[_currentModelId].ChestColorPanelList[_currentColorPannelIndex].SetActive(true);
    }
    public void ShowPantsColorPanel(int colorPanelId)
    {
        if (_genderPanelList[_currentModelId].PantsColorPanelList[_currentColorPannelIndex].activeInHierarchy)
            _genderPanelList[_currentModelId].PantsColorPanelList[_currentColorPannelIndex].SetActive(false);

        _currentColorPannelIndex = colorPanelId;
        _genderPanelList[_currentModelId].PantsColorPanelList[_currentColorPannelIndex].SetActive(true);
    }
    public void ShowShoesColorPanel(int colorPanelId)
    {
        if (_genderPanelList[_currentModelId].ShoesColorPanelList[_currentColorPannelIndex].activeInHierarchy)
            _genderPanelList[_currentModelId].ShoesColorPanelList[_currentColorPannelIndex].SetActive(false);

        _currentColorPannelIndex = colorPanelId;
        _genderPanelList[_currentModelId].ShoesColorPanelList[_currentColorPannelIndex].SetActive(true);
    }

    public void Randomize()
    {
        // Unity's integer Random.Range excludes the maximum. With 4 hair elements, hairId is 0 to
        // 3, so every index drawn is valid.
        int hairId = UnityEngine.Random.Range(0, _models[_currentModelId].HairElements.Count);
        int headId = UnityEngine.Random.Range(0, _models[_currentModelId].HeadElements.Count);
        int torsoId = UnityEngine.Random.Range(0, _models[_currentModelId].TorsoElements.Count);
        int legsId = UnityEngine.Random.Range(0, _models[_currentModelId].LegsElements.Count);
        int feetId = UnityEngine.Random.Range(0, _models[_currentModelId].FeetElements.Count);

        // Goes through the per-slot setters, so each change rebinds the animators. The head change
        // also recolours the body to match the new head index.
        _ChangeHair(hairId);
        _ChangeHead(headId);
        _ChangeTorso(torsoId);
        _ChangeLegs(legsId);
        _ChangeFeet(feetId);
    }

    public void RotateLeft()
    {
        Debug.Log("Rotate left!");
        // Rotates the body's parent transform, not the body itself, so all parts under that parent
        // turn together.
        _models[_currentModelId].ModelBody.transform.parent.Rotate(Vector3.up * _rotationAngle);
    }
    public void RotateRight()
    {
        Debug.Log("Rotate right!");
        _models[_currentModelId].ModelBody.transform.parent.Rotate(Vector3.up * -_rotationAngle);
    }
    public void ResetRotation()
    {
        Debug.Log("Rotate RESET!");
        // Sets the parent's world rotation to identity, discarding all accumulated left and right
        // steps.
        _models[_currentModelId].ModelBody.transform.parent.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Hides the open section's colour sub-panel, using the same mapping as ShowPanel, without
    /// touching the section panel or either index.
    /// </summary>
    private void DisablePrevious()
    {
        switch (_currentPannelIndex)
        {
            case 0:
                _genderPanelList[_currentModelId].HairColorPanelList[_currentColorPannelIndex].SetActive(false);
                break;
            case 1:
                break;
            case 2:
                _genderPanelList[_currentModelId].ChestColorPanelList[_currentColorPannelIndex].SetActive(false);
                break;
            case 3:
                _genderPanelList[_currentModelId].PantsColorPanelList[_currentColorPannelIndex].SetActive(false);
                break;
            case 4:
                _genderPanelList[_currentModelId].ShoesColorPanelList[_currentColorPannelIndex].SetActive(false);
                break;
        }
    }

    #region Set/Get

    /// <summary>
    /// Like the other index setters below, this only stores the value. Nothing is shown or hidden
    /// until Setup or a change method runs. Changing it while parts are visible leaves the old
    /// objects active.
    /// </summary>
    public int CurrentModelId
    {
        get
        {
            return _currentModelId;
        }
        set
        {
            _currentModelId = value;
        }
    }

    public int CurrentHairId
    {
        get
        {
            return _currentHairId;
        }
        set
        {
            _currentHairId = value;
        }
    }

    public int CurrentHeadId
    {
        get
        {
            return _currentHeadId;
        }
        set
        {
            _currentHeadId = value;
        }
    }

    public int CurrentTorsoId
    {
        get
        {
            return _currentTorsoId;
        }
        set
        {
            _currentTorsoId = value;
        }
    }

    public int CurrentLegsId
    {
        get
        {
            return _currentLegsId;
        }
        set
        {
            _currentLegsId = value;
        }
    }

    public int CurrentFeetId
    {
        get
        {
            return _currentFeetId;
        }
        set
        {
            _currentFeetId = value;
        }
    }
    public int CurrentBodyColorId
    {
        get
        {
            return _currentBodyColorId;
        }
        set
        {
            _currentBodyColorId = value;
        }
    }

    /// <summary>
    /// Exposes the live list. Replacing it changes which objects every index refers to.
    /// </summary>
    public List<Model> Models
    {
        get
        {
            return _models;
        }
        set
        {
            _models = value;
        }
    }

    #endregion Set/Get
}
