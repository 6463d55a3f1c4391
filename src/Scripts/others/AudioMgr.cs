/*
 * Keeps one audio manager alive across scene loads, starts the music track in Start, and passes
 * play and volume requests to AudioController, with volumes taken from the saved game preferences.
 */
using UnityEngine;

public class AudioMgr : MonoBehaviour {

      public static AudioMgr Instance;

      // PUBLIC METHODS

      // Use this for initialization
      void Awake ()
      {
            // The first instance survives scene loads; any later copy destroys itself, so only one
            // remains.
            if ( Instance == null )
            {
                  DontDestroyOnLoad( gameObject );
                  Instance = this;
            }
            else if ( Instance != this )
            {
                  Destroy( gameObject );
                  return;
            }
      }

      // Use this for initialization
      void Start ()
      {
            _PlayMusic( "Music" );
      }

      public void _PlaySound ( string name ) { AudioController.Play(name); }

      public void _PlayMusic ( string name ) { AudioController.PlayMusic(name); }

      public void _UpdateGlobalVolumen ()
      {
            // Preferences are scaled by 0.1, so 10 becomes 1.0 and 5 becomes 0.5.
            AudioController.SetGlobalVolume( GameMgr.Instance.GamePrefs.GlobalVolume * 0.1f );
      }

      public void _UpdateEffectsVolumen ()
      {
            // Each category volume applies the same 0.1 scaling to its own preference.
            AudioController.SetCategoryVolume( "SFX", GameMgr.Instance.GamePrefs.FXVolume * 0.1f );
      }

      public void _UpdateDialogVolumen ()
      {
            AudioController.SetCategoryVolume( "Dialog", GameMgr.Instance.GamePrefs.DialogsVolume * 0.1f );
      }

      public void _UpdateMusicVolumen ()
      {
            AudioController.SetCategoryVolume( "Music", GameMgr.Instance.GamePrefs.MusicVolume * 0.1f );
      }
}
