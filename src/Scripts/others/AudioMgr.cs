using UnityEngine;

public class AudioMgr : MonoBehaviour {

      public static AudioMgr Instance;

      // PUBLIC METHODS

      // Use this for initialization
      void Awake ()
      {
            if ( Instance == null )
            {
                  DontDestroyOnLoad( gameObject );
                  Instance = this;
            }
            else if ( Instance != this )
            {
                  GameObject temp = Instance.gameObject;
                  Instance = this;
                  Destroy( temp );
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
            AudioController.SetGlobalVolume( OptionsMgr.Instance.GlobalVolumen * 0.1f );
      }

      public void _UpdateEffectsVolumen ()
      {
            AudioController.SetCategoryVolume( "SFX", OptionsMgr.Instance.EffectsVolumen * 0.1f );
      }

      public void _UpdateDialogVolumen ()
      {
            AudioController.SetCategoryVolume( "Dialog", OptionsMgr.Instance.DialogVolumen * 0.1f );
      }

      public void _UpdateMusicVolumen ()
      {
            AudioController.SetCategoryVolume( "Music", OptionsMgr.Instance.MusicVolumen * 0.1f );
      }
}
