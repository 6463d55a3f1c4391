/*
 * Setting SendFeedback makes the next Update show the current mission objective's feedback once,
 * negative or positive by _negative, and then clear the flag.
 */
using UnityEngine;

public class FeedbackTrigger : MonoBehaviour {

    [SerializeField]
    private bool _negative;

    private bool _sendFeedback;

    void Update()
    {
        if (_sendFeedback)
        {
            _sendFeedback = false;
            if (_negative)
                UIHelper.Instance.ShowTextBox(GameMgr.Instance.CurrentMissionObjective.NegativeFeedback, UIHelper.TEXT_TYPE.NF);
            else
                UIHelper.Instance.ShowTextBox(GameMgr.Instance.CurrentMissionObjective.PossitiveFeedback, UIHelper.TEXT_TYPE.PF);
        }
    }

    public bool SendFeedback
    {
        get { return _sendFeedback; }
        set { _sendFeedback = value; }
    }
}
