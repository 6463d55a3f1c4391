/*
 * Handles a button that loads a saved avatar and its game: on click it passes the stored model and
 * body-part indices to CustomizationMgr, then sets this button's game as GameMgr's current game.
 * The properties are filled in from outside before the click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AvatarChangeButtonScript : MonoBehaviour {

    public int Model { get; set; }
    public int Head { get; set; }
    public int Hair { get; set; }
    public int Torso { get; set; }
    public int Legs { get; set; }
    public int Feet { get; set; }
    public Game gameId { get; set; }

    // Use this for initialization
    void Start () {
        // Both listeners run on each click in the order they are added, so the avatar changes
        // before the game is selected. The lambdas read the properties at click time, not at
        // Start.
        GetComponent<Button>().onClick.AddListener(() => { CustomizationMgr.Instance._ChangeAvatar(Model, Hair, Head, Torso, Legs, Feet); });
        GetComponent<Button>().onClick.AddListener(() => { SelectGame(gameId); });
    }

    void SelectGame(Game currentGame)
    {
        GameMgr.Instance.CurrentGame = currentGame;
        Debug.Log("________________________-Current game: " + currentGame);
    }
}
