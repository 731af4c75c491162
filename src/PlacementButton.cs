/*
 * UI hook that selects a placement by its index in GameManager.Placements, ignoring out-of-range
 * indices.
 */
using UnityEngine;

public class PlacementButton : MonoBehaviour {
    public void Click(int index) {
        if (index < 0 || index >= GameManager.Instance.Placements.Count) {
            return;
        }
        GameManager.OnSelectionChanged(GameManager.Instance.Placements[index]);
    }
}
