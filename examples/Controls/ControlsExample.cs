/*
 * Builds a demonstration set of controls in code and then hands console input and output to
 * Player.Run. Everything is created under one root that stays inactive until the last step of
 * Build, so no component on it receives Awake or OnEnable before its fields, listeners and the
 * parameters it reads are in place. The ParametersManager gets two parameters whose IDs the
 * SliderBlock and DropdownBlock name. UIEnabler collects the interactive parts, and a Switch
 * button flips its Interactable flag. Build resets the engine first, so calling it again replaces
 * the previous scene.
 */
using System;
using System.Collections.Generic;
using LorreNix.Parameters;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The controls library's example: a small scene that uses each control the way a caller would,
/// run by the player on standard input and output.
/// </summary>
public static class ControlsExample
{
    public static void Main()
    {
        Build();
        Player.Run(Console.In, Console.Out);
    }

    public static void Build()
    {
        Engine.Reset();
        GameObject controls = new GameObject("Controls", typeof(RectTransform));
        controls.SetActive(false);

        ParametersManager manager = MainScene.Child(controls, "Parameters", typeof(ParametersManager)).GetComponent<ParametersManager>();
        // Volume spans 0 to 100 and starts at 40, shown as a percentage.
        manager.parameters.Add(new Parameter
        {
            parameterID = "Volume",
            parameterType = Parameter.ParameterType.SLIDER,
            parameterSuffixe = Parameter.Suffixe.PERCENTAGE,
            valueSlider = new SliderParameter { MinValue = 0, MaxValue = 100, Value = 40, Coefficient = 5, DiscreteSteps = true }
        });
        // Each dropdown element is a term in English and French built by Term.
        manager.parameters.Add(new Parameter
        {
            parameterID = "Level",
            parameterType = Parameter.ParameterType.DROPDOWN,
            valueDropdown = new DropdownParameter { dropdownElements = { Term("Easy", "Facile"), Term("Hard", "Difficile") } }
        });

        SliderBlock volume = MainScene.Child(controls, "Volume", typeof(SliderBlock)).GetComponent<SliderBlock>();
        volume.controlledByParameterManager = true;
        volume.parameterName = "Volume";
        volume.format = "F0";
        volume.Slider_AttachedSlider = MainScene.Child(volume.gameObject, "Slider", typeof(Slider)).GetComponent<Slider>();
        // A persistent call that names the method, as a scene file stores it, rather than a
        // runtime listener.
        volume.Slider_AttachedSlider.onValueChanged.AddPersistentListener(volume, "SetSliderValue");
        volume.Text_AttachedText = MainScene.Child(volume.gameObject, "Text", typeof(Text)).GetComponent<Text>();

        DropdownBlock level = MainScene.Child(controls, "Level", typeof(DropdownBlock)).GetComponent<DropdownBlock>();
        level.controlledByParameterManager = true;
        level.parameterName = "Level";
        level.Dropdown_AttachedDropdown = MainScene.Child(level.gameObject, "Dropdown", typeof(Dropdown)).GetComponent<Dropdown>();

        // Bounds 0 to 10 with values 2 and 6 put the two handles at 0.2 and 0.6 of the track; the
        // gap is 1, with one decimal and the suffix " m".
        MinMaxSlider range = MainScene.AddMinMaxSlider(controls, "Range", 0, 10, 2, 6, 1, 1, " m");

        UIEnabler enabler = controls.AddComponent<UIEnabler>();
        enabler.selectables.AddRange(new Selectable[] { volume.Slider_AttachedSlider, level.Dropdown_AttachedDropdown, range.slider_min, range.slider_max });
        enabler.fillImages.Add(MainScene.Child(controls, "Fill", typeof(Image)).GetComponent<Image>());
        enabler.texts.AddRange(new[] { volume.Text_AttachedText, range.text_label });
        // A runtime listener: each click inverts whatever Interactable value the enabler has at
        // that moment.
        MainScene.Child(controls, "Switch", typeof(Button)).GetComponent<Button>().onClick.AddListener(() => enabler.Interactable = !enabler.Interactable);

        DropdownSample sample = MainScene.Child(controls, "Sample", typeof(DropdownSample)).GetComponent<DropdownSample>();
        MainScene.Set(sample, "dropdownWithoutPlaceholder", Dropdown(sample.gameObject, "WithoutPlaceholder", 0));
        // -1 leaves this dropdown with nothing chosen; Dropdown explains why this value survives
        // the clamp.
        MainScene.Set(sample, "dropdownWithPlaceholder", Dropdown(sample.gameObject, "WithPlaceholder", -1));
        MainScene.Set(sample, "text", MainScene.Child(sample.gameObject, "Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        MainScene.Child(sample.gameObject, "Button", typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(sample, "OnButtonClick");

        MainScene.Child(controls, "Digits", typeof(TMP_InputField)).GetComponent<TMP_InputField>().inputValidator = new TMP_DigitValidator();
        MainScene.Child(controls, "Phone", typeof(TMP_InputField)).GetComponent<TMP_InputField>().inputValidator = new TMP_PhoneNumberValidator();

        controls.SetActive(true);
    }

    private static TranslatedTermList Term(string english, string french)
    {
        return new TranslatedTermList
        {
            translatedTerms = new List<TranslatedTerm>
            {
                new TranslatedTerm { language = "English", translation = english },
                new TranslatedTerm { language = "French", translation = french }
            }
        };
    }

    private static TMP_Dropdown Dropdown(GameObject parent, string name, int value)
    {
        TMP_Dropdown dropdown = MainScene.Child(parent, name, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
        foreach (string option in new[] { "Red", "Green", "Blue" })
        {
            dropdown.options.Add(new TMP_Dropdown.OptionData(option));
        }
        // The value is set after the options are added because the stub's setter clamps to -1
        // through Count-1. With three options, 0 stays 0, but with no options it would become -1.
        dropdown.value = value;
        return dropdown;
    }
}
