/*
 * Registers click handlers on a head-selection button that send ElementNumber to CustomizationMgr,
 * changing the head and then tinting the body.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class headElement : MonoBehaviour {

    public int ElementNumber { get; set; }

    // Use this for initialization
    void Start() {
        GetComponent<Button>().onClick.AddListener(() => { CustomizationMgr.Instance._ChangeHead(ElementNumber); });
        GetComponent<Button>().onClick.AddListener(() => { CustomizationMgr.Instance.TintBody(ElementNumber); });
    }
}
