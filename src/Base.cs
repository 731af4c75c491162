/*
 * Each frame, any enemy-tagged object whose ground-plane distance to this object is under distance
 * is treated as reaching the base. It is removed from the grid, costs one hit point and plays a
 * sound, and the game ends once hit points reach zero. Hit points are static, so they are shared
 * by every instance, and Reset restores them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Base: MonoBehaviour {
    [SerializeField]
    int distance = 2;
    [HideInInspector]
    public HexGrid grid;
    [SerializeField]
    static int hitPoints = 10;
    static float maxHit = 10;
    [SerializeField]
    LayerMask layerMask;
    Slider slider;
    void Start(){
        slider = GameObject.FindGameObjectWithTag("BaseSlider").GetComponent<Slider>();
        grid = GameObject.FindGameObjectWithTag("HexGrid").GetComponent<HexGrid>();
    }
    public static void Reset(){
        hitPoints = (int)maxHit;
    }
    void Update() {
     
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

        List<GameObject> toDestroy = new List<GameObject>();
        int sqDistance = distance * distance;
        Vector3 pos = transform.position;
        pos.y = 0;
        foreach(GameObject enemy in enemies){
            Vector3 enemyPos = enemy.transform.position;
            enemyPos.y=0;
            if((pos - enemyPos).sqrMagnitude < sqDistance){
                toDestroy.Add(enemy);
            }
        }

        foreach(GameObject enemy in toDestroy){
            HexUnit enemyUnit = enemy.GetComponent<HexUnit>();
            grid.RemoveUnit(enemyUnit);
            hitPoints--;
            SoundManager.Instance.PlaySound("HeartHit");
            if(hitPoints <= 0){
                GameManager.Instance.OnGameOver();
            }
            
        }
        // maxHit is a float, so the division is fractional: 7 hit points give a slider value of
        // 0.7.
        slider.value = hitPoints / maxHit;

    }
}
