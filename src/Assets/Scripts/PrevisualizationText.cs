/*
 * Recolours a preview text and its background with a pair of colours picked from a flat list by a
 * selection index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PrevisualizationText : MonoBehaviour {
	[SerializeField]
	private Text _pvText;
	[SerializeField]
	private Image _pvBkgrd;
	[SerializeField]
	private List<Color> _colorList;
	// Use this for initialization
	void Awake () {
	
	}
	
	void Start () {
	
	}
	void Update () {
	}


	public void UpdatePvColors(int selection)
	{
		// Selection k uses colour 2k for the text and 2k+1 for the background, so 3 gives entries
		// 6 and 7. Values outside 0 to 5 change nothing, and case 5 needs twelve entries in the
		// list.
		switch (selection) 
		{
			case 0:
			{
				_pvText.color = _colorList[0];
				_pvBkgrd.color = _colorList[1];
				break;
			}
			case 1:
			{
				_pvText.color = _colorList[2];
				_pvBkgrd.color = _colorList[3];
				break;
			}
			case 2:
			{
				_pvText.color = _colorList[4];
				_pvBkgrd.color = _colorList[5];
				break;
			}
			case 3:
			{
				_pvText.color = _colorList[6];
				_pvBkgrd.color = _colorList[7];
				break;
			}
			case 4:
			{
				_pvText.color = _colorList[8];
				_pvBkgrd.color = _colorList[9];
				break;
			}
			case 5:
			{
				_pvText.color = _colorList[10];
				_pvBkgrd.color = _colorList[11];
				break;
			}
		}
	}
}
