/*
 * Shows a hint icon above the parent interactive object while the player is inside this child
 * trigger. On first entry it loads a Resources prefab that matches the parent's type, places it
 * _yOffset above the parent with the parent's rotation and parents it there. Later entries and
 * exits only toggle that icon. Costume and litter bin types get no icon.
 */
using UnityEngine;

public class InteractiveObjFeed : MonoBehaviour {

      /// <summary>
      /// Height of the icon above the parent's position in world space; 1.5 places it 1.5 units
      /// straight up.
      /// </summary>
      [SerializeField] private float _yOffset;

      private GameObject _feedbackIcon;
      private InteractiveObj _iObj;

      // Use this for initialization
      void Start ()
      {
            // The parent must carry the InteractiveObj this trigger describes; its type is read
            // again on every entry.
            _iObj = transform.parent.GetComponent<InteractiveObj>();

            if ( _iObj == null ) { Debug.LogError( "There's no Iobj attached to my parent" ); }
      }

      void OnTriggerEnter ( Collider other )
      {
            if ( other.CompareTag( "Player" ) )
            {
                  switch ( _iObj.Type )
                  {
                        case InteractiveObj.I_TYPE.OBSERVABLE:
                              // Each icon is created once and then kept; because it is parented to
                              // the interactive object, it is destroyed along with that object.
                              if ( _feedbackIcon == null )
                              {
                                    _feedbackIcon = (GameObject)Instantiate(Resources.Load ("Coin_Watch"), _iObj.transform.position + Vector3.up * _yOffset, _iObj.transform.rotation );
                                    _feedbackIcon.transform.parent = transform.parent;
                              }
                              break;

                        case InteractiveObj.I_TYPE.ACTIONABLE:
                              if ( _feedbackIcon == null )
                              {
                                    _feedbackIcon = (GameObject)Instantiate(Resources.Load ("Coin_Use"), _iObj.transform.position + Vector3.up * _yOffset, _iObj.transform.rotation );
                                    _feedbackIcon.transform.parent = transform.parent;
                              }
                              break;

                        case InteractiveObj.I_TYPE.DIALOGUE:
                              if ( _feedbackIcon == null )
                              {
                                    _feedbackIcon = (GameObject)Instantiate(Resources.Load ("Coin_Talk"), _iObj.transform.position + Vector3.up * _yOffset, _iObj.transform.rotation );
                                    _feedbackIcon.transform.parent = transform.parent;
                              }
                              break;

                        case InteractiveObj.I_TYPE.QUEST:
                              if ( _feedbackIcon == null )
                              {
                                    _feedbackIcon = (GameObject)Instantiate(Resources.Load ("Coin_Quest"), _iObj.transform.position + Vector3.up * _yOffset, _iObj.transform.rotation );
                                    _feedbackIcon.transform.parent = transform.parent;
                              }
                              break;

                        case InteractiveObj.I_TYPE.PICKABLE:
                              if ( _feedbackIcon == null )
                              {
                                    _feedbackIcon = (GameObject)Instantiate(Resources.Load ("Coin_Pick"), _iObj.transform.position + Vector3.up * _yOffset, _iObj.transform.rotation );
                                    _feedbackIcon.transform.parent = transform.parent;
                              }
                              break;

                        default:
                              break;
                  }
                  
                  // Re-shows an icon hidden by OnTriggerExit; types without an icon leave it null
                  // and skip this.
                  if ( _feedbackIcon != null ) { _feedbackIcon.SetActive( true ); }
            }
      }

      void OnTriggerExit ( Collider other )
      {
            if ( other.CompareTag( "Player" ) )
            {
                  // Hides rather than destroys, so the next entry reuses the same icon.
                  if ( _feedbackIcon != null ) { _feedbackIcon.SetActive( false ); }
            }
      }
}
