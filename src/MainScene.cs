/*
 * Builds the application's whole scene in code. Five roots are created inactive, and the manager,
 * UI and research components are added to them. Their controls are wired to manager methods
 * through persistent listeners, and private serialized fields are filled by reflection through
 * Set. Only four roots are then activated; the Prefabs root never is, so the movement and pause
 * card templates under it serve only as objects for UIManager's CardPrefab and PausePrefab fields.
 * The platform connects last, so its OnInitialization event fires only once the roots are active.
 * Child, Set and AddMinMaxSlider are public and are reused by ControlsExample.
 */
using System;
using System.Reflection;
using LorreNix.Parameters;
using Solvira.Research;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// The start. It stands where the Unity scene and its prefabs would be: it builds them with the
/// real classes under inactive roots, sets their serialized fields and persistent calls as the
/// scene holds them, activates them, connects the patient platform to the parameters file given as
/// first argument (none: no platform) and hands standard input and output to the player.
/// </summary>
public static class MainScene
{
    public static void Main(string[] args)
    {
        Build(args.Length > 0 ? args[0] : null);
        Player.Run(Console.In, Console.Out);
    }

    public static void Build(string parametersFile)
    {
        // Clears any previous scene together with the platform and device-settings state, so Build
        // can run more than once.
        Engine.Reset();
        // Managers and MotionPersonna are plain objects; Canvas, Research and Prefabs carry a
        // RectTransform as UI roots.
        GameObject managers = Root("Managers", false);
        GameObject figure = Root("MotionPersonna", false);
        GameObject canvas = Root("Canvas", true);
        GameObject research = Root("Research", true);
        GameObject prefabs = Root("Prefabs", true);

        GameManager game = managers.AddComponent<GameManager>();
        managers.AddComponent<Chrono>();
        UIManager ui = managers.AddComponent<UIManager>();
        managers.AddComponent<MovementSelector>();
        managers.AddComponent<MotionParsing>();
        figure.AddComponent<MotionPersonna>();

        // Amplitude runs from 1 to 10 starting at 5 in degrees, and Speed runs from 10 to 100
        // starting at 50 in percent; each change calls the named GameManager method.
        SliderBlockV2 amplitude = AddSliderBlock(canvas, "Amplitude", 1, 10, 5, Parameter.Suffixe.ANGLE_DEG, game, "SetSequenceAmplitude");
        SliderBlockV2 speed = AddSliderBlock(canvas, "Speed", 10, 100, 50, Parameter.Suffixe.PERCENTAGE, game, "SetSequenceSpeed");
        GameObject movements = Child(canvas, "Movements");
        // Each button passes its own name as a string argument to MovementButtonPressed, so one
        // handler serves all seven.
        foreach (string movement in new[] { "Linear", "Sinusoid", "Ellipsoid", "Arc", "Spiral", "Lemniscate", "Random" })
        {
            AddButton(movements, movement, ui, "MovementButtonPressed", movement);
        }
        Set(game, "amplitudeSlider", amplitude);
        Set(game, "speedSlider", speed);
        // The AddPause button reuses MovementButtonPressed with "Pause" and is also stored in
        // UIManager.
        Set(ui, "PauseIntanciateButton", AddButton(canvas, "AddPause", ui, "MovementButtonPressed", "Pause"));
        Set(ui, "StartButton", AddButton(canvas, "Start", game, "StartSequence"));
        AddButton(canvas, "Pause", game, "PauseSequence");
        AddButton(canvas, "Skip", game, "SkipCurrentMovement");
        AddButton(canvas, "Clear", game, "ClearAllMovement");
        AddButton(canvas, "Quit", game, "QuitApp");
        Set(ui, "LoopDurationDisplay", Child(canvas, "LoopDuration", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        Set(game, "SessionDurationDisplay", Child(canvas, "SessionDuration", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        Set(game, "BottomInfos", Child(canvas, "BottomInfos", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        Set(ui, "CardAdderTransform", Child(Child(canvas, "Cards"), "CardAdder").transform);
        // The default movement duration equals the starting value of the card's Duration slider,
        // 60, and the two angles match the card Range slider's initial 0 and 180.
        Set(game, "defaultPauseDuration", 60f);
        Set(game, "defaultMovementDuration", 60f);
        Set(game, "defaultMovementStartingAngle", 0f);
        Set(game, "defaultMovementEndingAngle", 180f);

        ExternalDeviceSynchronisation synchronisation = research.AddComponent<ExternalDeviceSynchronisation>();
        synchronisation.Verbose = true;
        // The interface object is deactivated before the Research root is activated, so its
        // dropdown and impulse button stay inactive when the root comes on.
        synchronisation.Interface = Child(research, "Interface");
        synchronisation.Interface.SetActive(false);
        synchronisation.AudioDeviceDropdown = Child(synchronisation.Interface, "AudioDevice", typeof(Dropdown)).GetComponent<Dropdown>();
        AddButton(synchronisation.Interface, "SendImpulse", synchronisation, "SendAudioImpulse");

        Set(ui, "CardPrefab", CardPrefab(prefabs));
        Set(ui, "PausePrefab", PausePrefab(prefabs));

        foreach (GameObject root in new[] { managers, figure, canvas, research })
        {
            root.SetActive(true);
        }
        if (parametersFile != null)
        {
            PatientManager.Communication.Connect(parametersFile);
        }
    }

    /// <summary>
    /// The parts that movement and pause cards share; the card's own fields are set by the caller.
    /// </summary>
    private static Card CardBase(GameObject prefabs, string name, out GameObject card)
    {
        // The card's root object carries an Image, and every part below is a child of it.
        card = Child(prefabs, name, typeof(Image));
        Card script = card.AddComponent<Card>();
        Child(card, "MovementName", typeof(TextMeshProUGUI));
        // A mid grey: 185 of 255 in each channel.
        Child(card, "Inside", typeof(Image)).GetComponent<Image>().color = new Color(185 / 255f, 185 / 255f, 185 / 255f);
        Child(card, "GreyedOverlay", typeof(Image)).SetActive(false);
        Child(card, "FillRectangle", typeof(Image)).GetComponent<Image>().fillAmount = 0;
        // Looks up the FillRectangle just created by name and stores its Image in the FillCircle
        // field.
        Set(script, "FillCircle", card.transform.FindDeepChild("FillRectangle").GetComponent<Image>());

        Button cross = AddButton(card, "Cross", script, "DeleteCard");
        cross.gameObject.AddComponent<Image>().color = new Color(0.4716f, 0.2783f, 0.2736f);
        // The cross's hover calls pass null, so Listen registers its feedback methods with no
        // argument.
        Hover(cross.gameObject, script, "CrossButtonHoverFeedback", "CrossButtonOutFeedback", null);
        foreach (string arrowName in new[] { "LeftArrow", "RightArrow" })
        {
            GameObject arrow = Child(card, arrowName, typeof(Button));
            // The left arrow sits 50 units left of the card's centre and the right arrow 50 units
            // right.
            arrow.transform.localPosition = new Vector3(arrowName == "LeftArrow" ? -50 : 50, 0, 0);
            // The arrow object itself is the argument, so Move and the hover methods receive the
            // arrow that fired.
            arrow.GetComponent<Button>().onClick.AddPersistentListener(script, "Move", arrow);
            Hover(arrow, script, "ArrowHoverFeedback", "ArrowOutFeedback", arrow);
            Set(script, arrowName == "LeftArrow" ? "_leftArrow" : "_rightArrow", arrow);
        }
        return script;
    }

    private static GameObject CardPrefab(GameObject prefabs)
    {
        Card script = CardBase(prefabs, "Card", out GameObject card);
        // The sketcher draws into the preview's line renderer and uses the preview's RectTransform
        // as its Canvas; the cast holds because Child always adds a RectTransform.
        MovementSketcher sketcher = card.AddComponent<MovementSketcher>();
        GameObject preview = Child(card, "MovementPreview", typeof(UILineRenderer));
        Set(sketcher, "ShapeLineRenderer", preview.GetComponent<UILineRenderer>());
        Set(sketcher, "Canvas", (RectTransform)preview.transform);

        // Duration runs from 10 to 300 starting at 60, with a seconds suffix; the card keeps the
        // block's GameObject, not the component.
        Set(script, "DurationSlider", AddSliderBlock(card, "Duration", 10, 300, 60, Parameter.Suffixe.TEMPS_S, script, "SetDuration").gameObject);

        // Range spans 0 to 360 with values 0 and 180, so AddMinMaxSlider places the handles at 0
        // and 0.5 of the track; the gap is 36, with no decimals.
        MinMaxSlider range = AddMinMaxSlider(card, "Range", 0, 360, 0, 180, 36, 0, "°");
        range.OnValueChanged.AddPersistentListener(script, "SetRange");
        Set(script, "RangeSlider", range.gameObject);

        GameObject direction = Child(card, "Direction");
        foreach (bool forward in new[] { true, false })
        {
            // The bool is boxed as an argument; false is not null, so Listen still passes it and
            // Backward calls SetMovementForward with false.
            Button button = AddButton(direction, forward ? "Forward" : "Backward", script, "SetMovementForward", forward);
            Child(button.gameObject, "Icon", typeof(Image));
            Set(script, forward ? "ForwardButton" : "BackwardButton", button);
        }
        Set(script, "PositiveTilt", AddButton(card, "PositiveTilt", script, "Tilt", 45));
        Set(script, "NegativeTilt", AddButton(card, "NegativeTilt", script, "Tilt", -45));
        // Only normalColor is set; the other ColorBlock members keep their default values.
        Set(script, "SelectedColors", new ColorBlock { normalColor = new Color(0.2f, 0.6f, 1f) });
        Set(script, "DeselectedColors", new ColorBlock { normalColor = Color.white });
        return card;
    }

    private static GameObject PausePrefab(GameObject prefabs)
    {
        Card script = CardBase(prefabs, "Pause", out GameObject card);
        // Marks this template as a pause rather than a movement card.
        Set(script, "type", MovementType.PAUSE);
        // The minutes and seconds fields start with these texts, accept typed digits only, and
        // report to the card when editing ends.
        Set(script, "inputFieldMinutes", AddInputField(card, "Minutes", "1min", script, "SetPauseMinutesThroughtInput"));
        Set(script, "inputFieldSeconds", AddInputField(card, "Seconds", "0s", script, "SetPauseSecondsThroughtInput"));
        Set(script, "totalDisplayed", Child(card, "Total", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        Child(card, "PauseDuration", typeof(TextMeshProUGUI));
        return card;
    }

    private static GameObject Root(string name, bool isUserInterface)
    {
        GameObject root = isUserInterface ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // Roots start inactive, so components added later wait for the explicit SetActive(true) in
        // Build before they receive Awake.
        root.SetActive(false);
        return root;
    }

    /// <summary>
    /// A UI object under parent, with these components.
    /// </summary>
    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        // Every child gets a RectTransform, even one that is not a UI element.
        GameObject child = new GameObject(name, typeof(RectTransform));
        child.transform.SetParent(parent.transform);
        foreach (Type component in components)
        {
            child.AddComponent(component);
        }
        return child;
    }

    private static Button AddButton(GameObject parent, string name, UnityEngine.Object target, string method, object argument = null)
    {
        Button button = Child(parent, name, typeof(Button)).GetComponent<Button>();
        Listen(button.onClick, target, method, argument);
        return button;
    }

    private static void Hover(GameObject target, Card card, string enter, string exit, GameObject argument)
    {
        EventTrigger trigger = target.AddComponent<EventTrigger>();
        Listen(trigger.pointerEnter, card, enter, argument);
        Listen(trigger.pointerExit, card, exit, argument);
    }

    private static void Listen(UnityEventBase unityEvent, UnityEngine.Object target, string method, object argument)
    {
        // A null argument selects the no-argument persistent call; any other value, including
        // false or 0, is stored with the call.
        if (argument == null)
            unityEvent.AddPersistentListener(target, method);
        else
            unityEvent.AddPersistentListener(target, method, argument);
    }

    private static SliderBlockV2 AddSliderBlock(GameObject parent, string name, float min, float max, float value, Parameter.Suffixe suffixe, UnityEngine.Object target, string method)
    {
        GameObject block = Child(parent, name);
        // The range, start value, a step of 1, the suffix and the attached Slider and Text are all
        // written through Set as serialized fields.
        SliderBlockV2 slider = block.AddComponent<SliderBlockV2>();
        Set(slider, "min", min);
        Set(slider, "max", max);
        Set(slider, "value", value);
        Set(slider, "discreteStep", 1f);
        Set(slider, "suffixe", suffixe);
        Set(slider, "slider_AttachedSlider", Child(block, "Slider", typeof(Slider)).GetComponent<Slider>());
        Set(slider, "text_AttachedText", Child(block, "Text", typeof(Text)).GetComponent<Text>());
        slider.OnValueChanged.AddPersistentListener(target, method);
        return slider;
    }

    /// <summary>
    /// A MinMaxSlider labelled "Range", with its Min and Max sliders already at the values' places,
    /// as the editor leaves them.
    /// </summary>
    public static MinMaxSlider AddMinMaxSlider(GameObject parent, string name, float minBound, float maxBound, float minValue, float maxValue, float gap, int decimals, string suffixe)
    {
        MinMaxSlider range = Child(parent, name, typeof(MinMaxSlider)).GetComponent<MinMaxSlider>();
        range.minBound = minBound;
        range.maxBound = maxBound;
        range.minValue = minValue;
        range.maxValue = maxValue;
        range.gap = gap;
        range.decimals = decimals;
        range.suffixe = suffixe;
        range.labelTerm = "Range";
        range.slider_min = Child(range.gameObject, "Min", typeof(Slider)).GetComponent<Slider>();
        range.slider_max = Child(range.gameObject, "Max", typeof(Slider)).GetComponent<Slider>();
        // InverseLerp turns each value into a fraction of the bounds: with bounds 0 and 10, the
        // values 2 and 6 give 0.2 and 0.6.
        range.slider_min.value = Mathf.InverseLerp(minBound, maxBound, minValue);
        range.slider_max.value = Mathf.InverseLerp(minBound, maxBound, maxValue);
        range.text_label = Child(range.gameObject, "Label", typeof(Text)).GetComponent<Text>();
        range.text_valueMin = Child(range.gameObject, "MinValue", typeof(Text)).GetComponent<Text>();
        range.text_valueMax = Child(range.gameObject, "MaxValue", typeof(Text)).GetComponent<Text>();
        return range;
    }

    private static TMP_InputField AddInputField(GameObject parent, string name, string text, Card card, string method)
    {
        TMP_InputField field = Child(parent, name, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
        field.text = text;
        field.inputValidator = new TMP_DigitValidator();
        field.onEndEdit.AddPersistentListener(card, method);
        return field;
    }

    /// <summary>
    /// Sets a serialized field as the scene file would, whatever its access.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        // Walks from the runtime type up through its base types, because GetField with NonPublic
        // does not return private fields declared in a base class; the most derived match wins.
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }
        // A name found on no type in the chain throws, naming the runtime type and the field.
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
