/*
 * Holds lists of panel GameObjects for the main panels and the hair, chest, pants and shoes colour
 * panels, serializable so the Inspector can assign them.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GenderCustomizationUI
{
      public List<GameObject> PanelList;
      public List<GameObject> HairColorPanelList;
      public List<GameObject> ChestColorPanelList;
      public List<GameObject> PantsColorPanelList;
      public List<GameObject> ShoesColorPanelList;

      public GenderCustomizationUI ()
      {
      }
}
