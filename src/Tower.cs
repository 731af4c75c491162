/*
 * Shared tower stats: range, damage, seconds between shots, activity and health, read by
 * MissileTower.
 */
using UnityEngine;

public class Tower : MonoBehaviour {
    public HexCell cell;
    public float range = 50f;
    public int damage = 5;
    public float rechargeTime = 2f;
    public bool isActive = true;
    public int health = 10;
}
