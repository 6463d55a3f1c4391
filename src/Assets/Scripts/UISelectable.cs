/*
 * Moves focus to a configured next control when Tab is pressed and released while this object is
 * selected. The object marked first takes selection at start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UISelectable: MonoBehaviour {

	[SerializeField]
	private bool _first;

	[SerializeField]
	private Selectable _nextSelectableObject;

	private bool _pressed;

	void Start () {
		if (_first)
		{
			GetComponent<Selectable>().Select();
		}
			
	}
	
	void Update () {
		if (EventSystem.current.currentSelectedGameObject == this.gameObject && _nextSelectableObject != null)
		{
			if(Input.GetKeyDown(KeyCode.Tab))
			{
				_pressed = true;
				Debug.Log("Down");
			}
			
			if (Input.GetKeyUp(KeyCode.Tab) && _pressed)
			{
				Debug.Log("Up");
				_nextSelectableObject.Select();
				_pressed = false;
			}
		}
	}

}
