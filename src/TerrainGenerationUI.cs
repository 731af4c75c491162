/*
 * Keeps a panel of sliders, labels, a toggle, an input field and two dropdowns in step with the
 * tuning fields of a HexMapGenerator. When the panel is enabled, it copies the generator's current
 * values into the controls. Each public Update method takes a control's new value, writes it
 * straight into the generator and then refreshes the labels. UpdateTexts is the shared step that
 * formats every label from the generator and also resyncs the dropdowns. Reset writes a fixed set
 * of defaults into the generator and reruns OnEnable, so the controls show them.
 */
using UnityEngine;
using UnityEngine.UI;

public class TerrainGenerationUI : MonoBehaviour
{
    /// <summary>
    /// Generator whose public fields this panel reads and writes directly; it keeps no copies of
    /// the values. If it is left unassigned, OnEnable throws a NullReferenceException on its first
    /// line.
    /// </summary>
    [SerializeField]
    HexMapGenerator generator;

    /// <summary>
    /// One slider per numeric generator setting. Each slider's range and whole-number setting come
    /// from the scene, not from this code.
    /// </summary>
    [SerializeField]
    Slider jitterProbabilitySlider;

    [SerializeField]
    Slider minChunkSizeSlider;

    [SerializeField]
    Slider maxChunkSizeSlider;

    [SerializeField]
    Slider highriseProbSlider;

    [SerializeField]
    Slider sinkProbSlider;

    [SerializeField]
    Slider landPercentSlider;

    [SerializeField]
    Slider waterLevelSlider;

    [SerializeField]
    Slider elevationMinSlider;

    [SerializeField]
    Slider elevationMaxSlider;

    [SerializeField]
    Slider erosionPercentSlider;

    [SerializeField]
    Slider mapBorderXSlider;

    [SerializeField]
    Slider mapBorderZSlider;

    [SerializeField]
    Slider regionBorderSlider;

    [SerializeField]
    Slider regionCountSlider;

    [SerializeField]
    Slider startMoistureSlider;

    [SerializeField]
    Slider evaporationSlider;

    [SerializeField]
    Slider precipitationSlider;

    [SerializeField]
    Slider runoffSlider;

    [SerializeField]
    Slider seepageSlider;

    [SerializeField]
    Slider windStrengthSlider;

    [SerializeField]
    Slider riverPercentSlider;

    [SerializeField]
    Slider extraLakePercentSlider;

    [SerializeField]
    Slider lowTempSlider;

    [SerializeField]
    Slider highTempSlider;

    [SerializeField]
    Slider tempJitterSlider;

    /// <summary>
    /// Labels that show each setting's value as text, paired with the slider of the same prefix.
    /// They are rewritten only by UpdateTexts.
    /// </summary>
    [SerializeField]
    Text jitterProbabilityText;

    [SerializeField]
    Text minChunkSizeText;

    [SerializeField]
    Text maxChunkSizeText;

    [SerializeField]
    Text highriseProbText;

    [SerializeField]
    Text sinkProbText;

    [SerializeField]
    Text landPercentText;

    [SerializeField]
    Text waterLevelText;

    [SerializeField]
    Text elevationMinText;

    [SerializeField]
    Text elevationMaxText;

    [SerializeField]
    Text erosionPercentText;

    [SerializeField]
    Text mapBorderXText;

    [SerializeField]
    Text mapBorderZText;

    [SerializeField]
    Text regionBorderText;

    [SerializeField]
    Text regionCountText;

    [SerializeField]
    Text startMoistureText;

    [SerializeField]
    Text evaporationText;

    [SerializeField]
    Text precipitationText;

    [SerializeField]
    Text runoffText;

    [SerializeField]
    Text seepageText;

    [SerializeField]
    Text windStrengthText;

    [SerializeField]
    Text riverPercentText;

    [SerializeField]
    Text extraLakePercentText;

    [SerializeField]
    Text lowTempText;

    [SerializeField]
    Text highTempText;

    [SerializeField]
    Text tempJitterText;

