/*
 * Checks the parameter store and the slider and dropdown types: unknown ids give defaults, slider
 * and dropdown values survive JSON, and the scene's slider block turns positions into shown
 * values. Each test first rebuilds what it reads, with ControlsExample.Build or Scene.Start, since
 * the stores it queries are static.
 */
using System.Collections.Generic;
using LorreNix.Parameters;
using Xunit;

/// <summary>
/// The rules of the parameters that the controls library rests on.
/// </summary>
public class ParametersTests
{
    [Fact]
    public void UnknownIdsGiveDefaultsAndSettersIgnoreThem()
    {
        // Registers the example parameters, among them Volume, which the second half relies on.
        ControlsExample.Build();
        Assert.Equal(0, ParametersManager.GetParameter_Int("Missing"));
        Assert.Equal(0f, ParametersManager.GetParameter_Float("Missing"));
        Assert.False(ParametersManager.GetParameter_Bool("Missing"));
        Assert.Null(ParametersManager.GetParameter_String("Missing"));
        Assert.Null(ParametersManager.GetParameter_Slider("Missing"));
        Assert.Null(ParametersManager.GetParameter_Dropdown("Missing"));
        // Setting an unknown id adds nothing to the store.
        ParametersManager.SetParameter("Missing", 3);
        Assert.False(ParametersManager.Exists("Missing"));

        // One id holds a value per kind: the string write leaves the int at 3 and the slider at
        // its value of 40.
        ParametersManager.SetParameter("Volume", 3);
        ParametersManager.SetParameter("Volume", "loud");
        Assert.Equal(3, ParametersManager.GetParameter_Int("Volume"));
        Assert.Equal("loud", (string)ParametersManager.GetParameter<string>("Volume"));
        Assert.Equal(40, ParametersManager.GetParameter_Slider("Volume").Value);
    }

    [Fact]
    public void SliderAndDropdownParametersRoundTripThroughJsonAndMalformedJsonGivesNull()
    {
        var slider = new SliderParameter { MinValue = 1, MaxValue = 9, Value = 4.5f, Coefficient = 0.5f, DiscreteSteps = true };
        SliderParameter sliderBack = SliderParameter.FromSerialiezedObject(slider.ToSerialiezedObject());
        Assert.Equal((1f, 9f, 4.5f, 0.5f, true), (sliderBack.MinValue, sliderBack.MaxValue, sliderBack.Value, sliderBack.Coefficient, sliderBack.DiscreteSteps));

        var dropdown = new DropdownParameter { value = 1 };
        dropdown.dropdownElements.Add(new TranslatedTermList { translatedTerms = new List<TranslatedTerm> { new TranslatedTerm { language = "English", translation = "Hard" } } });
        DropdownParameter dropdownBack = DropdownParameter.FromSerialiezedObject(DropdownParameter.ToSerialiezedObject(dropdown));
        Assert.Equal(1, dropdownBack.value);
        Assert.Equal(new[] { "Hard" }, dropdownBack.GetDropdownOptions("English"));
        // A language with no translation gives an empty string for each element rather than
        // dropping it.
        Assert.Equal(new[] { "" }, dropdownBack.GetDropdownOptions("French"));

        // Truncated JSON, and an array where an object is expected, both give null.
        Assert.Null(SliderParameter.FromSerialiezedObject("{\"Value\": "));
        Assert.Null(DropdownParameter.FromSerialiezedObject("[1, 2]"));
    }

    [Fact]
    public void SuffixesComeFromThePresetOrTheCustomText()
    {
        Assert.Equal("%", Parameter.GetSuffixe(Parameter.Suffixe.PERCENTAGE));
        // A value outside the enum gives an empty suffix.
        Assert.Equal("", Parameter.GetSuffixe((Parameter.Suffixe)42));

        Scene.Start();
        SliderBlockV2 speed = Scene.Get<SliderBlockV2>("Canvas/Speed");
        speed.Suffixe = Parameter.Suffixe.UNITE_ARBITRAIRE;
        Assert.Contains("Text  \"50 AU\"", Scene.Show("Canvas/Speed"));
        // Once set, the custom text replaces the preset suffix.
        speed.CustomSuffixe = " pts";
        Assert.Contains("Text  \"50 pts\"", Scene.Show("Canvas/Speed"));
    }

    [Fact]
    public void SliderBlockV2ClampsAndMovesInDiscreteSteps()
    {
        Scene.Start();
        SliderBlockV2 speed = Scene.Get<SliderBlockV2>("Canvas/Speed");
        speed.DiscreteStep = 5;
        // Position 7.4 lands on 7, and with a step of 5 shows 7 × 5 = 35; the 2..20 range thus
        // spans 10 to 100.
        Scene.Do("slide Canvas/Speed/Slider 7.4");
        Assert.Contains("Slider  slider 7 [2..20]", Scene.Show("Canvas/Speed"));
        Assert.Contains("Text  \"35 %\"", Scene.Show("Canvas/Speed"));
        Assert.Equal(35, speed.Value);

        // 500 clamps to 100, which the sequence receives as 240 degrees per second, the same as
        // 150 percent in RuleTests.
        speed.RawValue = 500;
        Assert.Equal(100, speed.RawValue);
        Assert.Contains("Text  \"100 %\"", Scene.Show("Canvas/Speed"));
        Assert.Equal(240, GameManager.Instance.Sequence.Speed);
    }
}
