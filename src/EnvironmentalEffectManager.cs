/*
 * Each frame tints the sun from start to end color by WaveIndex / transitionWave; wave 10 of 20
 * gives the midpoint, and Color32.Lerp clamps the factor so later waves keep the end color.
 */
using UnityEngine;

public class EnvironmentalEffectManager : MonoBehaviour {
    public Light sunObject;
    public Color sunColorStart = Color.white, sunColorEnd = Color.red;
    public int transitionWave = 20;

    // Update is called once per frame
    void Update () {
        sunObject.color = Color32.Lerp(sunColorStart, sunColorEnd, GameManager.Instance.WaveIndex / (float)transitionWave);
	}
}
