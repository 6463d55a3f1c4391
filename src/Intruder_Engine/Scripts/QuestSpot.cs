using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spot tagged "QuestSpot" that holds an object type and a list of ids.
/// </summary>

public class QuestSpot : MonoBehaviour
{
    public enum OBJECT_TYPE
    {
        COSTUME,            //costumes that can be wearable
        DOOR,               //doors that blocks the way

        COSTUME_TRIGGER,    //interactive costumes are here for exclusive purpose
        QUEST_ITEM_TRIGGER, //InteractOnlyItems component
    }

    [SerializeField]
    private OBJECT_TYPE _type;

    [SerializeField]
    private List<int> _idList;


    private void Start()
    {
        if (!CompareTag("QuestSpot"))
        {
            Debug.LogError("This object need the tag -QuestSpot-");
        }
    }

    public OBJECT_TYPE O_TYPE
    {
        get
        { return _type; }
        set
        { _type = value; }
    }

    public List<int> IdList
    {
        get
        { return _idList; }
        set
        { _idList = value; }
    }
}
