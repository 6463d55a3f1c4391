/*
 * Detects when the player or NPCs board a train. The player's entry and exit are reported to the
 * GameTrain on this object's grandparent. NPCs are re-parented under _playerParentRef.
 */
using UnityEngine;

public class TrainPlayerDetector : MonoBehaviour {

    [SerializeField]
    private Transform _playerParentRef;

    private Transform _camRoot;

    /// <summary>
    /// Keeps PlayerOnBoard and PlayerExitsTrain paired, so repeated entries call PlayerOnBoard only
    /// once until the player exits. It is cleared in OnEnable so the train can be reused.
    /// </summary>
    private bool _triggered;

    //Reset the train system for next game
    void OnEnable()
    {
        _triggered = false;
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            if(!_triggered)
            {
                transform.parent.parent.GetComponent<GameTrain>().PlayerOnBoard();
                _triggered = true;
            }

        }
        else if(other.CompareTag("NPC"))
        {
            Debug.Log("________________NPC inside Tr_______________");
            // Re-parenting makes the NPC follow _playerParentRef's transform from then on. Nothing
            // in this class undoes it on exit.
            other.transform.parent = _playerParentRef;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player") && _triggered)
        {
            transform.parent.parent.GetComponent<GameTrain>().PlayerExitsTrain();
            _triggered = false;
        }
    }
}