    /// <summary>
    /// Non-slider controls: whether the seed is fixed, the seed shown as text, and two dropdowns
    /// whose option indices are cast to enums.
    /// </summary>
    [SerializeField]
    Toggle fixedSeed;

    [SerializeField]
    InputField seedValue;

    [SerializeField]
    Dropdown windDirection;

    [SerializeField]
    Dropdown hemisphere;

    /// <summary>
    /// Runs each time the panel becomes active, and again from Reset, so the controls always show
    /// what the generator holds at that moment.
    /// </summary>
    void OnEnable()
    {
        fixedSeed.isOn = generator.useFixedSeed;
        seedValue.text = generator.seed.ToString();

        // Unity's Slider.value setter clamps to the slider's range and raises onValueChanged when
        // the value changes. If that event is bound to the matching Update method, this assignment
        // writes the clamped value back into the generator.
        jitterProbabilitySlider.value = generator.jitterProbability;
        minChunkSizeSlider.value = generator.chunkSizeMin;
        maxChunkSizeSlider.value = generator.chunkSizeMax;
        highriseProbSlider.value = generator.highRiseProbability;
        sinkProbSlider.value = generator.sinkProbability;
        landPercentSlider.value = generator.landPercentage;
        waterLevelSlider.value = generator.waterLevel;
        elevationMinSlider.value = generator.elevationMinimum;
        elevationMaxSlider.value = generator.elevationMaximum;
        erosionPercentSlider.value = generator.erosionPercentage;
        mapBorderXSlider.value = generator.mapBorderX;
        mapBorderZSlider.value = generator.mapBorderZ;
        regionBorderSlider.value = generator.regionBorder;
        regionCountSlider.value = generator.regionCount;
        startMoistureSlider.value = generator.startingMoisture;
        evaporationSlider.value = generator.evaporationFactor;
        precipitationSlider.value = generator.precipitationFactor;
        runoffSlider.value = generator.runoffFactor;
        seepageSlider.value = generator.seepageFactor;
        windStrengthSlider.value = generator.windStrength;
        riverPercentSlider.value = generator.riverPercentage;
        extraLakePercentSlider.value = generator.extraLakeProbability;
        lowTempSlider.value = generator.lowTemperature;
        highTempSlider.value = generator.highTemperature;
        tempJitterSlider.value = generator.temperatureJitter;

        fixedSeed.isOn = generator.useFixedSeed;
        seedValue.text = generator.seed.ToString();

        // Labels are refreshed once at the end, so they reflect the generator after any
        // write-backs raised by the assignments above.
        UpdateTexts();
    }

    /// <summary>
    /// Float settings such as this one are copied unchanged from the slider, and the labels are
    /// refreshed so they match the new value.
    /// </summary>
    public void UpdateJitter(float value)
    {
        generator.jitterProbability = value;
        UpdateTexts();
    }

    public void UpdateMinChunk(float value)
    {
        // The (int) cast truncates toward zero, so 2.7 becomes 2 and -1.5 becomes -1. With
        // whole-number sliders, the value is already integral.
        generator.chunkSizeMin = (int)value;
        UpdateTexts();
    }

    public void UpdateMaxChunk(float value)
    {
        generator.chunkSizeMax = (int)value;
        UpdateTexts();
    }

    public void UpdateHighRise(float value)
    {
        generator.highRiseProbability = value;
        UpdateTexts();
    }

    public void UpdateSink(float value)
    {
        generator.sinkProbability = value;
        UpdateTexts();
    }

    public void UpdateLandPercent(float value)
    {
        generator.landPercentage = (int)value;
        UpdateTexts();
    }

    public void UpdateWaterLevel(float value)
    {
        generator.waterLevel = (int)value;
        UpdateTexts();
    }

    public void UpdateElevationMinimum(float value)
    {
        // Minimum and maximum elevation are written independently of each other. Nothing here
        // keeps the minimum at or below the maximum, and the same holds for the chunk sizes and
        // the two temperatures.
        generator.elevationMinimum = (int)value;
        UpdateTexts();
    }

