/*
 * Each click passes the element number, read at click time, to the customization manager's legs
 * change.
 */
using UnityEngine;
using UnityEngine.UI;


public class legsElement : MonoBehaviour {

	public int ElementNumber{ get; set; }

	// Use this for initialization
	void Start () {
		GetComponent<Button>().onClick.AddListener(() => { CustomizationMgr.Instance._ChangeLegs(ElementNumber); });
	}
}
