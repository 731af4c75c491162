/*
 * Tower that, while charged, active and alive, fires at the nearest enemy within range that a
 * raycast reaches unobstructed, and damages it at once. A LineRenderer child built in Start draws
 * the beam with a scrolling two-color gradient for visibleTime seconds, then switches to the clear
 * gradient. When health falls below 1, the tower sinks, bursts particles, and after deadTime
 * clears its cell's SpecialIndex.
 */
using System.Collections.Generic;
using UnityEngine;
public class LaserTower : Tower {
    [SerializeField]
    public float visibleTime = 0.5f;

    /// <summary>
    /// Positive means ready to fire. FireAt sets it to minus rechargeTime, and Update adds frame
    /// time until it is above zero again.
    /// </summary>
    float recharge = 0.1f;
    Gradient beamGradient;
    float deadTime = 1f;
    
    public Color color1;
    public Color color2;
    public Gradient clearGradient;
    public Material lineMaterial;
    public LayerMask layerMask;
    GameObject beamObject;
   
    Transform trackingTarget;
    float visibleTimer = 0;
    float animationTimer = 0;
    bool isDead = false;
    public ParticleSystem boom;
    void Start() {
        beamObject = new GameObject("Deadly Laser");
        beamObject.transform.parent = this.gameObject.transform;
        beamObject.transform.localPosition = Vector3.zero;
        beamObject.transform.rotation = Quaternion.identity;
        beamObject.AddComponent<LineRenderer>();
        beamObject.GetComponent<LineRenderer>().colorGradient = clearGradient;
        beamObject.GetComponent<LineRenderer>().useWorldSpace = true;
        beamObject.GetComponent<LineRenderer>().material = lineMaterial;
    }
    void Update() {
        if (isDead) {
            deadTime -= Time.deltaTime;
            // On every frame after deadTime runs out, the cell's SpecialIndex is reset to 0.
            if (deadTime < 0 && cell) {
                cell.SpecialIndex = 0;
            }
        }
        else if (health < 1) {
            SoundManager.Instance.PlaySound("TowerDie");
            isDead = true;
            transform.position += new Vector3(0, -19, 0);
            boom.Emit(500);
        }

        if (recharge > 0 && isActive && !isDead) {
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            
            int bestEnemy = -1;
            // Starting at the squared range means only enemies strictly inside range qualify, and
            // each accepted hit lowers the bar, which leaves the nearest visible one.
            float bestSqDist = range*range;
            for (int i = 0; i < enemies.Length; i++) {
                Vector3 heading = enemies[i].transform.position - this.gameObject.transform.position;
                float sqDist = heading.sqrMagnitude;
                if (sqDist < bestSqDist) {
                    RaycastHit hit;
                    // The ray must strike this enemy's own collider first on the masked layers,
                    // and anything in between rejects it. Its length is range squared times two,
                    // so range 5 gives 50.
                    if (Physics.Raycast(transform.position, enemies[i].transform.position - transform.position, out hit, range * range * 2.0f, layerMask.value)) {
                        if (hit.collider.gameObject == enemies[i]) {
                            bestEnemy = i;
                            bestSqDist = sqDist;
                            
                        }
                    }
                }
            }


            try {
                if (bestEnemy >= 0 && bestEnemy < enemies.Length) {
                    FireAt(enemies[bestEnemy]);
                }
            }
            catch {

            }

        }
        else {
            recharge += Time.deltaTime;
        }
        if (visibleTimer > 0) {

            if (trackingTarget) {
                List<Vector3> lineSegments = new List<Vector3>();
                Vector3 currentPos = transform.position;
                Vector3 stepVec = (trackingTarget.position - transform.position).normalized;
                // Points are laid one unit apart until within 1 unit of the target, which ends the
                // line; a target 3.5 units away gives points at 0, 1 and 2 plus the target.
                while ((trackingTarget.position - currentPos).sqrMagnitude > 1.0f) {
                    lineSegments.Add(currentPos );
                    currentPos = currentPos + stepVec;
                    
                }
                lineSegments.Add(trackingTarget.position);
                beamObject.GetComponent<LineRenderer>().positionCount = lineSegments.Count;

                beamObject.GetComponent<LineRenderer>().SetPositions(lineSegments.ToArray());
            }
            animationTimer += Time.deltaTime*5;
            if (animationTimer > 1f) {
                animationTimer -= 1f;
            }
           
            visibleTimer -= Time.deltaTime;
            GradientColorKey[] colorKey = new GradientColorKey[7];
            // Seven keys alternate color1 and color2 at spacing 0.2, starting at -0.4 and sliding
            // right by 0.4 times animationTimer, so at 0 they sit at -0.4 through 0.8. A full
            // slide shifts them by two keys of the same color, so the pattern loops seamlessly
            // when the timer wraps.
            float increment = 1f / (colorKey.Length - 2f);
            float startOffset = increment * 2f;
            for (int i = 0; i < colorKey.Length; i++) {
                colorKey[i] = new GradientColorKey(i % 2 == 0 ? color1 : color2, (increment * i) - startOffset + (startOffset * animationTimer));


            }
            if (beamGradient == null) {
                beamGradient = new Gradient();
            }
            beamGradient.SetKeys(colorKey, beamGradient.alphaKeys);

            beamObject.GetComponent<LineRenderer>().colorGradient = beamGradient;
        }
        else {
            beamObject.GetComponent<LineRenderer>().colorGradient = clearGradient;
        }
    }
    void FireAt(GameObject target) {
        trackingTarget = target.transform;
        // Negative recharge makes Update skip targeting for rechargeTime seconds.
        recharge = -rechargeTime;
        visibleTimer = visibleTime;

        List<Vector3> lineSegments = new List<Vector3>();
        Vector3 currentPos = transform.position;
        Vector3 stepVec = (trackingTarget.position - transform.position).normalized;
        while ((trackingTarget.position - currentPos).sqrMagnitude > 1.0f) {
            lineSegments.Add(currentPos);
            currentPos = currentPos + stepVec;

        }
        lineSegments.Add(trackingTarget.position);
        beamObject.GetComponent<LineRenderer>().positionCount = lineSegments.Count;

        beamObject.GetComponent<LineRenderer>().SetPositions(lineSegments.ToArray());



        target.GetComponent<HexUnit>().Damage(damage);


    }
}
