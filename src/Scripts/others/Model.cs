/*
 * Bundles a body GameObject, body colours, and hair, head, torso, legs and feet object lists as
 * private serialized fields that the Inspector fills, exposed through plain pass-through
 * properties.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Model
{
      #region ATTRIBUTES
      /// <summary>
      /// Stays private yet editable in the Inspector through SerializeField, and ModelBody is its
      /// only access from code.
      /// </summary>
      [SerializeField] private GameObject _modelBody;

      [SerializeField] private List<Color> _bodyColors;   
      [SerializeField] private List<GameObject> _hairElements;
      [SerializeField] private List<GameObject> _headElements;
      [SerializeField] private List<GameObject> _torsoElements;
      [SerializeField] private List<GameObject> _legsElements;
      [SerializeField] private List<GameObject> _feetElements;
      #endregion
      // *********************

      #region GETTERS & SETTERS <      
      public GameObject ModelBody { get { return _modelBody; } set { _modelBody = value; } }

      /// <summary>
      /// Getters return the stored list itself, so a caller's Add or Remove changes this model,
      /// while a setter swaps in a new list reference.
      /// </summary>
      public List<Color> BodyColors { get { return _bodyColors; } set { _bodyColors = value; } }
      public List<GameObject> HairElements { get { return _hairElements; } set { _hairElements = value; } }
      public List<GameObject> HeadElements { get { return _headElements; } set { _headElements = value; } }
      public List<GameObject> TorsoElements { get { return _torsoElements; } set { _torsoElements = value; } }
      public List<GameObject> LegsElements { get { return _legsElements; } set { _legsElements = value; } }
      public List<GameObject> FeetElements { get { return _feetElements; } set { _feetElements = value; } }
             #endregion
}
