/*
 * Scrolls a credits panel upward from zero after StartMoving until it passes its own height.
 * Holding any key raises the speed each frame toward the maximum, and releasing every key resets
 * it to the minimum.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICredits : MonoBehaviour{
	[SerializeField]
	private RectTransform _movilPanel;
	[SerializeField]
	private float _minSpeed;
	[SerializeField]
	private float _maxSpeed;
	[SerializeField]
	private float _deltaSpeed;
	private bool _move;

	private float _speed;
	
	void Update()
	{
		if (_move) {
			_movilPanel.anchoredPosition+= new Vector2 (0, _speed);
			if(_movilPanel.anchoredPosition.y > _movilPanel.sizeDelta.y){
				Debug.Log(_movilPanel.localScale.y);
				_move = false;
			}
		}

		if (Input.anyKey) {
			if(_speed < _maxSpeed){
				_speed+= _deltaSpeed;
			}
		}
		else{
			_speed = _minSpeed;
		}
	}

	public void StartMoving(){
		_movilPanel.anchoredPosition = Vector2.zero;
		_move = true;
	}
}
