/*
 * Looks up the typed name among the players reloaded from DataMgr. On an exact, case-sensitive
 * match that player becomes current and character customization loads; otherwise the wrong-name
 * panel is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;







public class NewGameExistingPlayer: MonoBehaviour {


	[SerializeField]
	private InputField userName;

	[SerializeField]
	private GameObject panelWrongUserName;

	// Use this for initialization
	void Awake () {
	
	}
	
	void Start () {
	
	}
	void Update () {

	}


	public void searchForPlayer(
	) {
		bool exist = false;

		DataMgr.Instance.load ();
		foreach (var current in DataMgr.Instance.Data.Players) {

			if (userName.text == current.Id) {
				exist = true;
				
			}
		}

		if (exist == true) {
			GameMgr.Instance.CurrentPlayer = DataMgr.Instance.Data.Players.Find(e => e.Id == userName.text);
			Application.LoadLevel ("Sc_CharacterCustomization");
		} 
		else {
			panelWrongUserName.SetActive (true);
		}
}
}
