/*
 * Gathers the handlers that main-menu buttons call: switching which saved-game button is
 * interactable, enabling difficulty and child buttons, quitting, and loading scenes. The static
 * Instace lets ScrollSystem_SavedGames hand over the saved-game buttons it creates, and the
 * selection methods then loop over those buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

using UnityEngine.Events;

public class MainMenuNavigation : MonoBehaviour
{
	/// <summary>
	/// Each Awake makes the component that wakes the shared instance, so with several in a scene
	/// the last one to wake wins.
	/// </summary>
	public static MainMenuNavigation Instace;
	//**************************SERIALIZABLE***************************//
	
	[SerializeField]
	private List <GameObject> _buttonSystem_Dificulty= new List <GameObject>();
	//**************************PROPIERTIES***************************//
	public List <GameObject> Buttons_SavedGames {get; set;}
	//**************************AWAKE***************************//
	
	void Awake ()
	{
		if (Instace != this) {
			Instace = this;
		}

		// The list starts non-null because ScrollSystem_SavedGames only replaces it when it finds
		// it non-null.
		Buttons_SavedGames = new List <GameObject> ();
	}
	
	//**************************METHODS***************************//
	public void _Panel_SavedGames_SaveSelection (GameObject selection)
	{
		//Hacer todos los botones interactables
		foreach (GameObject button in this.Buttons_SavedGames) {
			button.GetComponent<Button> ().interactable = true;
		}
		
		//Hacer no interactable la seleccion
		selection.GetComponent<Button> ().interactable = false;
		
		//Volve a activar los hijos de la seleccion
		foreach (Button button in selection.GetComponentsInChildren(typeof(Button), true)) {
			if(button.name == "Button_Play")
			{
				button.gameObject.SetActive (true);
			}
		}
	}
	
	public void _Panel_SavedGames_AllInteractables ()
	{
		foreach (GameObject button in this.Buttons_SavedGames) {
			button.GetComponent<Button> ().interactable = true;
		}
	}

	public void _ButtonSystem_Dificulty_SetInteractable(bool T){
		foreach (GameObject button in this._buttonSystem_Dificulty) {
			button.GetComponent<Button> ().interactable = T;
		}
	}

	public void _AllChildrenButtons_SetInteractableTrue(GameObject Father)
	{
		// Without the includeInactive flag only active objects are returned, Father itself
		// included, so buttons under inactive parents keep their state.
		Transform[] AllTransform = Father.GetComponentsInChildren<Transform>();
		
		foreach (Transform transform in AllTransform)
		{
			if (transform.GetComponent<Button>() != null)
			{
				transform.GetComponent<Button>().interactable = true;
			}
		}
	}
	
	public void _ApplicationQuit()
	{
		Application.Quit ();
	}
	
	public void _ApplicationLoadLevel (string scene)
	{
		Application.LoadLevel (scene);
	}
	
	public void _ApplicationLoadLevel (int scene)
	{
		Application.LoadLevel (scene);
	}

}
