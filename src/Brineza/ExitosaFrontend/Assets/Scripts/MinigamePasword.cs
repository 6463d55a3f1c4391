/*
 * Runs a digit-memory minigame. StartPuzzle builds a random digit key, passes it to the
 * PasswordTimer to show for _TimeToShowPassword, and blocks input until EnableButtonPress is
 * called. Digit buttons append to the entry, and a full entry is checked once against the key. A
 * match shows animated success text and locks input again; a mismatch shows a message that Update
 * clears after about two seconds, timed by _elapsedTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinigamePasword : MonoBehaviour
{

	[SerializeField]
	private int _passwordDigits;
	[SerializeField]
	private float _TimeToShowPassword;
	[SerializeField]
	private Text _passwordTextReference;
	[SerializeField]
	private Text _StatusTextReference;
	[SerializeField]
	
	private Text _SucessTextReference;
	[SerializeField]
	private PasswordTimer _passwordTimer;
	private string _generatedPassword;
	private string _userPresedPassword = string.Empty;
	private float _elapsedTime;
	private bool _enable;
	private bool _showStatus;

	void Awake ()
	{
	
	}
	void Start ()
	{
		_StatusTextReference.text = string.Empty;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(_showStatus == true){
			
			// The check comes before adding deltaTime, so the message clears on the first frame
			// after more than two seconds have built up since the wrong entry reset the counter.
			if(_elapsedTime > 2.0f){
				
				_StatusTextReference.text = string.Empty;
				_showStatus = false;
			}
			_elapsedTime += Time.deltaTime ;
			
		}
	}
	
	
	public void ExitGame(){
		Application.Quit();
	}
	
	
	public void SetTime(float time){
		_TimeToShowPassword = time;
	}
	
	public void SetDigits(int digits){
		_passwordDigits = digits;	
	}
	
	public void EnableButtonPress(){
		_enable = true;
	}
	public void StartPuzzle(){
		_enable = false;
		_elapsedTime = 0;
		_passwordTextReference.text = string.Empty;
		_StatusTextReference.text = string.Empty;
		_SucessTextReference.text = string.Empty;
		_userPresedPassword = string.Empty;
		GenerateKey();
		ShowGeneratedPassword();
	}
	
	public void DigitPressed(int digit)
	{
		// Once the entry is full, further digits are ignored until DeleteDigit or
		// ClearCurrentUserPassword shortens it, so a wrong entry is only checked again after a
		// digit is removed and retyped.
		if (_userPresedPassword.Length == _passwordDigits || !_enable)
		{
			return;
		}
		_userPresedPassword += digit.ToString();
		UpdateCurrentPasswordText();
		if (_userPresedPassword.Length == _passwordDigits)
		{
			CheckPasswordEntered();
		}
	}
	
	public void DeleteDigit()
	{
		if (!_enable)
		{
			return;
		}
		// Without this guard, an empty entry would call Remove with start index -1 and throw.
		if (_userPresedPassword.Length > 0){
			_userPresedPassword = _userPresedPassword.Remove(_userPresedPassword.Length - 1,1);
		}
		UpdateCurrentPasswordText();
	}
	
	public void ClearCurrentUserPassword()
	{
		if (!_enable)
		{
			return;
		}
		_userPresedPassword = string.Empty;
		UpdateCurrentPasswordText();
	}
	
	private void ShowGeneratedPassword()
	{
		_passwordTimer.StartTimer(_TimeToShowPassword,_generatedPassword);
	}
	
	private void UpdateCurrentPasswordText()
	{
		_passwordTextReference.text = _userPresedPassword;
	}
	
	private void CheckPasswordEntered()
	{
		if (_userPresedPassword ==_generatedPassword)
		{
			_SucessTextReference.text = "Clave Correcta!!";
			// Turning input off after a correct entry keeps the solved key from being edited until
			// StartPuzzle runs again.
			_enable = false;
			iTween.ScaleFrom(_SucessTextReference.gameObject, iTween.Hash("scale", Vector3.zero, "time", 1.0f, "easetype", iTween.EaseType.easeOutElastic));	
			Debug.Log("clave correcta!");
		}
		else
		{
			_StatusTextReference.text = "Clave Incorrecta";
			_showStatus = true;
			_elapsedTime = 0;
			Debug.Log("clave incorrecta!");
		}
	}
	
	private void GenerateKey()
	{
		_generatedPassword = string.Empty;
		for (var i = 0 ; i < _passwordDigits; i++)
		{
			// The int overload excludes the upper bound, so each digit is 0 to 9; with
			// _passwordDigits at 4 this yields a string such as "0372", and leading zeros are kept
			// because digits are concatenated as text.
			var number = UnityEngine.Random.Range(0,10);
			_generatedPassword += number;
		}
		Debug.Log("password:" + _generatedPassword);
	}
}
