/*
 * UI component with a Click method that takes no action.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TurretPlacementButton : MonoBehaviour {
    

	public void Click() {
    }
}
