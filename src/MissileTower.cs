/*
 * A tower that fires homing missiles at the nearest enemy within range that its raycast can see.
 * Each frame it advances its own list of in-flight missiles, then searches for a target while
 * charged or else recharges. When health drops below 1 it sinks out of sight, bursts particles
 * and, a second later, frees its hex cell.
 */
using System.Collections.Generic;
using UnityEngine;


public class MissileTower : Tower {
    List<Projectile> missiles;
    public GameObject projectilePrefab;
    public float projectileSpeed = 5f;
    /// <summary>
    /// Fires while above 0; firing sets it to -rechargeTime and it climbs back by deltaTime, so
    /// with rechargeTime 2 the tower waits about 2 seconds. Starting at .1 lets it fire at the
    /// first target found.
    /// </summary>
    float recharge = .1f;
    public LayerMask layerMask;
    float deadTime = 1f;
    bool isDead;

    public ParticleSystem boom;
	// Use this for initialization
	void Start () {
        missiles = new List<Projectile>();
	}
	
	// Update is called once per frame
	void Update () {
        if (isDead) {
            deadTime -= Time.deltaTime;
            if (deadTime < 0) {
                // Resets the cell's SpecialIndex to 0 once the second has passed, so Placement
                // accepts the cell again.
                if (cell) {
                    cell.SpecialIndex = 0;
                }
            }
        } else {
            if (health < 1) {
                SoundManager.Instance.PlaySound("TowerDie");
                isDead = true;
                transform.position += new Vector3(0, -19f, 0);

                boom.Emit(500);
            }
        }
        // Missiles keep flying even after the tower dies; x-- stops the next missile being skipped
        // after RemoveAt shifts the list.
        for (int x = 0;x < missiles.Count; x++) {
            if (missiles[x].Update()) {
                missiles.RemoveAt(x);
                x--;
            }
        }
        if (recharge > 0 && isActive && !isDead) {
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            int target = -1;
            float closest = range * range;
            for (int x = 0;x < enemies.Length; x++) {
                float distance = (enemies[x].transform.position - gameObject.transform.position).sqrMagnitude;
                if (distance < closest && Physics.Raycast(transform.position, enemies[x].transform.position - transform.position, out RaycastHit hit, range * range * 2f, layerMask.value)) {
                    // The enemy counts only if the ray's first hit is that enemy, so targets
                    // behind colliders in layerMask are passed over.
                    if (hit.collider.gameObject == enemies[x]) {
                        target = x;
                        closest = distance;
                    }
                }
            }
            try { 
                if (target >= 0 && target < enemies.Length) {
                    FireAt(enemies[target]);
                }
            } catch (System.Exception) {

            }
        } else {
            recharge += Time.deltaTime;
        }
	}

    private void FireAt(GameObject target) {
        recharge = -rechargeTime;
        GameObject missileInstance = Instantiate(projectilePrefab, transform.position, Quaternion.identity, transform);
        missiles.Add(new Projectile(missileInstance, target, projectileSpeed, damage));
    }

    /// <summary>
    /// One missile in flight: each frame it moves at constant speed straight toward the target's
    /// current position, damages it on arrival, then waits five seconds before destroying its
    /// object.
    /// </summary>
    private class Projectile {
        GameObject target, gameObject;
        float speed;
        int damage;
        bool isDead;
        float deadTime = 5f;

        public Projectile(GameObject projObject, GameObject target, float speed, int damage) {
            this.gameObject = projObject;
            this.target = target;
            this.speed = speed;
            this.damage = damage;
        }

        /// <summary>
        /// Returns true only on the frame the missile object is destroyed, telling the tower to
        /// drop it from its list.
        /// </summary>
        public bool Update() {
            if (isDead) {
                if (deadTime < 0) {
                    Destroy();
                    return true;
                } else {
                    deadTime -= Time.deltaTime;
                    return false;
                }
            }
            // A destroyed target compares equal to null in Unity; the missile stops its trail and
            // enters its five-second wait.
            if (target == null) {
                gameObject.GetComponent<ParticleSystem>().Stop();
                isDead = true;
            }
            try { 
                Vector3 path = target.transform.position - gameObject.transform.position;
                // If the target is closer than one step the missile snaps onto it and hits; at
                // speed 5 and 0.02 s per frame a step is 0.1.
                if (path.magnitude < speed * Time.deltaTime) {
                    gameObject.transform.position = target.transform.position;
                    Hit();
                } else {
                    path = path.normalized;
                    gameObject.transform.position += path * speed * Time.deltaTime;
                }
            } catch {

            }
            return false;
        }

        public void Hit() {
            gameObject.GetComponent<ParticleSystem>().Stop();
            if (gameObject.transform.Find("Dead") != null) {
                gameObject.transform.Find("Dead").GetComponent<ParticleSystem>().Emit(200);
            }
            isDead = true;
            target.GetComponent<HexUnit>().Damage(damage);
        }

        private void Destroy() {
            Object.Destroy(gameObject);
        }
    }
}
