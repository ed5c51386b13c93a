/*
 * Drives one movement card in a sequence UI. It holds the card's type, id and pause length, passes
 * edits from its sliders, fields and buttons to GameManager under the card's id, and refreshes
 * previews through UIManager. InitCard is the loading path: it sets the type, then the id, then
 * duration, range, rotation and direction. The setters that report to GameManager send the id, so
 * the id must be set before them. Pause cards keep their length in pauseDuration and show it split
 * into a minutes field with a "min" suffix and a seconds field with an "s" suffix, which SetType
 * parses back. Arrow buttons move the card among its siblings and animate on hover.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Solvira;

public class Card : MonoBehaviour
{
    [SerializeField]
    private MovementType type;

    [SerializeField]
    private GameObject DurationSlider;
    [SerializeField]
    private GameObject RangeSlider;
    [SerializeField]
    private Image FillCircle;

    [SerializeField]
    private TMP_InputField inputFieldMinutes;
    [SerializeField]
    private TMP_InputField inputFieldSeconds;
    [SerializeField]
    private TextMeshProUGUI totalDisplayed;

    [SerializeField]
    private GameObject _leftArrow;
    [SerializeField]
    private GameObject _rightArrow;

    public GameObject LeftArrow { get { return _leftArrow; } }
    public GameObject RightArrow { get { return _rightArrow; } }

    [SerializeField]
    private Button ForwardButton;
    [SerializeField]
    private Button BackwardButton;
    [SerializeField]
    private bool DebugDirection;

    [SerializeField]
    private float DebugRotation;

    [SerializeField]
    private Button PositiveTilt;
    [SerializeField]
    private Button NegativeTilt;

    [SerializeField]
    private ColorBlock SelectedColors;
    [SerializeField]
    private ColorBlock DeselectedColors;

    /// <summary>
    /// -1 marks an unset id; SetId accepts only the first value and warns on later calls.
    /// </summary>
    [SerializeField]
    private int id = -1;
    /// <summary>
    /// When false, UpdateArrows disables both arrows on this card, and neighbouring cards disable
    /// the arrow that points at this one.
    /// </summary>
    private bool isMovable = true;
    private GameObject _cross;
    /// <summary>
    /// Pause length in seconds; only PAUSE cards write it.
    /// </summary>
    private float pauseDuration = 0f;

    /// <summary>
    /// Overwritten one frame after Start with the arrows' current local positions, which are the
    /// rest points of the hover animations.
    /// </summary>
    [SerializeField]
    private Vector3 startPositionL;
    [SerializeField]
    private Vector3 startPositionR;
    
    private void Start()
    {
        // Example: a default of 95 s shows "35s" and "1min", since 95 % 60 = 35 and (95 - 35) / 60
        // = 1.
        if (type == MovementType.PAUSE)
        {
            pauseDuration = GameManager.Instance.DefaultPauseDuration;
            inputFieldSeconds.text = (pauseDuration % 60).ToString() + "s";
            inputFieldMinutes.text = (((pauseDuration - pauseDuration % 60) / 60)).ToString() + "min";
            totalDisplayed.text = "Total " + inputFieldMinutes.text + " " + inputFieldSeconds.text;
            DisplayTotalTime(false);
        }

        OnIndexChange.AddListener(() => {
            UpdateArrows();
        });
        // Invoked once here so the arrows match the initial sibling index before any move.
        OnIndexChange.Invoke();

        _cross = transform.FindDeepChild("Cross").gameObject;

        StartCoroutine(CoroutineUtility.WaitForFrame(1, () => {
            startPositionL = _leftArrow.transform.localPosition;
            startPositionR = _rightArrow.transform.localPosition;

            // The hover offset is 2% of each arrow's x and keeps its sign, so an arrow at x = -150
            // slides by -3 and one at 150 by +3.
            movementL = new Vector3(startPositionL.x * 0.02f, 0, 0);
            movementR = new Vector3(startPositionR.x * 0.02f, 0, 0);
        }));
    }

    public void SetId(int i)
    {
        if (id == -1)
        {
            id = i;
        }
        else
        {
            Debug.LogWarning("Card id can be set only once.");
        }
    }

    public int GetId()
    {
        return id;
    }

    public void SetType(MovementType t)
    {
        type = t;

        // Only ARC and PAUSE cards keep the range slider visible.
        if(type != MovementType.ARC && type != MovementType.PAUSE)
        {
            RangeSlider.SetActive(false);
        }

        if (type == MovementType.PAUSE)
        {
            // Reads the fields back by dropping the 3-character "min" and 1-character "s"
            // suffixes: "1min" and "35s" give 1 * 60 + 35 = 95. float.Parse throws if what remains
            // is not a number.
            pauseDuration = float.Parse(inputFieldMinutes.text.Substring(0, inputFieldMinutes.text.Length - 3)) * 60 + float.Parse(inputFieldSeconds.text.Substring(0, inputFieldSeconds.text.Length - 1));
        }
    }

    public void SetMovable(bool value)
    {
        isMovable = value;
    }
    public bool IsMovable()
    {
        return isMovable;
    }
    public MovementType GetMovementType()
    {
        return type;
    }

    public void InitCard(int id, Movement m)
    {
        // SetType runs first so the type checks below see the loaded type; SetId must come before
        // SetDuration, SetRange and SetMovementForward because they send the id to GameManager.
        SetType(m.type);
        SetId(id);

        DebugRotation = m.rotationAngle;

        // A negative duration leaves the current duration in place.
        if(m.duration >= 0)
        {
            if (type == MovementType.PAUSE)
            {
                // Start also writes the default pause into the same fields, so the loaded value is
                // applied a frame later through CoroutineUtility.WaitForFrame to land after it.
                StartCoroutine(CoroutineUtility.WaitForFrame(1, () => { SetPauseDuration((int)m.duration); }));
            }
            else
            {
                SetDuration(m.duration);
            }
            
        }
        // A rotation of -1 means none to apply; pause cards are never rotated.
        if (m.rotationAngle != -1 && m.type != MovementType.PAUSE)
        {
            UIManager.Instance.RotateMovementPreview(this.gameObject, (int)m.rotationAngle);
        }
        if(m.type == MovementType.ARC)
        {
            ChangeRangeValue(m.startingAngle, m.endingAngle);
        }

        // Only these three types keep the direction buttons. Other non-pause types hide the object
        // that holds ForwardButton, and pause cards leave it as it is.
        if(m.type == MovementType.ELLIPSOID || m.type == MovementType.LEMNISCATE || m.type == MovementType.SPIRAL)
        {
            SetMovementForward(m.forward);
        }
        else if (m.type != MovementType.PAUSE)
        {
            ForwardButton.transform.parent.gameObject.SetActive(false);
        }

        DebugDirection = m.forward;

        // Ellipsoid cards also hide both tilt buttons.
        if (m.type == MovementType.ELLIPSOID)
        {
            PositiveTilt.gameObject.SetActive(false);
            NegativeTilt.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the range slider from two angles in degrees and then reports them through SetRange.
    /// Nothing happens unless both angles are non-negative. Each angle maps to 0..1 over 0..360,
    /// and the slider's gap is divided by its bounds span. The max handle is then clamped before
    /// the min handle, as in MinMaxSlider, so the two handles stay at least one gap apart.
    /// </summary>
    private void ChangeRangeValue(float startingAngle, float endingAngle)
    {
        if (startingAngle >= 0 && endingAngle >= 0)
        {
            float slider_min = Mathf.InverseLerp(0, 360, startingAngle);
            float slider_max = Mathf.InverseLerp(0, 360, endingAngle);

            Debug.Log("Changing range");

            float minBound = RangeSlider.GetComponent<MinMaxSlider>().minBound;
            float maxBound = RangeSlider.GetComponent<MinMaxSlider>().maxBound;
            float _gap = Mathf.InverseLerp(0, maxBound - minBound, RangeSlider.GetComponent<MinMaxSlider>().gap);

            // The min handle is set unclamped first so the max check below compares against it.
            RangeSlider.GetComponent<MinMaxSlider>().slider_min.value = slider_min;

            Slider _slider_max = RangeSlider.GetComponent<MinMaxSlider>().slider_max;
            Slider _slider_min = RangeSlider.GetComponent<MinMaxSlider>().slider_min;


            // Example with bounds 0..1 and gap 0.1: 90° and 100° give 0.25 and 0.278. The max
            // check pulls min down to 0.178, min is then set back to 0.25, and that pushes max up
            // to 0.35.
            _slider_max.value = Mathf.Clamp(slider_max, 0 + _gap, 1f);

            RangeSlider.GetComponent<MinMaxSlider>().maxValue = Mathf.Lerp(minBound, maxBound, _slider_max.value);

            if (_slider_max.value - _gap < _slider_min.value)
            {
                _slider_min.value = _slider_max.value - _gap;

                RangeSlider.GetComponent<MinMaxSlider>().minValue = Mathf.Lerp(minBound, maxBound, _slider_min.value);
            }

            _slider_min.value = Mathf.Clamp(slider_min, 0f, 1f - _gap);

            RangeSlider.GetComponent<MinMaxSlider>().minValue = Mathf.Lerp(minBound, maxBound, _slider_min.value);

            if (_slider_min.value + _gap > _slider_max.value)
            {
                _slider_max.value = _slider_min.value + _gap;

                RangeSlider.GetComponent<MinMaxSlider>().maxValue = Mathf.Lerp(minBound, maxBound, _slider_max.value);
            }

            // The listeners get the clamped values in the slider's own units.
            RangeSlider.GetComponent<MinMaxSlider>().OnValueChanged.Invoke(RangeSlider.GetComponent<MinMaxSlider>().minValue, RangeSlider.GetComponent<MinMaxSlider>().maxValue);
            SetRange(startingAngle, endingAngle);

        }
    }
    /// <summary>
    /// Ignored on non-pause cards. Rewrites both fields and the total label, stores the length in
    /// GameManager under this card's id, and then has the loop duration recomputed with the new
    /// value.
    /// </summary>
    public void SetPauseDuration(int duration)
    {
        if (type == MovementType.PAUSE)
        {
            pauseDuration = duration;
            inputFieldSeconds.text = (pauseDuration % 60).ToString() + "s";
            inputFieldMinutes.text = (((pauseDuration - pauseDuration % 60) / 60)).ToString() + "min";
            GameManager.Instance.SetCardDuration(this.gameObject.GetComponent<Card>().GetId(), pauseDuration);
            totalDisplayed.text = "Total " + inputFieldMinutes.text + " " + inputFieldSeconds.text;
            GameManager.Instance.UpdateLoopDuration();
        }
    }
    public float GetPauseDuration()
    {
        return pauseDuration;
    }

    /// <summary>
    /// An empty minutes field keeps only the seconds. A "min" suffix left in the field is ignored;
    /// int.Parse throws on other text that is not numeric.
    /// </summary>
    public void SetPauseMinutesThroughtInput(string duration)
    {
        if (type == MovementType.PAUSE)
        {
            if (string.IsNullOrEmpty(duration))
            {
                SetPauseDuration((int)(pauseDuration % 60));
                return;
            }
            // With 95 s stored, entering "3" gives 35 + 3 * 60 = 215 s.
            SetPauseDuration((int)(pauseDuration % 60) + int.Parse(duration.Replace("min", "")) * 60);
        }
    }

    /// <summary>
    /// An empty seconds field keeps only the whole minutes. Under a minute the input replaces the
    /// pause; otherwise it is added to the whole minutes. An "s" suffix left in the field is ignored.
    /// </summary>
    public void SetPauseSecondsThroughtInput(string duration)
    {
        if (type == MovementType.PAUSE)
        {
            if (string.IsNullOrEmpty(duration))
            {
                SetPauseDuration((int)(pauseDuration - (pauseDuration % 60)));
            }
            else
            {
                if (pauseDuration < 60)
                {
                    // Values of 60 or more carry into the minutes because SetPauseDuration splits
                    // the total again: with 45 s stored, entering "90" gives 1min 30s.
                    SetPauseDuration(int.Parse(duration.Replace("s", "")));
                }
                else
                {

                    // With 95 s stored, entering "20" keeps the whole minute (60) and adds 20,
                    // giving 80 s.
                    SetPauseDuration((int)(pauseDuration - (pauseDuration % 60)) + int.Parse(duration.Replace("s", "")));
                }
            }
        }
    }

    /// <summary>
    /// Sets each arrow from this card's sibling index and its neighbours' isMovable; Start
    /// subscribes it to OnIndexChange.
    /// </summary>
    public void UpdateArrows()
    {
        if (isMovable)
        {
            var index = transform.GetSiblingIndex();
            if (index == 0)
            {
                // The first sibling cannot move left, so its left arrow is hidden rather than
                // disabled.
                _leftArrow.SetActive(false);
            }
            else if (!UIManager.Instance.GetCardOnLeftOf(this.gameObject).GetComponent<Card>().isMovable)
            {
                // A neighbour that cannot move keeps this arrow visible but not clickable.
                _leftArrow.GetComponent<Button>().interactable = false;
            }
            else
            {
                _leftArrow.SetActive(true);
                _leftArrow.GetComponent<Button>().interactable = true;
            }

            // The card at index childCount - 2 counts as the last one: with five children under
            // the parent, the card at index 3 hides its right arrow.
            if (index == transform.parent.childCount - 2)
            {
                _rightArrow.SetActive(false);
            }
            else if (UIManager.Instance.GetCardOnRightOf(this.gameObject).GetComponent<Card>() != null && !UIManager.Instance.GetCardOnRightOf(this.gameObject).GetComponent<Card>().isMovable)
            {
                // The right neighbour may have no Card component, so that is checked for null
                // before isMovable is read.
                _rightArrow.GetComponent<Button>().interactable = false;
            }
            else
            {
                _rightArrow.SetActive(true);
                _rightArrow.GetComponent<Button>().interactable = true;
            }
        }
        else
        {
            // A card that cannot move keeps its arrows visible but disables both.
            _leftArrow.GetComponent<Button>().interactable = false;
            _rightArrow.GetComponent<Button>().interactable = false;
        }

    }

    /// <summary>
    /// StopAllCoroutines cancels a running hover or out animation on this card before the new one
    /// starts. After a 0.1 s delay the arrow grows and slides outward over 0.2 s. Vector3.Lerp
    /// clamps t, so with delta * 2 the scale reaches 1.05 halfway through and then holds while the
    /// slide continues.
    /// </summary>
    public void ArrowHoverFeedback(GameObject arrow)
    {
        StopAllCoroutines();
        StartCoroutine(CoroutineUtility.WaitForSeconds(0.1f, () => {

            StartCoroutine(CoroutineUtility.Animation(0.2f, (float delta) => {
                arrow.transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(1.05f, 1.05f, 1.05f), delta * 2);
                
                // Arrows are told apart by instance id; an unknown object is still scaled, but its
                // position is left alone and an error is logged.
                if(arrow.GetInstanceID() == _leftArrow.GetInstanceID())
                {
                    arrow.transform.localPosition = Vector3.Lerp(startPositionL, startPositionL + movementL, delta);
                }
                else if(arrow.GetInstanceID() == _rightArrow.GetInstanceID())
                {
                    arrow.transform.localPosition = Vector3.Lerp(startPositionR, startPositionR + movementR, delta);
                }
                else
                {
                    Debug.LogError("Couldn't get arrow placement");
                }
            }));
        }));
    }

    /// <summary>
    /// Reverses the hover animation over 0.15 s, shrinking back to unit scale and sliding to the
    /// start position; an unknown object logs a warning.
    /// </summary>
    public void ArrowOutFeedback(GameObject arrow)
    {
        StopAllCoroutines();
        StartCoroutine(CoroutineUtility.WaitForSeconds(0.1f, () => {

            StartCoroutine(CoroutineUtility.Animation(0.15f, (float delta) => {
                arrow.transform.localScale = Vector3.Lerp(new Vector3(1.05f, 1.05f, 1.05f), Vector3.one, delta*2);

                if (arrow.GetInstanceID() == _leftArrow.GetInstanceID())
                {
                    arrow.transform.localPosition = Vector3.Lerp(startPositionL + movementL, startPositionL, delta);
                }
                else if (arrow.GetInstanceID() == _rightArrow.GetInstanceID())
                {
                    arrow.transform.localPosition = Vector3.Lerp(startPositionR + movementR, startPositionR, delta);
                }
                else
                {
                    Debug.LogWarning("Couldn't get arrow placement");
                }
            }));
        }));
    }

    /// <summary>
    /// Hover offsets, set one frame after Start to 2% of each arrow's start x.
    /// </summary>
    Vector3 movementL;
    Vector3 movementR;

    public void CrossButtonHoverFeedback()
    {
        _cross.GetComponent<Image>().color = SolviraColor.Red;
        _cross.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
    }

    public void CrossButtonOutFeedback()
    {
        // Returns the cross to its fixed resting colour and unit scale.
        _cross.GetComponent<Image>().color = new Color(0.4716f, 0.2783f, 0.2736f);
        _cross.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Start adds UpdateArrows as a listener and raises the event once.
    /// </summary>
    public UnityEngine.Events.UnityEvent OnIndexChange;

    /// <summary>
    /// Shows the pause counting down: with 95 s and a movement time of 12.4 s, 82.6 s remain and
    /// are shown as "22s" and "1min". Only the fields change; pauseDuration is kept, and
    /// ResetPauseTime shows the full length again.
    /// </summary>
    internal void UpdateRemainingTime()
    {
        var remainingTime = pauseDuration - Chrono.Instance.CurrentMovementTime;
        inputFieldSeconds.text = ((int)(remainingTime % 60)).ToString() + "s";
        inputFieldMinutes.text = ((int)((remainingTime - remainingTime % 60) / 60)).ToString() + "min";
    }

    public void DisplayTotalTime(bool value)
    {
        totalDisplayed.gameObject.SetActive(value);
    }

    /// <summary>
    /// True makes both pause fields read-only; false makes them editable again.
    /// </summary>
    internal void LockInputs(bool value)
    {
        if (value)
        {
            inputFieldSeconds.interactable = false;
            inputFieldMinutes.interactable = false;
        }
        else
        {
            inputFieldSeconds.interactable = true;
            inputFieldMinutes.interactable = true;
        }

    }

    public void ResetPauseTime()
    {
        inputFieldSeconds.text = ((int)(pauseDuration % 60)).ToString() + "s";
        inputFieldMinutes.text = ((int)((pauseDuration - pauseDuration % 60) / 60)).ToString() + "min";
    }

    // UI Calling

    public void DeleteCard()
    {
        GameManager.Instance.RemoveMovement(this.gameObject);
    }

    /// <summary>
    /// The arrow is matched by instance id; GameManager does the reordering.
    /// </summary>
    public void Move(GameObject arrow)
    {
        if (arrow.GetInstanceID() == _leftArrow.GetInstanceID())
        {
            GameManager.Instance.MoveCardLeft(this.gameObject);
        }
        else if (arrow.GetInstanceID() == _rightArrow.GetInstanceID())
        {
            GameManager.Instance.MoveCardRight(this.gameObject);
        }
        else
        {
            Debug.LogWarning("Couldn't get arrow placement");
        }
    }

    /// <summary>
    /// Pause cards ignore tilts; other cards record the angle and pass it to GameManager for this
    /// card.
    /// </summary>
    public void Tilt(int tiltAngle)
    {
        if (type != MovementType.PAUSE)
        {
            DebugRotation = tiltAngle;
            GameManager.Instance.TiltMovementAxis(this.gameObject, tiltAngle);
        }
    }

    /// <summary>
    /// Sends the duration under this card's id, moves the duration slider to match, and then has
    /// the loop duration recomputed.
    /// </summary>
    public void SetDuration(float value)
    {
        GameManager.Instance.SetCardDuration(id, value);
        DurationSlider.GetComponent<LorreNix.Parameters.SliderBlockV2>().RawValue = value;
        GameManager.Instance.UpdateLoopDuration();
    }

    /// <summary>
    /// Stores both angles under this card's id and then redraws the movement preview.
    /// </summary>
    public void SetRange(float min, float max)
    {

        Debug.Log($"min :{min} max :{max}");

        GameManager.Instance.SetCardStartingAngle(id, min);
        GameManager.Instance.SetCardEndingAngle(id, max);
        UIManager.Instance.UpdateMovementPreview();
    }
    /// <summary>
    /// Swaps the selected and deselected colours between the two buttons and inverts their icon
    /// colours, records the direction in GameManager, and for spirals mirrors the preview on x when
    /// forward is chosen.
    /// </summary>
    public void SetMovementForward(bool value)
    {
        if (value)
        {
            ForwardButton.colors = SelectedColors;
            ForwardButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;

            BackwardButton.colors = DeselectedColors;
            BackwardButton.transform.GetChild(0).GetComponent<Image>().color = Color.black;
        }
        else
        {
            ForwardButton.colors = DeselectedColors;
            ForwardButton.transform.GetChild(0).GetComponent<Image>().color = Color.black;

            BackwardButton.colors = SelectedColors;
            BackwardButton.transform.GetChild(0).GetComponent<Image>().color = Color.white;
        }

        GameManager.Instance.SetMovementDirection(id, value);

        if (type == MovementType.SPIRAL)
        {
            if (value)
            {
                transform.FindDeepChild("MovementPreview").transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                transform.FindDeepChild("MovementPreview").transform.localScale = new Vector3(1, 1, 1);
            }

        }
        DebugDirection = value;
    }
}
