/*
 * Defines serializable parameter data and two Unity components that tie a numeric value to a UI
 * Slider and a Text label. Parameter keeps one value field per kind, chosen by parameterType, and
 * a unit suffix whose enum position indexes the string array returned by GetSuffixes.
 * DropdownParameter and SliderParameter round-trip through JSON with Json.NET, and
 * TranslatedTermList picks display text by language code. SliderBlock keeps its value in a
 * SliderParameter and copies it into the Unity slider every frame. When
 * controlledByParameterManager is set, it also exchanges that value with ParametersManager under
 * parameterName. SliderBlockV2 owns its own min, max and value fields, pushes them to the slider
 * only when a property changes, and reads the slider back through its onValueChanged listener.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using I2.Loc;

using Newtonsoft.Json;

namespace LorreNix.Parameters
{
    [System.Serializable]
    public class Parameter
    {
        /// <summary>
        /// Names which of the value fields below is meant. The getters and setters do not consult
        /// it, so each one reads or writes its own field whatever the type is.
        /// </summary>
        public enum ParameterType
        {
            INT,
            FLOAT,
            BOOL,
            STRING,
            DROPDOWN,
            SLIDER
        }

        public string parameterID;
        /// <summary>
        /// Display name held per language and resolved through TranslatedTermList.GetTranslation.
        /// </summary>
        public TranslatedTermList parameterName;
        public Parameter.ParameterType parameterType;
        public int valueInt;
        public float valueFloat;
        public bool valueBool;
        public string valueString;
        public DropdownParameter valueDropdown;
        public SliderParameter valueSlider;

        /// <summary>
        /// Each member's position must match the string at the same index in GetSuffixes. A member
        /// added without a matching array entry makes GetSuffixe return an empty string for it.
        /// </summary>
        public enum Suffixe
        {
            NONE, // Aucun
            DISTANCE_M, // Distances en m
            DISTANCE_CM, // Distances en cm
            ANGLE_DEG, // Angles en °
            TEMPS_S, // Durée en s
            PERCENTAGE, // Pourcentage
            VITESSE_KM_H, // Vitesse en km/h
            VITESSE_M_S, // Vitesse en m/s
            POIDS_KG, // Poids en Kg
            UNITE_ARBITRAIRE
        }

        public Parameter.Suffixe parameterSuffixe;

        public int GetInt()
        {
            return this.valueInt;
        }

        public void SetInt(int value)
        {
            this.valueInt = value;
        }

        public float GetFloat()
        {
            return this.valueFloat;
        }

        public void SetFloat(float value)
        {
            this.valueFloat = value;
        }

        public bool GetBool()
        {
            return this.valueBool;
        }

        public void SetBool(bool value)
        {
            this.valueBool = value;
        }

        public string GetString()
        {
            return this.valueString;
        }

        public void SetString(string value)
        {
            this.valueString = value;
        }

        public DropdownParameter GetDropdown()
        {
            return this.valueDropdown;
        }

        public void SetDropdown(DropdownParameter value)
        {
            this.valueDropdown = value;
        }

        public SliderParameter GetSlider()
        {
            return this.valueSlider;
        }

        public void SetSlider(SliderParameter value)
        {
            this.valueSlider = value;
        }

        /// <summary>
        /// Builds a new ten-entry array on every call, in Suffixe order. NONE maps to a single
        /// space, not to an empty string.
        /// </summary>
        public static string[] GetSuffixes()
        {
            return new string[]
            {" ", "m", "cm", "°", "s", "%", "km∕h", "m∕s", "kg", "UA"};
        }

        /// <summary>
        /// Casts the enum to its ordinal and indexes GetSuffixes, so PERCENTAGE (ordinal 5) gives
        /// "%". An ordinal at or past the array length returns an empty string.
        /// </summary>
        public static string GetSuffixe(Parameter.Suffixe suffixe)
        {
            if ((int)suffixe < Parameter.GetSuffixes().Length)
            {
                return Parameter.GetSuffixes()[(int)suffixe];
            }
            return "";
        }

        /// <summary>
        /// Same lookup as the static overload, applied to this parameter's parameterSuffixe.
        /// </summary>
        public string GetSuffixe()
        {
            if ((int)this.parameterSuffixe < GetSuffixes().Length)
            {
                return Parameter.GetSuffixes()[(int)this.parameterSuffixe];
            }
            return "";
        }
    }

    [System.Serializable]
    public class DropdownParameter
    {
        public List<TranslatedTermList> dropdownElements = new List<TranslatedTermList>();

        public int value;


        /// <summary>
        /// Asks each element for its text in the given language. An element without that language
        /// contributes an empty string, so the array length always equals dropdownElements.Count
        /// and every index stays aligned with its element.
        /// </summary>
        public string[] GetDropdownOptions(string language)
        {
            string[] array = new string[this.dropdownElements.Count];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = this.dropdownElements[i].GetTranslation(language);
            }
            return array;
        }
        
        /// <summary>
        /// Serializes the whole object with Json.NET, including every element's translated terms.
        /// </summary>
        public string ToSerialiezedObject()
        {
            return JsonConvert.SerializeObject(this);
        }
        
        public static string ToSerialiezedObject(DropdownParameter dropdownParameter)
        {
            return JsonConvert.SerializeObject(dropdownParameter);
        }

        /// <summary>
        /// Any exception thrown by Json.NET, such as one caused by malformed JSON, is swallowed and
        /// returned as null. Callers must test the result for null rather than catch.
        /// </summary>
        public static DropdownParameter FromSerialiezedObject(string str)
        {
            try {
                return JsonConvert.DeserializeObject<DropdownParameter>(str);
            }
            catch (System.Exception) {
                return null;
            }
        }
    }

    [System.Serializable]
    public class SliderParameter
    {
        /// <summary>
        /// Bounds and current value, in parameter units. When DiscreteSteps is set, SliderBlock
        /// divides all three by Coefficient, so the Unity slider counts whole multiples of
        /// Coefficient.
        /// </summary>
        public float MinValue;

        public float MaxValue = 1;
        public float Value;

        public float Coefficient = 1;
        public bool DiscreteSteps;

        public string ToSerialiezedObject()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static string ToSerialiezedObject(SliderParameter sliderParameter)
        {
            return JsonConvert.SerializeObject(sliderParameter);
        }

        /// <summary>
        /// Like the dropdown version, this returns null instead of throwing when parsing fails.
        /// </summary>
        public static SliderParameter FromSerialiezedObject(string str)
        {
            try {
                return JsonConvert.DeserializeObject<SliderParameter>(str);
            }
            catch (System.Exception) {
                return null;
            }
        }
    }

    [System.Serializable]
    public class TranslatedTermList
    {
        public List<TranslatedTerm> translatedTerms = new List<TranslatedTerm>();


        /// <summary>
        /// Returns the translation of the first term whose language equals the argument exactly,
        /// using ordinal and case-sensitive comparison. If several terms share a language, only the
        /// first is used. With no match the result is an empty string.
        /// </summary>
        public string GetTranslation(string language)
        {
            TranslatedTerm translatedTerm;
            if ((translatedTerm = this.translatedTerms.Find((TranslatedTerm x) => x.language == language)) != null) return translatedTerm.translation;
            return "";
        }
    }

    [System.Serializable]
    public class TranslatedTerm
    {
        public string language;
        public string translation;
    }

    /// <summary>
    /// Start and Update also run in the editor, so the Unity slider and label follow
    /// sliderParameter while the scene is being edited.
    /// </summary>
    [ExecuteInEditMode]
    public class SliderBlock : MonoBehaviour
    {
        /// <summary>
        /// Hidden from the default inspector but still serialized. Code is expected to set these
        /// fields.
        /// </summary>
        [HideInInspector]
        public string parameterName = "";
        [HideInInspector]
        public bool controlledByParameterManager = false;

        public SliderParameter sliderParameter;

        /// <summary>
        /// GetText writes the preset's string and then appends CustomSuffixe after it.
        /// </summary>
        public Parameter.Suffixe suffixe;
        public string CustomSuffixe;

        public Slider Slider_AttachedSlider;
        public Text Text_AttachedText;

        /// <summary>
        /// Format string passed to float.ToString in GetText. An empty string gives the general
        /// format.
        /// </summary>
        public string format;

        [System.Serializable]
        public class UnityEventFloat : UnityEvent<float> { }
        public UnityEventFloat OnValueChanged;

        /// <summary>
        /// True only inside SetValue while the Unity slider is being assigned. SetSliderValue
        /// checks it so it raises no event during that window.
        /// </summary>
        private bool blockEventEmission;
        /// <summary>
        /// The last Value that Update reacted to. When it differs from sliderParameter.Value,
        /// Update raises OnValueChanged and refreshes the label.
        /// </summary>
        private float last_sliderValue = -1000;
        private float last_paramValue = -1000;


        void Start()
        {
            // When bound to the manager, the slider settings and suffix are taken from the
            // manager's parameter before anything else reads them.
            if (this.controlledByParameterManager && ParametersManager.Exists(parameterName))
            {
                this.sliderParameter = ParametersManager.GetParameter(parameterName).GetSlider();
                this.suffixe = ParametersManager.GetParameter(parameterName).parameterSuffixe;
            }

            // Setting last_sliderValue one below MinValue makes it differ from any in-range Value.
            // The direct Update call below therefore raises OnValueChanged and sets the label once
            // at start.
            this.last_sliderValue = this.sliderParameter.MinValue - 1;
            this.last_paramValue = this.sliderParameter.MinValue - 1;

            this.Update();

            this.Text_AttachedText.text = this.GetText();
        }

        /// <summary>
        /// Applies a value without raising OnValueChanged. Copying it into last_sliderValue keeps
        /// the next Update from reporting it as a change.
        /// </summary>
        public void SendStartValue(float value)
        {
            this.sliderParameter.Value = value;
            this.Slider_AttachedSlider.value = this.sliderParameter.DiscreteSteps ? value / this.sliderParameter.Coefficient : value;
            this.last_paramValue = this.sliderParameter.Value;
            this.last_sliderValue = this.sliderParameter.Value;
            this.Text_AttachedText.text = this.GetText();
        }

        // Update is called once per frame
        void Update()
        {
            // Catches changes written straight into sliderParameter.Value, for example by
            // SetPercentage, and then raises OnValueChanged once and refreshes the label.
            if (this.last_sliderValue != this.sliderParameter.Value)
            {
                this.last_sliderValue = this.sliderParameter.Value;
                OnValueChanged.Invoke(this.sliderParameter.Value);
                this.Text_AttachedText.text = this.GetText();
            }

            // Copies the range and value into the Unity slider every frame. With DiscreteSteps,
            // MinValue 0, MaxValue 2 and Coefficient 0.5 give a whole-number slider from 0 to 4,
            // and a Value of 1.5 shows as 3.
            this.Slider_AttachedSlider.wholeNumbers = this.sliderParameter.DiscreteSteps;
            this.Slider_AttachedSlider.minValue = this.sliderParameter.DiscreteSteps ? this.sliderParameter.MinValue / this.sliderParameter.Coefficient : this.sliderParameter.MinValue;
            this.Slider_AttachedSlider.maxValue = this.sliderParameter.DiscreteSteps ? this.sliderParameter.MaxValue / this.sliderParameter.Coefficient : this.sliderParameter.MaxValue;
            this.Slider_AttachedSlider.value = this.sliderParameter.DiscreteSteps ? this.sliderParameter.Value / this.sliderParameter.Coefficient : this.sliderParameter.Value;


            // While bound, the SliderParameter is written back to the manager every frame, so
            // changes made on this block reach the manager's parameter.
            if (this.controlledByParameterManager && ParametersManager.Exists(parameterName))
            {
                ParametersManager.SetParameter(parameterName, this.sliderParameter);
            }
        }

        /// <summary>
        /// Expects a value in Unity slider units. With DiscreteSteps it multiplies by Coefficient,
        /// so 3 with Coefficient 0.5 stores 1.5. Because last_sliderValue keeps the old value, the
        /// next Update also sees a mismatch, raises OnValueChanged and refreshes the label.
        /// </summary>
        public void SetSliderValue(float value)
        {
            float mutiplyValue = value * (this.sliderParameter.DiscreteSteps ? this.sliderParameter.Coefficient : 1);
            if (this.sliderParameter.Value != mutiplyValue)
            {
                this.last_sliderValue = this.sliderParameter.Value;
                this.sliderParameter.Value = mutiplyValue;
                
                // Skipped while SetValue is assigning the Unity slider, because SetValue raises
                // the event itself afterwards.
                if(!blockEventEmission)
                    this.OnValueChanged.Invoke(this.sliderParameter.Value);
                this.Text_AttachedText.text = this.GetText();
            }
        }

        /// <summary>
        /// With Value 12.5, format "F1" and DISTANCE_M, the result is "12.5 m". With NONE the
        /// preset is a space, so two spaces come before CustomSuffixe.
        /// </summary>
        public string GetText()
        {
            return this.GetValue().ToString(this.format) + " " + Parameter.GetSuffixe(this.suffixe) + this.CustomSuffixe;
        }

        #region SLIDER_VALUES
        public float GetValue()
        {
            return this.sliderParameter.Value;
        }

        public float GetMinValue()
        {
            return this.sliderParameter.MinValue;
        }

        public float GetMaxValue()
        {
            return this.sliderParameter.MaxValue;
        }


        /// <summary>
        /// The percentage accessors treat stored values as a 0 to 100 scale and expose them as
        /// fractions, so a MaxValue of 100 reads as 1.
        /// </summary>
        public float GetMinPercentageValue()
        {
            return this.sliderParameter.MinValue / 100;
        }

        public float GetMaxPercentageValue()
        {
            return this.sliderParameter.MaxValue / 100;
        }

        public float GetPercentage()
        {
            return this.sliderParameter.Value / 100;
        }


        public void SetValue(float value)
        {
            // The bounds are pushed first so the Unity slider clamps the new value against the
            // current range, not a stale one.
            this.Slider_AttachedSlider.minValue = this.sliderParameter.DiscreteSteps ? this.sliderParameter.MinValue / this.sliderParameter.Coefficient : this.sliderParameter.MinValue;
            this.Slider_AttachedSlider.maxValue = this.sliderParameter.DiscreteSteps ? this.sliderParameter.MaxValue / this.sliderParameter.Coefficient : this.sliderParameter.MaxValue;

            // Block event emission so the slider is not refreshed by its own value change.
            this.blockEventEmission = true;
            this.sliderParameter.Value = value;
            this.Slider_AttachedSlider.value = this.sliderParameter.DiscreteSteps ? value / this.sliderParameter.Coefficient : value;
            // Marking the value as already seen stops the next Update from raising OnValueChanged
            // again. The single explicit invoke below is the only notification.
            this.last_paramValue = this.sliderParameter.Value;
            this.last_sliderValue = this.sliderParameter.Value;
            this.blockEventEmission = false;

            this.OnValueChanged.Invoke(this.sliderParameter.Value);

            this.Text_AttachedText.text = this.GetText();
        }

        /// <summary>
        /// The bound setters and SetPercentage change only sliderParameter. The Unity slider picks
        /// them up on the next Update, and a change to Value also raises OnValueChanged there.
        /// </summary>
        public void SetMinValue(float value)
        {
            this.sliderParameter.MinValue = value;
        }

        public void SetMaxValue(float value)
        {
            this.sliderParameter.MaxValue = value;
        }

        public void SetMinPercentageValue(float value)
        {
            this.sliderParameter.MinValue = 100 * value;
        }

        public void SetMaxPercentageValue(float value)
        {
            this.sliderParameter.MaxValue = 100 * value;
        }

        /// <summary>
        /// Inverse of GetPercentage: 0.25 stores a Value of 25.
        /// </summary>
        public void SetPercentage(float value)
        {
            this.sliderParameter.Value = 100 * value;
        }
        #endregion
    }

    /// <summary>
    /// Unlike SliderBlock, nothing is polled each frame. Each property setter either reapplies the
    /// slider settings or only refreshes the label.
    /// </summary>
    public class SliderBlockV2 : MonoBehaviour
    {
        [Header("Slider settings")]

        [SerializeField]
        [Tooltip("The slider minimum value.")]
        protected float min = 0;
        [SerializeField]
        [Tooltip("The slider maximum value.")]
        protected float max = 100;
        [SerializeField]
        [Tooltip("The default value of the slider.")]
        protected float value = 50;
        [SerializeField]
        [Tooltip("(MANDATORY) The Unity slider this script depends on.")]
        protected Slider slider_AttachedSlider;
        [SerializeField]
        [Tooltip("Should the slider use discrete steps?")]
        protected bool useDiscreteSteps = true;
        [SerializeField]
        [Tooltip("Increase/Decrease the slider by discreteStep step.")]
        protected float discreteStep = 1f;
        [SerializeField]
        [Tooltip("The suffix preset to display after the value")]
        protected Parameter.Suffixe suffixe = Parameter.Suffixe.PERCENTAGE;
        [SerializeField]
        [Tooltip("The suffix to display after the value. If given, this will override suffixe value.")]
        protected string customSuffixe = "";
        [SerializeField]
        [Tooltip("(MANDATORY) The text used to display the value of the slider and its suffixe.")]
        protected Text text_AttachedText;
        [SerializeField]
        [Tooltip("The format of the slider value.")]
        protected string format = "F0";

        [System.Serializable]
        public class UnityEventFloat : UnityEvent<float> { }
        public UnityEventFloat OnValueChanged;
        /// <summary>
        /// Stays false until Awake finishes. Until then, setup in Awake and edit-time OnValidate
        /// passes do not raise OnValueChanged from OnAttachedSliderValueChanged.
        /// </summary>
        private bool allowEventEmission = false;

        /// <summary>
        /// Clamps to the current Min and Max and does nothing when the clamped value is unchanged,
        /// so with a range of 0 to 100, setting 150 stores 100. Its invoke does not check
        /// allowEventEmission.
        /// </summary>
        public float RawValue
        {
            get
            {
                return this.value;
            }

            set
            {
                float v = Mathf.Clamp(value, Min, Max);
                if (this.value == v)
                    return;
                this.value = v;
                ApplySliderParameters();
                // Listeners get the clamped value, so they never see one outside the range.
                OnValueChanged.Invoke(v);
            }
        }

        /// <summary>
        /// Computed from the Unity slider's current value through MapAttachedSliderValueToValue, so
        /// it reflects any rounding the whole-number slider applied.
        /// </summary>
        public float Value => MapAttachedSliderValueToValue(slider_AttachedSlider.value);

        /// <summary>
        /// Changing a bound does not clamp the value field here. ApplySliderParameters pushes the
        /// new range, and any value change the slider reports comes back through
        /// OnAttachedSliderValueChanged.
        /// </summary>
        public float Min
        {
            get
            {
                return this.min;
            }
            set
            {
                this.min = value;
                ApplySliderParameters();
            }
        }

        public float Max
        {
            get
            {
                return this.max;
            }
            set
            {
                this.max = value;
                ApplySliderParameters();
            }
        }

        /// <summary>
        /// Suffix and format changes affect only the label, so these setters call
        /// RefreshValueDisplay rather than ApplySliderParameters.
        /// </summary>
        public Parameter.Suffixe Suffixe
        {
            get
            {
                return this.suffixe;
            }

            set
            {
                this.suffixe = value;
                RefreshValueDisplay();
            }
        }

        public string CustomSuffixe
        {
            get
            {
                return this.customSuffixe;
            }

            set
            {
                this.customSuffixe = value;
                RefreshValueDisplay();
            }
        }

        public string Format
        {
            get
            {
                return this.format;
            }

            set
            {
                this.format = value;
                RefreshValueDisplay();
            }
        }

        /// <summary>
        /// These settings change how values map to slider units, so the bounds and the value are
        /// all recomputed.
        /// </summary>
        public bool UseDiscreteSteps
        {
            get
            {
                return this.useDiscreteSteps;
            }

            set
            {
                this.useDiscreteSteps = value;
                ApplySliderParameters();
            }
        }

        public float DiscreteStep
        {
            get
            {
                return this.discreteStep;
            }

            set
            {
                this.discreteStep = value;
                ApplySliderParameters();
            }
        }


        /// <summary>
        /// The listener is added before ApplySliderParameters, so slider changes caused by applying
        /// the settings flow back into value and the label. Event emission is enabled only after
        /// that.
        /// </summary>
        public void Awake()
        {
            CheckIsFilledCorrectly();

            // Listen for value changes
            slider_AttachedSlider.onValueChanged.AddListener(OnAttachedSliderValueChanged);

            // Apply settings to the slider
            ApplySliderParameters();
            
            allowEventEmission = true;
        }

        /// <summary>
        /// Throws ArgumentNullException when either reference is missing. Awake lets it propagate,
        /// while OnValidate catches it and logs a warning.
        /// </summary>
        public virtual void CheckIsFilledCorrectly()
        {
            if (slider_AttachedSlider == null)
            {
                throw new System.ArgumentNullException();
            }

            if (text_AttachedText == null)
            {
                throw new System.ArgumentNullException();
            }
        }

        /// <summary>
        /// Runs on every Unity slider change and on every RefreshValueDisplay. It maps the slider
        /// value back, rewrites the label as the value in Format followed by GetFinalSuffixe (42.7
        /// with "F0" and PERCENTAGE gives "43 %"), and raises OnValueChanged only when the value
        /// changed after Awake.
        /// </summary>
        protected virtual void OnAttachedSliderValueChanged(float attachedSliderValue)
        {
            float valueBeforeRefresh = this.value;
            // Update private value and display
            this.value = MapAttachedSliderValueToValue(attachedSliderValue);

            if (text_AttachedText.text != null)
                text_AttachedText.text = $"{ this.value.ToString(Format) }{ GetFinalSuffixe() }";
            if(valueBeforeRefresh != this.value && allowEventEmission)
                OnValueChanged.Invoke(this.value);
        }

        /// <summary>
        /// Reuses the slider-change handler with the slider's current value, which also re-derives
        /// value from the slider.
        /// </summary>
        protected virtual void RefreshValueDisplay()
        {
            OnAttachedSliderValueChanged(slider_AttachedSlider.value);
        }

        protected virtual string GetFinalSuffixe()
        {
            // A non-empty customSuffixe wins and is used exactly as given, with no space added.
            // The presets carry their own leading space.
            if (this.customSuffixe.Length > 0)
            {
                return this.customSuffixe;
            }
            switch (this.suffixe)
            {
                case Parameter.Suffixe.NONE:
                    return "";
                case Parameter.Suffixe.DISTANCE_M:
                    return " m";
                case Parameter.Suffixe.DISTANCE_CM:
                    return " cm";
                case Parameter.Suffixe.ANGLE_DEG:
                    return " °";
                case Parameter.Suffixe.TEMPS_S:
                    return " s";
                case Parameter.Suffixe.PERCENTAGE:
                    return " %";
                case Parameter.Suffixe.VITESSE_KM_H:
                    return " km/h";
                case Parameter.Suffixe.VITESSE_M_S:
                    return " m/s";
                case Parameter.Suffixe.POIDS_KG:
                    return " kg";
                case Parameter.Suffixe.UNITE_ARBITRAIRE:
                    // Follows the I2 Localization current language: " UA" for the code "fr", " AU"
                    // for every other code.
                    if (LocalizationManager.CurrentLanguageCode == "fr")
                        return " UA";
                    else
                        return " AU";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Reverses normalization of the slider value by multiplying it by a step. This is because Unity sliders can't use floats as values.
        /// </summary>
        /// <param name="attachedSliderValue">The value of the Unity slider</param>
        /// <returns></returns>
        protected virtual float MapAttachedSliderValueToValue(float attachedSliderValue)
        {
            // With a DiscreteStep of 0.5, a slider value of 3 maps to 1.5.
            if (UseDiscreteSteps)
                return attachedSliderValue * DiscreteStep;
            else
                return attachedSliderValue;
        }

        /// <summary>
        /// Inverse of the mapping above: with a step of 0.5, the value 1.5 becomes slider value 3.
        /// Values between steps give fractions that a whole-number slider rounds.
        /// </summary>
        protected virtual float MapValueToAttachedSliderValue(float sliderValue)
        {
            if (UseDiscreteSteps)
                return sliderValue / DiscreteStep;
            else
                return sliderValue;
        }

        /// <summary>
        /// Apply settings to the slider by updating its properties: min and max values, values, and the use of discrete steps
        /// </summary>
        protected virtual void ApplySliderParameters()
        {
            // Min and max are set before the value so it is clamped against the new range, and
            // wholeNumbers is set last. Any assignment can raise the slider's onValueChanged,
            // which after Awake comes back through OnAttachedSliderValueChanged.
            float newUnityMinValue = MapValueToAttachedSliderValue(this.min);
            float newUnityMaxValue = MapValueToAttachedSliderValue(this.max);
            float newUnityValue = MapValueToAttachedSliderValue(this.value);
            bool newUnityDiscreteSteps = this.useDiscreteSteps;

            slider_AttachedSlider.minValue = newUnityMinValue;
            slider_AttachedSlider.maxValue = newUnityMaxValue;
            slider_AttachedSlider.value = newUnityValue;
            slider_AttachedSlider.wholeNumbers = newUnityDiscreteSteps;

            // Called even when no slider event fired, so the label always shows the current
            // settings.
            RefreshValueDisplay();
        }

        /// <summary>
        /// Editor callback for inspector edits. Exceptions, such as those from missing references,
        /// become a warning on the object instead of an error.
        /// </summary>
        private void OnValidate()
        {
            try
            {
                CheckIsFilledCorrectly();
                ApplySliderParameters();
            }
            catch (System.Exception)
            {
                Debug.LogWarning($"{this.gameObject.name} is not correctly filled.", this.gameObject);
            }
        }
    }
}
