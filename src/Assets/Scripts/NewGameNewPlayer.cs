/*
 * Registers a new player from three input fields. All three must be non-empty and the user name
 * must not match any stored player Id; the player is then stored, made current, and customization
 * loads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;


public class NewGameNewPlayer: MonoBehaviour {

	[SerializeField]
	private InputField userName;
	[SerializeField]
	private InputField fullName;
	[SerializeField]
	private InputField age;
	[SerializeField]
	private GameObject panelExisting;

	[SerializeField]
	private GameObject panelIncomplete;

	// Use this for initialization
	void Awake () {
	
	}
	
	void Start () {
	
	}
	void Update () {
	}


	public void registerNewPlayer(
		)
	{
		if (userName.text != string.Empty && fullName.text != string.Empty && age.text != string.Empty) {

			bool exist = false;
			Player newPlayer = new Player ();
			newPlayer.Id = userName.text;
			newPlayer.Name = fullName.text;
			// int.Parse throws on text that is not a whole number, and it does so before any data
			// is loaded or any panel is shown.
			newPlayer.Age = int.Parse (age.text);

			DataMgr.Instance.load ();
			foreach (var current in DataMgr.Instance.Data.Players) {
			
				if (newPlayer.Id == current.Id) {
					exist = true;
				
				}
			}

			if (exist == false) {
				DataMgr.Instance.AddNewPlayerXML (newPlayer);
				GameMgr.Instance.CurrentPlayer = newPlayer;

				Application.LoadLevel ("Sc_CharacterCustomization");
			} else {
				panelExisting.SetActive(true);
			}
			
		} 
		else {
			panelIncomplete.SetActive (true);
		}
	}
}
