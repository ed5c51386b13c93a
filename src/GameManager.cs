/*
 * Drives the exercise session as a scene-wide singleton. When patient communication initialises,
 * its listener reads session duration, amplitude, speed and a saved movement sequence into fields,
 * and the next Update applies them to the sliders and rebuilds one card per movement. Each frame
 * Update then refreshes the remaining-time display, quits once a finite session has run out,
 * records the peak angular speed of MotionPersonna, and moves the Sequence to its next movement
 * when the Chrono movement time passes the current duration or a skip is requested. The public
 * methods called from the cards keep Sequence, the UIManager cards and the stored "sequence"
 * parameter in step through shared card ids.
 */
using System.Collections.Generic;
using UnityEngine;
using Solvira;
using TMPro;
using System;
using LorreNix.Parameters;
using Newtonsoft.Json;

public class GameManager : MonoBehaviour
{
    #region Attributes
    [SerializeField] private float defaultMovementDuration;
    [SerializeField] private float defaultMovementStartingAngle;
    [SerializeField] private float defaultMovementEndingAngle;
    private float _lemniscateDistance = -1;
    [SerializeField] public List<string> debug_movementsInSequence = new List<string>();
    private bool loopSequence = true;
    [SerializeField] private bool isTheGamePaused;
    /// <summary>
    /// Set and consumed within one Update: it asks the block further down to call
    /// PlayNextInSequence.
    /// </summary>
    private bool launchNextExercice = false;
    private bool needToLaunchNext = false;
    /// <summary>
    /// When set, resuming a pause restarts the current movement from its beginning instead of only
    /// resuming the chrono.
    /// </summary>
    private bool motionPositionGotReset = false;
    /// <summary>
    /// Set by ClearAllMovement so that the next StartSequence starts a fresh run rather than
    /// resuming an old pause.
    /// </summary>
    private bool _movementCleared = false;
    private bool sessionOver = false;

    /// <summary>
    /// Hand-off flag from the communication listener to Update, which applies the loaded values
    /// once and clears it.
    /// </summary>
    private bool sequenceReadyToBeLoaded = false;

    [SerializeField] private TextMeshProUGUI BottomInfos;
    [SerializeField] private TextMeshProUGUI SessionDurationDisplay;

    [SerializeField] public float motionPersonnaSpeed;
    [SerializeField] private float defaultPauseDuration;

    /// <summary>
    /// Slider percentage, replaced in Start by the midpoint of the speed slider; MedianSpeed
    /// returns it only after conversion to a speed value.
    /// </summary>
    private float _medianSpeed = 85f;
    private float _maxAmplitude = 10f;
    [SerializeField] private SliderBlockV2 amplitudeSlider;
    [SerializeField] private SliderBlockV2 speedSlider;

    private Sequence _sequence;
    /// <summary>
    /// Static next id for cards and their Sequence entries; Start sets it to 0 and each
    /// AddMovementToSequence call takes the current value and increments it.
    /// </summary>
    private static int _cardIndex;

    private Quaternion lastMotionOrientationQuaternion = Quaternion.identity;

    private static GameManager _instance;
    /// <summary>
    /// Read from SESSION_DURATION and compared against Chrono.SessionTime, which counts seconds.
    /// </summary>
    private float SessionDuration;
    private static float _loopDuration;
    private float _minSpeedValue = 30f;
    private float _maxSpeedValue = 240f;

    private bool _skipCurrentMovement;

    #endregion


    #region Getters and setters
    public float DefaultMovementDuration
    {
        get { return defaultMovementDuration; }
    }

    public float DefaultMovementStartingAngle
    {
        get { return defaultMovementStartingAngle; }
    }
    public float DefaultMovementEndingAngle
    {
        get { return defaultMovementEndingAngle; }
    }

    public bool LoopSequence
    {
        get { return loopSequence; }
    }
    public float LemniscateDistance
    {
        get { return _lemniscateDistance; }
    }

