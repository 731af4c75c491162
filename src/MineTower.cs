/*
 * Mine that, while charged and active, explodes when any enemy comes within detonationRange, and
 * damages every enemy within range. Explode plays effects and starts recharge. If the mine is
 * self-destructing, it also drops one unit and marks itself dead, and after deadTime it clears its
 * cell's SpecialIndex.
 */
using UnityEngine;

public class MineTower : Tower {
    [SerializeField]
    public float detonationRange = 20f;
    public bool selfDestructing = true;
    float recharge = 0.1f;
    float deadTime = 2f;
    public ParticleSystem boom;
    bool isDead = false;
    void Start() {

    }
    void Update() {
        if (isDead) {
            deadTime -= Time.deltaTime;
            if (deadTime < 0 && cell) {
                cell.SpecialIndex = 0;
            }
            return;
        }
        if (recharge > 0 && isActive) {
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

            foreach (GameObject enemy in enemies) {
                // Squared distances are compared, so range 20 means within 20 units, and the first
                // enemy found triggers a single explosion.
                if ((enemy.transform.position - this.gameObject.transform.position).sqrMagnitude < detonationRange * detonationRange) {
                    Explode();
                    break;
                }
            }
        }
        else {
            recharge += Time.deltaTime;
        }
    }

    private void Explode() {
        // Negative recharge holds off further checks until rechargeTime seconds have accumulated.
        recharge = -rechargeTime;
        boom.Play();
        SoundManager.Instance.PlaySound("MineExplode");
        if (selfDestructing) {
            isDead = true;
            transform.position += Vector3.down;
        }
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        for (int i = 0; i < enemies.Length; i++) {
            Vector3 heading = enemies[i].transform.position - this.gameObject.transform.position;
            // The damage radius is range, which is separate from the detonationRange trigger.
            if (heading.sqrMagnitude < this.range * this.range) {
                HexUnit hexUnit = enemies[i].GetComponent<HexUnit>();
                if (hexUnit == null) {
                    Debug.LogError("No HexUnit script found!", enemies[i]);
                    return;
                }
                hexUnit.Damage(damage);
            }
        }
    }
}
