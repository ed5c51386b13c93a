/*
 * Two-handle range slider that also runs in edit mode. Both Unity sliders work in 0..1, while
 * minValue and maxValue lie between minBound and maxBound, and gap is a minimum spacing in bound
 * units. Start wires clamping listeners that keep the handles at least one gap apart and raise
 * OnValueChanged with both values. Each frame, Update puts the handles back at the stored values,
 * refreshes the localised label when the term or language changes, and writes the value texts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.Events;


[ExecuteAlways]
public class MinMaxSlider : MonoBehaviour
{
    [Serializable]
    public class UnityEventFloat : UnityEvent<float, float> { }

    /// <summary>
    /// Receives (minValue, maxValue) in bound units after each handle change.
    /// </summary>
    public UnityEventFloat OnValueChanged;

    public float maxBound = 1;

    [Header("Values")]
    public string labelTerm;

    public float minValue = 0.33f;
    public float maxValue = 0.67f;

    public float minBound = 0;

    public bool discretise = false;
    public float step = 0.1f; // only valid when discretise is true
    /// <summary>
    /// Minimum spacing in bound units: with bounds 0..360 and a gap of 30, the handles stay 30 /
    /// 360 ≈ 0.083 apart in slider units.
    /// </summary>
    public float gap = 0.1f;

    [Range(0, 3)]
    public int decimals = 2;
    public string suffixe = "";

    [Header("Scene objects")]
    public Slider slider_min;
    public Slider slider_max;
    public Text text_label;
    public Text text_valueMin;
    public Text text_valueMax;

    public void Start()
    {
        Slider[] sliders = GetComponentsInChildren<Slider>();
        // Handles left unassigned fall back to the first two child sliders, in the order
        // GetComponentsInChildren returns them.
        if (!slider_min && sliders.Length >= 1) slider_min = sliders[0];
        if (!slider_max && sliders.Length >= 2) slider_max = sliders[1];

        Text[] texts = GetComponentsInChildren<Text>();
        if (!text_label && texts.Length >= 1) text_label = texts[0];

        SetSlider(slider_min, (value) =>
        {
            float _gap = Mathf.InverseLerp(0, maxBound - minBound, gap);

            // The min handle stops one gap below the top and pushes the max handle up when it
            // comes within a gap. With gap 0.1, dragging min to 0.95 leaves it at 0.9 and moves a
            // max of 0.5 to 1.0.
            slider_min.value = Mathf.Clamp(value, 0f, 1f - _gap);

            minValue = Mathf.Lerp(minBound, maxBound, slider_min.value);

            if (slider_min.value + _gap > slider_max.value)
            {
                slider_max.value = slider_min.value + _gap;
                maxValue = Mathf.Lerp(minBound, maxBound, slider_max.value);
            }

            OnValueChanged.Invoke(minValue, maxValue);
        });


        SetSlider(slider_max, (value) =>
        {
			float _gap = Mathf.InverseLerp(0, maxBound - minBound, gap);

			// The max handle follows the min rule in reverse: it stays at least one gap above 0
			// and pulls min down when it comes within a gap.
			slider_max.value = Mathf.Clamp(value, 0 + _gap, 1f);

			maxValue = Mathf.Lerp(minBound, maxBound, slider_max.value);

			if (slider_max.value - _gap < slider_min.value)
			{
				slider_min.value = slider_max.value - _gap;
				minValue = Mathf.Lerp(minBound, maxBound, slider_min.value);
			}

			OnValueChanged.Invoke(minValue, maxValue);
        }); 

        
    }
    /// <summary>
    /// The handles are set from the stored values every frame, after rounding when discretise is
    /// on.
    /// </summary>
    public void Update()
    {
        slider_min.normalizedValue = Mathf.InverseLerp(minBound, maxBound, GetDiscretizeValue(minValue));
        slider_max.normalizedValue = Mathf.InverseLerp(minBound, maxBound, GetDiscretizeValue(maxValue));
        // An empty term is looked up again every frame; a missing translation falls back to the
        // term itself.
        if (labelTerm != _previousTerm || _previousLanguage != LocalizationManager.CurrentLanguage || string.IsNullOrEmpty(_previousTerm))
        {
            _previousTerm = labelTerm;
            _previousLanguage = LocalizationManager.CurrentLanguage;
            _translatedTerm = LocalizationManager.GetTranslation(labelTerm);
            if (string.IsNullOrEmpty(_translatedTerm)) _translatedTerm = labelTerm;
            if (text_label)
                text_label.text = _translatedTerm;
        }
        
        // decimals picks the fixed-point format, so a value of 2 shows 0.333 as "0.33".
        if (text_valueMin) text_valueMin.text = minValue.ToString("F" + decimals) + suffixe;

		if (text_valueMax) text_valueMax.text = maxValue.ToString("F" + decimals) + suffixe;
        
    }

    private string _previousTerm = "";
    private string _previousLanguage = "";
    private string _translatedTerm = "";

    /// <summary>
    /// Rounds to the nearest multiple of step: with step 0.1, 0.337 becomes 0.3. Only the handle
    /// position is rounded; minValue, maxValue and the texts keep the exact values.
    /// </summary>
    private float GetDiscretizeValue(float value)
    {
        if (!discretise) return value;
        return step * Mathf.Round(value / step);
    }

    /// <summary>
    /// Forces a continuous 0..1 range so Lerp and InverseLerp map handle values to bounds. Clearing
    /// earlier listeners makes repeated calls replace the callback instead of adding another.
    /// </summary>
    private void SetSlider(Slider slider, Action<float> callback)
    {
        slider.minValue = 0;
        slider.maxValue = 1;
        slider.wholeNumbers = false;

        slider.onValueChanged.RemoveAllListeners();
        slider.onValueChanged.AddListener((value) =>
        {
            callback(value);
        });
    }

    /// <summary>
    /// Registers the min handle's clamping listener again, with the same rule Start installs.
    /// </summary>
    public void SetMinSliderValue(float value)
    {
       SetSlider(slider_min, (sliderValue) =>
       {
           float _gap = Mathf.InverseLerp(0, maxBound - minBound, gap);

           slider_min.value = Mathf.Clamp(sliderValue, 0f, 1f - _gap);

           minValue = Mathf.Lerp(minBound, maxBound, slider_min.value);

           if (slider_min.value + _gap > slider_max.value)
           {
               slider_max.value = slider_min.value + _gap;
               maxValue = Mathf.Lerp(minBound, maxBound, slider_max.value);
           }

           OnValueChanged.Invoke(minValue, maxValue);
       });
    }

    /// <summary>
    /// Registers the max handle's clamping listener again, with the same rule Start installs.
    /// </summary>
    public void SetMaxSliderValue(float value)
    {
        SetSlider(slider_max, (sliderValue) =>
        {
            float _gap = Mathf.InverseLerp(0, maxBound - minBound, gap);

            slider_max.value = Mathf.Clamp(sliderValue, 0 + _gap, 1f);

            maxValue = Mathf.Lerp(minBound, maxBound, slider_max.value);

            if (slider_max.value - _gap < slider_min.value)
            {
                slider_min.value = slider_max.value - _gap;
                minValue = Mathf.Lerp(minBound, maxBound, slider_min.value);
            }

            OnValueChanged.Invoke(minValue, maxValue);
        });
    }
}