    [SerializeField]
    public float MedianSpeed
    {
        get { return ConvertSpeedPercentage(_medianSpeed); }
    }
    [SerializeField]
    public float MaxAmplitude
    {
        get { return _maxAmplitude; }
    }
    public float DefaultPauseDuration
    {
        get { return defaultPauseDuration; }
    }
    public Sequence Sequence
    {
        get { return _sequence; }
    }
    public static int CardIndex
    {
        get { return _cardIndex; }
        set { _cardIndex = value; }
    }

    public static GameManager Instance
    {
        get { return _instance; }
    }

    public static float LoopDuration
    {
        get { return _loopDuration; }
    }

    public float MinSpeedValue
    {
        get { return _minSpeedValue; }
    }

    public float MaxSpeedValue
    {
        get { return _maxSpeedValue; }
    }
    #endregion


    #region Initialization
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            Destroy(transform.gameObject);
            // Returning stops the duplicate from registering a second communication listener.
            return;
        }

        sequenceObject = new();

        // Runs when patient communication initialises. Each parameter read is wrapped on its own,
        // so one that fails leaves its field at the default (the slider's own value for amplitude
        // and speed) and the others still load.
        PatientManager.Communication.OnInitialization.AddListener(()=>
        {
            try
            {
                SessionDuration = PatientManager.GPv3.GetParameter<int>("SESSION_DURATION");
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            // A duration of zero or less, the default included, means the session never auto-quits.
            infiniteSession = SessionDuration <= 0;

            try
            {
                loadedAmplitudeValue = PatientManager.GPv3.GetParameter<float>("amplitude");
            }
            catch (Exception e)
            {
                loadedAmplitudeValue = amplitudeSlider.RawValue;
                Debug.LogException(e);
            }

            try
            {
                loadedSpeedValue = PatientManager.GPv3.GetParameter<float>("speed");
            }
            catch (Exception e)
            {
                loadedSpeedValue = speedSlider.RawValue;
                Debug.LogException(e);
            }

            try
            {
                // The parameter is read as a plain object and turned into text so JsonUtility can
                // parse it into JsonMovements.
                string s = PatientManager.GPv3.GetParameter<object>("sequence").ToString();
                sequenceObject = JsonUtility.FromJson<JsonMovements>(s);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            // The loaded values and cards are applied in Update, not here, so sequence changes
            // happen on the main loop; a sequence that fails to load leaves none.
            sequenceReadyToBeLoaded = true;


        });


        
        
    }

    private float loadedAmplitudeValue;
    private float loadedSpeedValue;
    private JsonMovements sequenceObject;
    private bool infiniteSession;
    // Start is called before the first frame update
    void Start()
    {

        _sequence = new();
        _cardIndex = 0;
        _loopDuration = 0;
        _lemniscateDistance = Movements.CalculateLemniscatePerimeter(100);
        _medianSpeed = (speedSlider.Min + speedSlider.Max) / 2;
        _maxAmplitude = amplitudeSlider.Max;

        // Applies the slider's current amplitude to the still empty sequence before any loaded
        // values arrive.
        SetSequenceAmplitude(amplitudeSlider.Value);
        // Seeds the previous-orientation reference so the first speed sample in Update measures
        // one frame's turn, not the turn from identity.
        lastMotionOrientationQuaternion = MotionPersonna.Instance.transform.rotation;

        // Shows whole minutes then leftover seconds: 125 gives (125 - 5) / 60 = 2 and 5, so
        // "2min5s".
        SessionDurationDisplay.text = ((int)((SessionDuration - (SessionDuration % 60)) / 60)).ToString() + "min" + ((int)(SessionDuration % 60)) + "s";
    }
    #endregion


    // Update is called once per frame
    void Update()
    {
        if (sequenceReadyToBeLoaded)
        {
            amplitudeSlider.RawValue = loadedAmplitudeValue;
            speedSlider.RawValue = loadedSpeedValue;

            Debug.Log("Movements loaded : "+sequenceObject.content.Length);
            Debug.Log(sequenceObject);

            foreach(var x in sequenceObject.content)
            {
                AddMovementToSequence(x);
            }

            sequenceReadyToBeLoaded = false;
        }

        if (!sessionOver)
        {
            // Remaining time in the same min/s form as Start. Math.Abs drops the sign once
            // SessionTime passes the duration, so an untimed session with duration 0 at 75 s shows
            // "1min15s": -75 % 60 is -15 and (-75 + 15) / 60 is -1.
            SessionDurationDisplay.text = Math.Abs((int)(((SessionDuration - Chrono.Instance.SessionTime) - ((SessionDuration - Chrono.Instance.SessionTime) % 60)) / 60)).ToString() + "min" + Math.Abs((int)((SessionDuration - Chrono.Instance.SessionTime) % 60)) + "s";
        }

        // The quit waits for established communication, so a session that never connected is not
        // ended by the timer.
        if (PatientManager.Communication.CommunicationEtablished && Chrono.Instance.SessionTime >= SessionDuration && !infiniteSession)
        {
            Application.Quit();
            return;
        }

        float _deltaTime = UnityEngine.Time.deltaTime;
        
        // Degrees turned since last frame divided by deltaTime give degrees per second; Mathf.Max
        // keeps the highest value seen, and nothing here lowers it.
        float motionOrientation = Quaternion.Angle(MotionPersonna.Instance.transform.rotation, lastMotionOrientationQuaternion);
        motionPersonnaSpeed = Mathf.Max(motionOrientation / _deltaTime, motionPersonnaSpeed);
        lastMotionOrientationQuaternion = MotionPersonna.Instance.transform.rotation;
       

        if (_sequence.InProgress)
        {
            // With a single movement the current one is never ended by time or skip, so it keeps
            // playing.
            if (_sequence.GetMovementCount() > 1)
            {
                if (Chrono.Instance.CurrentMovementTime >= _sequence.CurrentMovement.duration || _skipCurrentMovement)
                {
                    if (!needToLaunchNext)
                    {
                        
                        _skipCurrentMovement = false;

                        // Without looping the finished card is greyed; with looping it is only
                        // unselected.
                        if (!loopSequence)
                            UIManager.Instance.GreyedFeedback(_sequence.CurrentMovement.id);
                        else
                            UIManager.Instance.UnselectedFeedback(_sequence.CurrentMovement.id);

                        needToLaunchNext = true;
                        // Stopping the movement chrono and the persona's coroutines ends the
                        // finished movement before the next one is launched below.
                        Chrono.Instance.StopMovementChrono();
                        MotionPersonna.Instance.StopAllCoroutines();

                        launchNextExercice = true;
                    }
                }
            }

            
            if(launchNextExercice)
            {
                // Advances the sequence, then highlights the card whose id is now current; both
                // flags reset so the next expiry can trigger again.
                _sequence.PlayNextInSequence();
                UIManager.Instance.SelectedFeedback(_sequence.CurrentMovement.id);
                launchNextExercice = false;
                needToLaunchNext = false;

            }

            
        }


    }

    public void OnApplicationQuit()
    {
        // Stops the countdown display, then saves the sequence as it stands so the "sequence"
        // parameter matches the board at exit.
        sessionOver = true;
        PatientManager.GPv3.SetParameter<JsonMovements>("sequence", _sequence.SequenceToJsonMovements());
        PatientManager.Communication.UpdateParameters("sequence");
        UIManager.Instance.StopAllCoroutines();
    }


    public void UpdateLoopDuration()
    {
        _loopDuration = _sequence.GetSequenceDuration();
        UIManager.Instance.UpdateLoopDurationDisplay();
    }


    #region Public Methods
    public bool CheckIfTheGameIsPaused()
    {
        return isTheGamePaused;
    }

    public void AddMovementToSequence(Movement m)
    {
        // The Sequence entry and the UI card receive the same id, which RemoveMovement and the
        // move and edit methods later use to find both.
        Sequence.AddToSequence(new Movement(_cardIndex, m));
        UIManager.Instance.CreateMovementCard(_cardIndex, m);
        UIManager.Instance.SetPauseIntanciateButtonActive(true);
        _cardIndex++;
        UpdateLoopDuration();
    }

    public void AddDefaultMovementToSequence(MovementType type)
    {
        AddMovementToSequence(new Movement(type, _cardIndex));
    }

    public void RemoveMovement(GameObject card)
    {
        int _cardId = card.GetComponent<Card>().GetId();
        
        // The movement currently playing is never deleted; a null CurrentMovement means nothing
        // has played yet, so any card may go.
        if (_sequence.CurrentMovement == null || _cardId !=  _sequence.CurrentMovement.id)
        {
            UIManager.Instance.DeleteCard(card);
            Sequence.DeleteMovement(_cardId);
            UpdateLoopDuration();
        }


        // Runs whether or not the card was deleted: a board holding only pauses is cleared
        // entirely.
        if (_sequence.ThereIsOnlyPauseLeft())
        {
            ClearAllMovement();
            UIManager.Instance.SetPauseIntanciateButtonActive(false);
        }
    }

    private void UpdateSequenceGP()
    {
        PatientManager.GPv3.SetParameter<object>("sequence", _sequence.SequenceToJsonMovements());
        PatientManager.Communication.UpdateParameters("sequence");
    }


    public void ClearAllMovement()
    {
        // Coroutines are stopped first so no running animation or UI routine acts on cards or
        // movements being removed.
        StopAllCoroutines();
        MotionPersonna.Instance.StopAllCoroutines();
        UIManager.Instance.StopAllCoroutines();

        UIManager.Instance.ClearAllCards();
       
        Sequence.ClearAllMovements();
        Chrono.Instance.PauseChrono();
        UIManager.Instance.ShowStartButton();
        UIManager.Instance.SetPauseIntanciateButtonActive(false);
        _sequence.StopSequence();
        Movements.BackDefaultOrientation(MotionPersonna.Instance.transform, MotionPersonna.Instance.GetDefaultOrientation(), MotionPersonna.Instance.GetDefaultPostion(), 2);
        UpdateLoopDuration();
        UpdateSequenceGP();

        _movementCleared = true;
    }


    public void MoveCardLeft(GameObject card)
    {
        // Cards swap only when both this card and its neighbour report IsMovable; the parameter is
        // pushed either way.
        if (UIManager.Instance.GetCardOnLeftOf(card) != null)
        {
            if (card.GetComponent<Card>().IsMovable() && UIManager.Instance.GetCardOnLeftOf(card).GetComponent<Card>().IsMovable())
            {
                int cardID = card.GetComponent<Card>().GetId();
                UIManager.Instance.MoveCardLeft(card);

                Sequence.SwitchWithPrevious(cardID);
            }
        }
        UpdateSequenceGP();
    }

    public void MoveCardRight(GameObject card)
    {
        if (UIManager.Instance.GetCardOnRightOf(card) != null && UIManager.Instance.GetCardOnRightOf(card) != null)
        {
            if (card.GetComponent<Card>().IsMovable() && UIManager.Instance.GetCardOnRightOf(card).GetComponent<Card>().IsMovable())
            {
                int cardID = card.GetComponent<Card>().GetId();
                UIManager.Instance.MoveCardRight(card);

                Sequence.SwitchWithNext(cardID);
            }
        }
        UpdateSequenceGP();
    }

    /// <summary>
    /// Resumes when paused and not cleared since; otherwise starts the sequence from its beginning,
    /// provided the board holds a card. In both cases the cleared flag is reset.
    /// </summary>
    public void StartSequence()
    {
        if (isTheGamePaused && !_movementCleared)
        {
            Chrono.Instance.ResumeChrono();
            UIManager.Instance.HideStartButton();
            isTheGamePaused = false;
            if(motionPositionGotReset)
            {
                motionPositionGotReset = false;
                _sequence.RestartCurrentMovement();
            }
        }
        else if (UIManager.Instance.AnyCardOnTheBoard())
        {
            isTheGamePaused = false;
            needToLaunchNext = false;
            launchNextExercice = false;
            _sequence.StartSequence();
            UIManager.Instance.SelectedFeedback(_sequence.CurrentMovement.id);
            UIManager.Instance.HideStartButton();
        }
        _movementCleared = false;
    }

    public void PauseSequence()
    {
      
        // Only the chrono stops; Update's end-of-movement check then waits because
        // CurrentMovementTime no longer grows.
        Chrono.Instance.PauseChrono();
        UIManager.Instance.ShowStartButton();
        isTheGamePaused = true;
        Debug.Log("Pause !");
    }

    public void ChangePauseDuration(GameObject pauseCard, float newPauseDuration)
    {
        Sequence.ChangeMovementDuration(pauseCard.GetComponent<Card>().GetId(), newPauseDuration);
        UIManager.Instance.ChangePauseDuration(pauseCard, newPauseDuration);
        UpdateSequenceGP();
    } 

    public void QuitApp()
    {
        // Application.Quit runs in the transition's completion callback, so the persona first
        // returns to its default pose.
        MotionPersonna.Instance.StartCoroutine(Movements.MovementTransition(MotionPersonna.Instance.transform, MotionPersonna.Instance.GetDefaultOrientation(), MotionPersonna.Instance.GetDefaultPostion(), 2, () =>
        {
            Application.Quit();
        }));
    }

    public void TiltMovementAxis(GameObject card,float angle)
    {
        int id = card.GetComponent<Card>().GetId();
        UIManager.Instance.RotateMovementPreview(card, angle);
        Sequence.ChangeMovementRotationAngle(id, angle);
        UpdateSequenceGP();
    }


    internal float GetAmplitude()
    {
        return Sequence.GetAmplitude();
    }

    private float ConvertSpeedPercentage(float speedPercentage)
    {
        // InverseLerp maps a 10–100 percentage to 0–1, clamping outside values, and Lerp maps that
        // to _minSpeedValue–_maxSpeedValue: 85 gives (85 - 10) / 90 ≈ 0.833, then 30 + 0.833 × 210
        // = 205; 5 gives 30.
        return Mathf.Lerp(_minSpeedValue, _maxSpeedValue, Mathf.InverseLerp(10f, 100, speedPercentage));
    }

    public void SetSequenceSpeed(float value)
    {
        // The sequence gets the converted speed, but the parameter keeps the raw slider
        // percentage, which is what the listener loads back.
        Sequence.SetSpeed(ConvertSpeedPercentage(value));

        if (PatientManager.Communication.CommunicationEtablished)
        {
            PatientManager.GPv3.SetParameter<float>("speed",value);
            PatientManager.Communication.UpdateParameters("speed");
        }
    }

    public void SetSequenceAmplitude(float value)
    {
        Sequence.SetAmplitude(value);
        UIManager.Instance.UpdateMovementPreview();
        
        if (PatientManager.Communication.CommunicationEtablished)
        {
            PatientManager.GPv3.SetParameter<float>("amplitude", value);
            PatientManager.Communication.UpdateParameters("amplitude");
        }
    }

    internal void SetMovementDirection(int id,bool value)
    {
        Sequence.ChangeMovementDirection(id, value);
        PatientManager.GPv3.SetParameter<object>("sequence", _sequence.SequenceToJsonMovements());
        PatientManager.Communication.UpdateParameters("sequence");
    }

    public void SetCardDuration(int id, float newDuration)
    {
        Sequence.ChangeMovementDuration(id, newDuration);
        UpdateSequenceGP();
    }

    public void SetCardStartingAngle(int id, float value)
    {
        Sequence.ChangeMovementStartingAngle(id,value);
        UpdateSequenceGP();
    }

    public void SetCardEndingAngle(int id, float value)
    {
        Sequence.ChangeMovementEndingAngle(id, value);
        UpdateSequenceGP();
    }

    public void SkipCurrentMovement()
    {
        Debug.Log("Skipped");
        // Only a flag: Update ends the current movement on its next frame if more than one
        // movement is loaded.
        _skipCurrentMovement = true;
    }

    #endregion


}
