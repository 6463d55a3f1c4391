/*
 * Sets SendFeedback on the linked FeedbackTrigger when an object tagged Player enters this trigger
 * collider.
 */
using UnityEngine;

public class TriggerSwitch : MonoBehaviour {

    [SerializeField]
    private FeedbackTrigger _trigger;

	// Use this for initialization
	void Start () {
	    if(_trigger == null)
        {
            Debug.LogError("There's no trigger attached to this switch!");
            return;
        }
	}

    void OnTriggerEnter(Collider other)
    {
        // There is no null check here, so with no trigger assigned this throws even after Start
        // logs the error.
        if (other.CompareTag("Player"))
            _trigger.SendFeedback = true;
    }
}
