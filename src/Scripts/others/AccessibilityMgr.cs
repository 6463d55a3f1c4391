/*
 * Keeps one persistent instance, reachable through static accesMgr, that holds the text colour,
 * game speed, autosave and text size settings. Each _Change method overwrites one setting from a
 * UI value, casting ints to enum members by position.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccessibilityMgr : MonoBehaviour {

      #region ATTRIBUTES
      public enum SIZE
      {
            SMALL,
            MEDIUM,
            BIG
      };

      public enum SPEED
      {
            SLOW,
            MEDIUM,
            FAST
      };

      public enum COLOR
      {
            BLKWHT,
            REDWHT,
            WHTBLU,
            YELBLK,
            BLUBLK,
            WHTBLK
      };

// Internal. Cannot be serialized in Inspector
      COLOR       _textColor;
      SPEED       _gameSpeed     = SPEED.MEDIUM;
      bool        _autoSave      = true;
      SIZE        _textSize      = SIZE.MEDIUM;

      #endregion
      // *********************

      public static AccessibilityMgr accesMgr;

      #region PUBLIC METHODS

      // Use this for initialization
      void Awake ()
      {
            // The first instance to wake survives scene loads, and later copies destroy their own
            // GameObject.
            if ( accesMgr == null )
            {
                  DontDestroyOnLoad( gameObject );
                  accesMgr = this;
            }
            else if ( accesMgr != this )
            {
                  Destroy( gameObject );
            }
      }

      public void _ChangeGameSpeed ( int value )
      {
            // The int is the member's position, so 0 gives SLOW and 2 gives FAST.
            _gameSpeed = (SPEED)value;
      }

      public void _ChangeAutoSave ( GameObject toggle )
      {
            _autoSave = toggle.GetComponent<Toggle>().isOn;
      }

      public void _ChangeTextSize ( int value )
      {
            _textSize = (SIZE)value;
      }

      public void _ChangeTextColor ( int value )
      {
            _textColor = (COLOR)value;
      }
      #endregion
      // *********************
}
