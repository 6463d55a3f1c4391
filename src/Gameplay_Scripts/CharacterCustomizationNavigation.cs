/*
 * Collects the UI actions for the character customization screen: showing or hiding panels,
 * turning button groups on or off, marking the currently chosen body parts, creating a new saved
 * game, and changing scenes. The three serialized lists are set in the Inspector. The five
 * body-part button lists are assigned from outside and must be filled before _SetSelectedElements
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CharacterCustomizationNavigation : MonoBehaviour
{

    [SerializeField]
    private List<GameObject> _panelSystem_ElementSelection = new List<GameObject>();

    [SerializeField]
    private List<GameObject> _buttonSystem_GenderSelection = new List<GameObject>();

    [SerializeField]
    private List<GameObject> _panel_CharacterVisualizationButtons = new List<GameObject>();

    /// <summary>
    /// Null until assigned, and each list is indexed by the matching CustomizationMgr id in
    /// _SetSelectedElements.
    /// </summary>
    public List<GameObject> ButtonSystem_HairElemts { get; set; }
    public List<GameObject> ButtonSystem_HeadElemts { get; set; }
    public List<GameObject> ButtonSystem_BodyElemts { get; set; }
    public List<GameObject> ButtonSystem_LegsElemts { get; set; }
    public List<GameObject> ButtonSystem_FeetElemts { get; set; }

    public void _PanelSystem_ElementSelection_SetActive(bool T)
    {
        foreach (GameObject temp in _panelSystem_ElementSelection)
        {
            temp.gameObject.SetActive(T);
        }
    }

    public void _ButtonSystem_GenderSelection_SetInteractable(bool T)
    {
        foreach (GameObject temp in _buttonSystem_GenderSelection)
        {
            temp.GetComponent<Button>().interactable = T;
        }
    }

    public void _Panel_CharacterVisualizationButtons_SetInteractable(bool T)
    {
        foreach (GameObject temp in _panel_CharacterVisualizationButtons)
        {
            temp.GetComponent<Button>().interactable = T;
        }
    }

    /// <summary>
    /// GetComponentsInChildren also returns Father's own Transform, so a Button on Father is
    /// enabled too. Inactive children are skipped by this overload.
    /// </summary>
    public void _AllChildrenButtons_SetInteractableTrue(GameObject Father)
    {
        Transform[] temChildren = Father.GetComponentsInChildren<Transform>();
        foreach (Transform temp in temChildren)
        {
            if (temp.GetComponent<Button>() != null)
            {
                temp.GetComponent<Button>().interactable = true;
            }
        }
    }

    public void _SaveGameAndLoadScene()
    {
        // The returned id is later used as an index into the player's Games list, so the reload
        // must happen first for the new game to appear there.
        int id = DataMgr.Instance.AddNewGameXML();
        DataMgr.Instance.load();

        // Looks CurrentPlayer up again by Id in the reloaded data, so it points at the refreshed
        // player object and not the one held before the reload.
        GameMgr.Instance.CurrentPlayer = DataMgr.Instance.Data.Players.Find(e => e.Id == GameMgr.Instance.CurrentPlayer.Id);

        Debug.Log("_ _ _ _ Setup currentgame");

        GameMgr.Instance.CurrentGame = GameMgr.Instance.CurrentPlayer.Games[id];

        // Loads the scene at build index 3.
        Application.LoadLevel(3);
    }

    /// <summary>
    /// Enables every option, then disables only the current one in each category, so the selected
    /// part shows as unclickable. A current id outside a list's range throws.
    /// </summary>
    public void _SetSelectedElements()
    {
        foreach (var item in ButtonSystem_HairElemts)
        {
                item.GetComponent<Button>().interactable = true;
        }

        foreach (var item in ButtonSystem_HeadElemts)
        {
            item.GetComponent<Button>().interactable = true;
        }

        foreach (var item in ButtonSystem_BodyElemts)
        {
            item.GetComponent<Button>().interactable = true;
        }

        foreach (var item in ButtonSystem_LegsElemts)
        {
            item.GetComponent<Button>().interactable = true;
        }

        foreach (var item in ButtonSystem_FeetElemts)
        {
            item.GetComponent<Button>().interactable = true;
        }

        ButtonSystem_HairElemts[CustomizationMgr.Instance.CurrentHairId].GetComponent<Button>().interactable = false;
        ButtonSystem_HeadElemts[CustomizationMgr.Instance.CurrentHeadId].GetComponent<Button>().interactable = false;
        ButtonSystem_BodyElemts[CustomizationMgr.Instance.CurrentTorsoId].GetComponent<Button>().interactable = false;
        ButtonSystem_LegsElemts[CustomizationMgr.Instance.CurrentLegsId].GetComponent<Button>().interactable = false;
        ButtonSystem_FeetElemts[CustomizationMgr.Instance.CurrentFeetId].GetComponent<Button>().interactable = false;
    }

    public void _ApplicationQuit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Overloads load a scene either by name or by build index.
    /// </summary>
    public void _ApplicationLoadLevel(string scene)
    {
        Application.LoadLevel(scene);
    }

    public void _ApplicationLoadLevel(int scene)
    {
        Application.LoadLevel(scene);
    }
}
