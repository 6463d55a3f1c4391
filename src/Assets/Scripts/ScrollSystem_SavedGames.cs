/*
 * Builds a one-column scroll list of the saved games of the player whose name was captured through
 * LoadUserName, then hands the created entries to MainMenuNavigation. SetUp reloads data from
 * DataMgr, looks the player up by exact Id, makes them current and activates the configured
 * objects. It then lays out the entries the same way as the grid scroller. Each entry shows the
 * player's name, coins, difficulty reached and last session date, and its AvatarChangeButtonScript
 * receives the game's avatar part Ids. An unknown name reopens the login panel with a cleared
 * field and shows the failure panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScrollSystem_SavedGames : MonoBehaviour {
	[SerializeField]
	private GameObject _element;
	[SerializeField]
	private float _elementHeigthPerWidth;
	[SerializeField]
	private GameObject _loginPanel;
	[SerializeField]
	private GameObject _loginFailPanel;

	[SerializeField]
	private List<GameObject> _thigsToActivate;

	private int _elementNumber;
	private int _columNumber;


	/// <summary>
	/// The list is created in Awake so it exists whenever a UI event calls SetUp.
	/// </summary>
	private List<GameObject> _elements;
	private GameObject _panelContent;

	void Awake()
	{
		_elements = new List<GameObject>();
	}

	// Use this for initialization
	public void SetUp () 
	{
		// Clear only empties the list; entries from an earlier SetUp stay in the hierarchy until
		// _RemoveButtons destroys them.
		_elements.Clear(); 
		_columNumber = 1;
		DataMgr.Instance.load ();
		Player aux = new Player ();
		// List.Find returns null when no player Id equals UserName, and that null selects the
		// login-failure branch.
		aux = DataMgr.Instance.Data.Players.Find (e => e.Id == UserName);

		if (aux != null) {
			GameMgr.Instance.CurrentPlayer = aux;

			foreach (GameObject go in _thigsToActivate){
				go.SetActive(true);
			}

			foreach (RectTransform rect in GetComponentsInChildren<RectTransform>()) {
				if (rect.name == "Panel_Content") {
					_panelContent = rect.gameObject;
				}
			}

			// With no games nothing is built, the content keeps its size, and the menu's button
			// list is not replaced.
			if (aux.Games.Count > 0) 
			{
                _elementNumber = aux.Games.Count;

				for (int i = 0; i < _elementNumber; i++) {
					_elements.Add (Instantiate (_element, _panelContent.transform.position, Quaternion.identity) as GameObject);
					// A copy keeps the prefab's active state, so this call makes each entry
					// visible.
					_elements [i].SetActive (true);

					_elements [i].transform.SetParent (_panelContent.transform);
					_elements [i].GetComponent<RectTransform> ().anchorMax = new Vector2 ((((float)(i % _columNumber) + 1f) / _columNumber), 1f);
					_elements [i].GetComponent<RectTransform> ().anchorMin = new Vector2 ((float)(i % _columNumber) / _columNumber, 1f);
					_elements [i].GetComponent<RectTransform> ().offsetMax = new Vector2 (0f, _elements [i].GetComponent<RectTransform> ().offsetMax.y);
					_elements [i].GetComponent<RectTransform> ().offsetMin = new Vector2 (0f, _elements [i].GetComponent<RectTransform> ().offsetMin.y);
                    _elements[i].GetComponent<RectTransform> ().sizeDelta = new Vector2 (0f, getRealWidth (_elements [i]) * _elementHeigthPerWidth);
                    _elements[i].GetComponent<RectTransform> ().anchoredPosition = -(_elements [i].GetComponent<RectTransform> ().sizeDelta / 2) - (Mathf.RoundToInt (i / _columNumber) * _elements [i].GetComponent<RectTransform> ().sizeDelta);
                    
					foreach(Text childText in _elements[i].GetComponentsInChildren<Text>())
					{
                        Debug.Log("**************" + childText.GetInstanceID() + "**************" + childText.name + "**************");
                        switch(childText.name){
						case "Text_Name":
							childText.text = "Nombre: " + aux.Name;
							break;
						case "Text_Coins":
							childText.text = "Monedas: " + (aux.Games[i].Coins );
							break;
						case "Text_DifficultyReached":
							childText.text = "Dificultad alcanzada: " + (aux.Games[i].DifficultyReached );
							break;
						case "Text_LastSession":
                            if (aux.Games[i].Sessions.Count > 0){
							    // Shows the date of the last entry in Sessions; a game with no
							    // sessions shows dashes instead.
							    childText.text = "Ultima partida: " + (aux.Games[i].Sessions[(aux.Games[i].Sessions.Count -1)].Date ).ToString();
                            } else {
                                childText.text = "Ultima partida: ----";
                            }
						    break;
						}
					}

					_elements[i].GetComponentInChildren<AvatarChangeButtonScript>().Model = aux.Games[i].Avatar.Model.Id;
					_elements[i].GetComponentInChildren<AvatarChangeButtonScript>().Hair = aux.Games[i].Avatar.Hair.Id;
					_elements[i].GetComponentInChildren<AvatarChangeButtonScript>().Head = aux.Games[i].Avatar.Head.Id;
					_elements[i].GetComponentInChildren<AvatarChangeButtonScript>().Torso = aux.Games[i].Avatar.Torso.Id;
					_elements[i].GetComponentInChildren<AvatarChangeButtonScript>().Legs = aux.Games[i].Avatar.Legs.Id;
					_elements[i].GetComponentInChildren<AvatarChangeButtonScript>().Feet = aux.Games[i].Avatar.Feet.Id;

					// Besides the part Ids, the button receives the game record itself.
					_elements[i].GetComponentInChildren<AvatarChangeButtonScript>().gameId = aux.Games[i];

				}
				// With one column getRowNum equals the number of games, so the content height is
				// games × entry height.
				_panelContent.GetComponent<RectTransform> ().sizeDelta = getRowNum () * _elements [0].GetComponent<RectTransform> ().sizeDelta;

				if (getRealHeith (_panelContent) < getRealHeith (gameObject)) {
					_panelContent.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0f, getRealHeith (gameObject));
				}
				_panelContent.GetComponent<RectTransform> ().anchoredPosition = -(_panelContent.GetComponent<RectTransform> ().sizeDelta / 2);

                // The list is handed over only if MainMenuNavigation's Awake has already created
                // it; from then on these entries drive its saved-game selection.
                if (MainMenuNavigation.Instace.Buttons_SavedGames != null)
                {
                    MainMenuNavigation.Instace.Buttons_SavedGames = _elements;
                }
                else
                {
                    Debug.LogError("Use of instance Mainmenu Buttons_SavedGames NULLREFERENCE");
                }
			}
		} else {
			_loginPanel.SetActive (true);
			_loginPanel.GetComponentInChildren<InputField>().text = string.Empty;
			_loginFailPanel.SetActive (true);
		}
	}
	public string UserName{ get; set; }

	public void LoadUserName(GameObject TextImput)
	{
		this.UserName = TextImput.GetComponent<InputField> ().text;
	}

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the children remain in the hierarchy until
    /// then.
    /// </summary>
    public void _RemoveButtons(Transform Panel_Content)
    {
        foreach (Transform child in Panel_Content)
        {
            Destroy(child.gameObject);
        }
    }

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
		// Integer division, then a round-up for any remainder: 7 elements in 3 columns give 2 + 1
		// = 3 rows.
		int rowNum = Mathf.RoundToInt(_elementNumber / _columNumber);
		if(_elementNumber % _columNumber != 0)
		{
			rowNum ++;
		}
		return rowNum;
	}
}
