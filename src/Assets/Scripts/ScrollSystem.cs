/*
 * Fills the child named Panel_Content with a fixed number of prefab copies laid out as a grid. The
 * cells share the width equally and take a height proportional to their resolved width. The
 * content is then sized to the rows so the parent can scroll it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScrollSystem : MonoBehaviour {
	[SerializeField]
	private GameObject _element;
	[SerializeField]
	private int _columNumber;
	[SerializeField]
	private int _elementNumber;
	[SerializeField]
	private float _elementHeigthPerWidth;
	private List<GameObject> _elements = new List<GameObject>();
	private GameObject _panelContent;
	// Use this for initialization
	void Start () {
		// When several objects share the name, the last RectTransform named Panel_Content found
		// wins; the layout below needs one to exist.
		foreach (RectTransform rect in GetComponentsInChildren<RectTransform>())
		{
			if (rect.name == "Panel_Content")
			{
				_panelContent = rect.gameObject;
			}
		}

		for (int i = 0; i < _elementNumber; i++)
		{
			_elements.Add(Instantiate(_element, _panelContent.transform.position, Quaternion.identity) as GameObject);
			_elements[i].transform.SetParent(_panelContent.transform);
			// Each element spans one column of the anchors. For i = 4 with 3 columns the column is
			// 1, so the anchors run from 1/3 to 2/3, and zero horizontal offsets make the element
			// fill that slice.
			_elements[i].GetComponent<RectTransform>().anchorMax =  new Vector2( ((float)(i % _columNumber) + 1f)/ _columNumber, 1f) ;
			_elements[i].GetComponent<RectTransform>().anchorMin = new Vector2((float)(i % _columNumber)/ _columNumber, 1f);
			_elements[i].GetComponent<RectTransform>().offsetMax = new Vector2(0f, _elements[i].GetComponent<RectTransform>().offsetMax.y);
			_elements[i].GetComponent<RectTransform>().offsetMin = new Vector2(0f,  _elements[i].GetComponent<RectTransform>().offsetMin.y);
			_elements[i].GetComponent<RectTransform>().sizeDelta = new Vector2(0f, getRealWidth(_elements[i]) * _elementHeigthPerWidth);
			// Integer division gives the row. For i = 4 with 3 columns the row is 1, so y = -h/2 -
			// h = -1.5h; the zero x size keeps x at zero.
			_elements[i].GetComponent<RectTransform>().anchoredPosition = -(_elements[i].GetComponent<RectTransform>().sizeDelta/2) - (Mathf.RoundToInt(i/_columNumber) * _elements[i].GetComponent<RectTransform>().sizeDelta);
			_elements[i].GetComponent<RectTransform>().localScale = Vector3.one;
		}
		_panelContent.GetComponent<RectTransform>().sizeDelta = getRowNum() * _elements[0].GetComponent<RectTransform>().sizeDelta;

		if(getRealHeith(_panelContent) < getRealHeith(gameObject))
		{
			_panelContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0f,getRealHeith(gameObject));
		}
		_panelContent.GetComponent<RectTransform>().anchoredPosition = -(_panelContent.GetComponent<RectTransform>().sizeDelta/2);
	}

	/// <summary>
	/// Resolves a stretched width by climbing parents while sizeDelta.x is zero and multiplying
	/// their anchor spans. An element spanning half of a 400-wide parent gives 0.5 × 400 = 200.
	/// </summary>
	private float getRealWidth (GameObject obj)
	{
		float result;
		float relative = 1f;
		while(obj.GetComponent<RectTransform>().sizeDelta.x == 0)
		{
			relative = relative * (obj.GetComponent<RectTransform>().anchorMax.x - obj.GetComponent<RectTransform>().anchorMin.x);
			obj = obj.transform.parent.gameObject;
		}
		result = obj.GetComponent<RectTransform>().sizeDelta.x * relative;
		return result;
	}

	private float getRealHeith (GameObject obj)
	{
		float result;
		float relative = 1f;
		while(obj.GetComponent<RectTransform>().sizeDelta.y == 0)
		{
			relative = relative *(obj.GetComponent<RectTransform>().anchorMax.y - obj.GetComponent<RectTransform>().anchorMin.y);
			obj = obj.transform.parent.gameObject;
		}
		result = obj.GetComponent<RectTransform>().sizeDelta.y * relative;
		return result;
	}

	private int getRowNum()
	{
		int rowNum = Mathf.RoundToInt(_elementNumber / _columNumber);
		if(_elementNumber % _columNumber != 0)
		{
			rowNum ++;
		}
		return rowNum;
	}
}
