/*
 * Per-wave asset: group count, paid preparation seconds and the random delay range between groups.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Wave", menuName = "Enemy/Game Wave")]
public class Wave : ScriptableObject {
    public int NumGroups = 20;
    public float PreparationTime = 30f, GroupDelayMin = 1f, GroupDelayMax = 10f;

}