    public void UpdateElevationMaximum(float value)
    {
        generator.elevationMaximum = (int)value;
        UpdateTexts();
    }

    public void UpdateErosionPercentage(float value)
    {
        generator.erosionPercentage = (int)value;
        UpdateTexts();
    }

    public void UpdateMapBorderX(float value)
    {
        generator.mapBorderX = (int)value;
        UpdateTexts();
    }

    public void UpdateMapBorderZ(float value)
    {
        generator.mapBorderZ = (int)value;
        UpdateTexts();
    }

    public void UpdateRegionBorder(float value)
    {
        generator.regionBorder = (int)value;
        UpdateTexts();
    }

    public void UpdateRegionCount(float value)
    {
        generator.regionCount = (int)value;
        UpdateTexts();
    }

    public void UpdateStartingMoisture(float value)
    {
        generator.startingMoisture = value;
        UpdateTexts();
    }

    public void UpdateEvaporationFactor(float value)
    {
        generator.evaporationFactor = value;
        UpdateTexts();
    }

    public void UpdatePrecipitationFactor(float value)
    {
        generator.precipitationFactor = value;
        UpdateTexts();
    }

    public void UpdateRunoffFactor(float value)
    {
        generator.runoffFactor = value;
        UpdateTexts();
    }

    public void UpdateSeepageFactor(float value)
    {
        generator.seepageFactor = value;
        UpdateTexts();
    }

    public void UpdateWindStrength(float value)
    {
        generator.windStrength = value;
        UpdateTexts();
    }

    public void UpdateRiverPercentage(float value)
    {
        generator.riverPercentage = (int)value;
        UpdateTexts();
    }

    public void UpdateExtraLakeProbability(float value)
    {
        generator.extraLakeProbability = value;
        UpdateTexts();
    }

    public void UpdateLowTemperature(float value)
    {
        generator.lowTemperature = value;
        UpdateTexts();
    }

    public void UpdateHighTemperature(float value)
    {
        generator.highTemperature = value;
        UpdateTexts();
    }

    public void UpdateTemperatureJitter(float value)
    {
        generator.temperatureJitter = value;
        UpdateTexts();
    }

    /// <summary>
    /// Only the flag is stored here; the seed text is not read back into the generator by this
    /// method.
    /// </summary>
    public void UpdateFixedSeed(bool toggle)
    {
        generator.useFixedSeed = toggle;
        UpdateTexts();
    }

    /// <summary>
    /// Casts the dropdown's option index straight to HexDirection. This relies on the dropdown
    /// options being listed in the same order as the enum's underlying values, so index 0 maps to
    /// the member whose value is 0.
    /// </summary>
    public void UpdateWindDirection(int value)
    {
        generator.windDirection = (HexDirection)value;
        UpdateTexts();
    }

    /// <summary>
    /// The same index-to-enum cast as for wind direction, here into the generator's HemisphereMode.
    /// </summary>
    public void UpdateHemisphere(int value)
    {
        generator.hemisphere = (HexMapGenerator.HemisphereMode)value;
        UpdateTexts();
    }

