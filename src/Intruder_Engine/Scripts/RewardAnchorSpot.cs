using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is just a position, in the editor each spot have a Type of mission and an Id List.
/// </summary>
public class RewardAnchorSpot : MonoBehaviour
{
    public GameMgr.MISSION_TYPE MissionType;
    public List<int> IdList;

    private GameMgr.MISSION_TYPE _missionType;
    private List<int> _idList;

    private void Start()
    {
        if (!tag.Equals("ItemAnchorSpot"))
        {
            Debug.LogError("Tag RewardSpot unassigned!");
        }
    }
}
