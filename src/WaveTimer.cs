/*
 * Runs the countdown between waves. WaveComplete loads the current wave's preparation time, shows
 * the slider and the wave index; Update counts down and fills the slider with the fraction left.
 * When time runs out it raises PreparationComplete, which hides the slider. If no preparation is
 * running and there is no current wave, it raises WaveComplete to start one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WaveTimer : MonoBehaviour
{
    [SerializeField]
    Slider TimeSlider;

    [SerializeField]
    TextMeshProUGUI waveNumber;

    /// <summary>
    /// Seconds left in the current preparation phase.
    /// </summary>
    float TimeRemaining;

    bool inPreparation = false;
	void OnEnable()
	{
        GameManager.WaveComplete += OnWaveComplete;
        GameManager.PreparationComplete += OnPreparationComplete;
	}

    void OnDisable()
    {
        GameManager.WaveComplete -= OnWaveComplete;
        GameManager.PreparationComplete -= OnPreparationComplete;
    }

    private void OnPreparationComplete()
    {
        inPreparation = false;
        TimeSlider.gameObject.SetActive(false);
    }

    void OnWaveComplete()
    {
        TimeRemaining = GameManager.Instance.CurrentWave.PreparationTime;
        inPreparation = true;
        // The format gives a whole number with at least one digit, e.g. 0 becomes "0".
        waveNumber.text = string.Format("{0:#0}", GameManager.Instance.WaveIndex);
        TimeSlider.gameObject.SetActive(true);
    }

    void Update()
    {
        if(inPreparation)
        {
            TimeRemaining -= Time.deltaTime;
            if(TimeRemaining < 0)
            {
                GameManager.OnPreparationComplete();
            }
            else
            {
                // Fraction of preparation left, e.g. 3 of 10 seconds gives 0.3.
                TimeSlider.value = TimeRemaining / GameManager.Instance.CurrentWave.PreparationTime;
            }
        }
        else if(GameManager.Instance.CurrentWave == null)
        {
            // With no current wave and no countdown running, this starts the next preparation
            // cycle.
            GameManager.OnWaveComplete();
        }
    }
}
