/*
 * Runs a timed splash sequence as a state machine: Start enters FADE_IN, then each Update adds
 * frame time to one shared timer, moves on once the current state's duration is reached and zeroes
 * the timer, and at the end loads the scene at build index _sceneToLoad.
 */
using UnityEngine;

public class Splash : MonoBehaviour {
	public enum SPLASH_STATE { FADE_IN, SHOWING, FADE_OUT, FINISHED };

	[SerializeField] private MovieTexture 	_splashVideo;

	[SerializeField] private float			_fadeInTime;
	[SerializeField] private float			_showingTime;
	[SerializeField] private float			_fadeOutTime;

	[SerializeField] private AnimationCurve	_fadeInCurve;
	[SerializeField] private AnimationCurve	_fadeOutCurve;

	[SerializeField] private int			_sceneToLoad;

	SPLASH_STATE 	_state;
	float			_timer;

	float			_alphaValue;
	Color			_rgbFadeColor;

	// Use this for initialization
	void Start () {
		_timer = 0f;
		_state = SPLASH_STATE.FADE_IN;
	}
	
	// Update is called once per frame
	void Update () {
		_timer += Time.deltaTime;

		switch(_state){
		case SPLASH_STATE.FADE_IN:
			// Only the curve's values at 0 and 1 are used, and Mathf.Lerp clamps t, so with
			// _fadeInTime 2 and _timer 1 alpha sits halfway between them.
			_alphaValue = Mathf.Lerp(_fadeInCurve.Evaluate(0f), _fadeInCurve.Evaluate(1f), _timer/_fadeInTime);
			if(_timer >= _fadeInTime){
				_timer = 0f;
				_state = SPLASH_STATE.SHOWING;
				_splashVideo.Play();
			}
			break;
		case SPLASH_STATE.SHOWING:
			if(_timer >= _showingTime){
				_timer = 0f;
				_state = SPLASH_STATE.FADE_OUT;
			}
			break;
		case SPLASH_STATE.FADE_OUT:
			_alphaValue = Mathf.Lerp(_fadeOutCurve.Evaluate(0f), _fadeOutCurve.Evaluate(1f), _timer/_fadeOutTime);
			if(_timer >= _fadeOutTime){
				_timer = 0f;
				_state = SPLASH_STATE.FINISHED;
			}
			break;
		case SPLASH_STATE.FINISHED:
			Application.LoadLevel(_sceneToLoad);
			break;
		}
	}
}
