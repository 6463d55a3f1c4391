/*
 * When an object tagged "Player" enters this trigger, its PlayerController is locked, pushed along
 * this blocker's forward axis, and a warning text and feedback object are shown. Update scrolls
 * the feedback texture and, once the freezing time passes, unlocks the player and hides it;
 * disabling mid-feedback also unlocks.
 */
using UnityEngine;

public class PlatformEdgeBlocker : MonoBehaviour {

	[SerializeField]
	private float _playerFreezingTime;

	[SerializeField]
	private float _pushBackDistance;

	[SerializeField]
	private GameObject _feedbackGO;

	[SerializeField]
	private Vector2 _tilingTextureSpeed;

	private PlayerController _player;
	private float _timer;
	/// <summary>
	/// Guards against retriggering while feedback is active.
	/// </summary>
	private bool _showing;

	void OnDisable()
	{
		if(_showing)
		{
			_showing = false;
			_player.Lock(false);
			_feedbackGO.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(_showing)
		{
			_timer += Time.deltaTime;
			_feedbackGO.renderer.material.mainTextureOffset += Time.deltaTime * _tilingTextureSpeed;
			if(_timer >= _playerFreezingTime)
			{
				_showing = false;
				_player.Lock(false);
				_feedbackGO.SetActive(false);
				// Resetting the offset makes the next showing start unscrolled.
				_feedbackGO.renderer.material.mainTextureOffset = Vector2.zero;
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(!_showing && other.CompareTag("Player"))
		{
			_player = other.GetComponent<PlayerController>();

			_player.Lock(true);
			_player.transform.position += transform.forward * _pushBackDistance;
			_timer = 0;
			_showing = true;
			_feedbackGO.SetActive(true);
			UIHelper.Instance.ReadText(new IntStringKeyPair(0,"Cuidado, debes esperar detrás de la línea"), UIHelper.TEXT_TYPE.TR);
		}
	}
}