    /// <summary>
    /// Called after every change, so it rebuilds all labels from the generator rather than only the
    /// one that changed.
    /// </summary>
    private void UpdateTexts()
    {
        // The format "0.0#" gives at least one and at most two decimals. For example, 4 shows as
        // "4.0", 0.25 as "0.25" and 0.1 as "0.1". The decimal separator follows the current
        // culture.
        jitterProbabilityText.text = generator.jitterProbability.ToString("0.0#");
        minChunkSizeText.text = generator.chunkSizeMin.ToString();
        maxChunkSizeText.text = generator.chunkSizeMax.ToString();
        highriseProbText.text = generator.highRiseProbability.ToString("0.0#");
        sinkProbText.text = generator.sinkProbability.ToString("0.0#");
        // Integer settings use the default ToString, for example -2 shows as "-2".
        landPercentText.text = generator.landPercentage.ToString();
        waterLevelText.text = generator.waterLevel.ToString();
        elevationMinText.text = generator.elevationMinimum.ToString();
        elevationMaxText.text = generator.elevationMaximum.ToString();
        erosionPercentText.text = generator.erosionPercentage.ToString();
        mapBorderXText.text = generator.mapBorderX.ToString();
        mapBorderZText.text = generator.mapBorderZ.ToString();
        regionBorderText.text = generator.regionBorder.ToString();
        regionCountText.text = generator.regionCount.ToString();
        startMoistureText.text = generator.startingMoisture.ToString("0.0#");
        evaporationText.text = generator.evaporationFactor.ToString("0.0#");
        precipitationText.text = generator.precipitationFactor.ToString("0.0#");
        runoffText.text = generator.runoffFactor.ToString("0.0#");
        seepageText.text = generator.seepageFactor.ToString("0.0#");
        windStrengthText.text = generator.windStrength.ToString("0.0#");
        riverPercentText.text = generator.riverPercentage.ToString();
        // Unlike the other float labels, this one uses the default ToString, so its number of
        // decimals is not capped by a format string.
        extraLakePercentText.text = generator.extraLakeProbability.ToString();
        lowTempText.text = generator.lowTemperature.ToString("0.0#");
        highTempText.text = generator.highTemperature.ToString("0.0#");
        tempJitterText.text = generator.temperatureJitter.ToString("0.0#");
        // Dropdown.value raises onValueChanged only when the value actually changes. If it is
        // bound to UpdateWindDirection, that handler calls this method again, but on the second
        // pass the value already matches, so no further event fires and the recursion stops.
        windDirection.value = (int)generator.windDirection;
        hemisphere.value = (int)generator.hemisphere;
    }

    /// <summary>
    /// Writes defaults into the generator first, and only then reruns OnEnable. Reversing that
    /// order would make the controls show the old values.
    /// </summary>
    public void Reset()
    {
        // With a fixed seed turned off and the seed set to 0, the seed field will display "0"
        // after OnEnable runs.
        generator.useFixedSeed = false;
        generator.seed = 0;
        generator.jitterProbability = 0.25f;
        generator.chunkSizeMin = 30;
        generator.chunkSizeMax = 100;
        generator.highRiseProbability = 0.25f;
        generator.sinkProbability = 0.2f;
        generator.landPercentage = 50;
        generator.waterLevel = 3;
        generator.elevationMinimum = -2;
        generator.elevationMaximum = 8;
        generator.erosionPercentage = 50;
        generator.mapBorderX = 5;
        generator.mapBorderZ = 5;
        generator.regionBorder = 5;
        generator.regionCount = 1;

        // Defaults for rain and humidity, as well as windiness and river generation
        generator.startingMoisture = 0.1f;
        // These factors are plain floats stored as given; any bounds they must respect are up to
        // the sliders and the generator.
        generator.evaporationFactor = 0.5f;
        generator.precipitationFactor = 0.25f;
        generator.runoffFactor = 0.25f;
        generator.seepageFactor = 0.125f;
        generator.windStrength = 4;
        // The wind direction and hemisphere have no controls refreshed by OnEnable directly;
        // UpdateTexts, which OnEnable calls at its end, moves the two dropdowns to match.
        generator.windDirection = HexDirection.NW;
        generator.riverPercentage = 10;
        generator.extraLakeProbability = 0.25f;
        generator.hemisphere = HexMapGenerator.HemisphereMode.Both;

        // With a low of 0 and a high of 1, the temperature labels read "0.0" and "1.0", and the
        // jitter reads "0.1".
        generator.lowTemperature = 0f;
        generator.highTemperature = 1f;
        generator.temperatureJitter = 0.1f;

        // Reuses the enable logic to push every default into the controls and labels in one pass.
        OnEnable();
    }

    /// <summary>
    /// Only hides the panel; the generator keeps every value it was given. The next activation runs
    /// OnEnable again, so the controls will then show whatever the generator holds at that time.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
    }
}
