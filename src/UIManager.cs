/*
 * Turns movement button presses into sequence entries through GameManager, and builds a card for
 * each movement under the same parent as the card adder, which is always moved to the last sibling
 * slot. Two orders exist side by side: ExistingCards keeps the cards in creation order, while the
 * sibling index in the hierarchy gives the order on screen. Moving and deleting cards work on
 * sibling indices and then fire OnIndexChange on the cards involved so their arrows refresh. While
 * the routine runs, SelectedFeedback, GreyedFeedback and UnselectedFeedback recolour and lock
 * cards and start the progress-fill coroutines on this component. UnselectedFeedback ends those
 * coroutines with StopAllCoroutines.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class UIManager : MonoBehaviour
{
    [SerializeField]
    private Transform CardAdderTransform;
    [SerializeField]
    private GameObject CardPrefab;
    [SerializeField]
    private GameObject PausePrefab;
    /// <summary>
    /// Cards are only added and removed here. Lookups by card id in the feedback methods search
    /// this list, so a card missing from it cannot be highlighted.
    /// </summary>
    [SerializeField]
    private List<GameObject> ExistingCards;
    [SerializeField]
    private Button StartButton;
    [SerializeField]
    private TextMeshProUGUI LoopDurationDisplay;
    [SerializeField]
    private Button PauseIntanciateButton;

    /// <summary>
    /// Singleton reference set in Awake. A later UIManager destroys its own whole GameObject, so
    /// the first one loaded stays as Instance.
    /// </summary>
    private static UIManager _instance;
    public static UIManager Instance { get { return _instance; } }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            Destroy(transform.gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Adding pauses stays disabled until some caller passes true to
        // SetPauseIntanciateButtonActive.
        PauseIntanciateButton.interactable = false;
    }

    public void SetPauseIntanciateButtonActive(bool value)
    {
        PauseIntanciateButton.interactable = value;
    }

    public bool AnyCardOnTheBoard()
    {
        return ExistingCards.Count > 0;
    }

    /// <summary>
    /// The string comes from the pressed button and must match one of the case labels exactly. Any
    /// other string, for example "linear" in lower case, falls through the switch and adds nothing.
    /// </summary>
    public void MovementButtonPressed(string type)
    {
        switch (type)
        {
            case ("Linear"):
                GameManager.Instance.AddDefaultMovementToSequence(MovementType.LINEAR);
                break;
            case ("Sinusoid"):
                GameManager.Instance.AddDefaultMovementToSequence(MovementType.SINUSOID);
                break;
            case ("Ellipsoid"):
                GameManager.Instance.AddDefaultMovementToSequence(MovementType.ELLIPSOID);
                break;
            case ("Arc"):
                GameManager.Instance.AddDefaultMovementToSequence(MovementType.ARC);
                break;
            case ("Spiral"):
                GameManager.Instance.AddDefaultMovementToSequence(MovementType.SPIRAL);
                break;
            case ("Lemniscate"):
                GameManager.Instance.AddDefaultMovementToSequence(MovementType.LEMNISCATE);
                break;
            case ("Pause"):
                GameManager.Instance.AddDefaultMovementToSequence(MovementType.PAUSE);
                break;
            case ("Random"):
                GameManager.Instance.AddDefaultMovementToSequence(MovementType.RANDOM);
                break;
        }
    }

    /// <summary>
    /// Pause movements get their own prefab. Both prefabs are parented to the adder's parent, so
    /// the new card starts as a sibling right after the adder until the adder is moved back to the
    /// end.
    /// </summary>
    public void CreateMovementCard(int id, Movement m)
    {
        GameObject card;

        
        // check type
        if (m.type == MovementType.PAUSE)
        {
            card = Instantiate(PausePrefab, CardAdderTransform.parent);
        }
        else
        {
            card = Instantiate(CardPrefab, CardAdderTransform.parent);
        }

        //move the card adder at the end of the list
        CardAdderTransform.SetAsLastSibling();
        // The GameObject is named after the sequence id, so in the hierarchy cards can be matched
        // to their movements.
        card.name = id.ToString();
        card.transform.FindDeepChild("MovementName").GetComponent<TextMeshProUGUI>().text = GetNameAccordingToType(m.type);
        
        // Only prefabs that carry a MovementSketcher get a preview. The fixed 30 and 170 angles
        // are a first drawing, and UpdateMovementPreview below redraws ARC cards with their stored
        // angles.
        if (card.transform.GetComponent<MovementSketcher>() != null)
        {
            card.transform.GetComponent<MovementSketcher>().Draw(m.type, GameManager.Instance.GetAmplitude(), 30f, 170f);
        }

        card.GetComponent<Card>().InitCard(id, m);

        // The list and the card's Card component must both be filled before the neighbour
        // notification and the redraw below, since both read them.
        ExistingCards.Add(card);
        
        // update the arrows of the card now on the new card's left
        if (ExistingCards.Count >= 2)
        {
            GetCardOnLeftOf(card).GetComponent<Card>().OnIndexChange.Invoke();
        }
        // Redraws every card, not only the new one, so each preview uses the current amplitude.
        UpdateMovementPreview();
    }

    /// <summary>
    /// Return a string according to the movement type given (Pause not included) and the language used.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private string GetNameAccordingToType(MovementType type)
    {
        // Only the exact string "French" selects the French names. Every other language, including
        // an empty one, gets the English branch.
        if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
        {
            switch (type)
            {
                case (MovementType.LINEAR):
                    return "Ligne";
                case (MovementType.SINUSOID):
                    return "Sinus";
                case (MovementType.ELLIPSOID):
                    return "Cercle";
                case (MovementType.ARC):
                    return "Arc";
                case (MovementType.SPIRAL):
                    return "Spirale";
                case (MovementType.LEMNISCATE):
                    return "Lemniscate";
                case (MovementType.PAUSE):
                    return "Pause";
                case (MovementType.RANDOM):
                    return "Aléatoire";
                default:
                    return "Type non défini";
            }
        }
        else
        {
            switch (type)
            {
                case (MovementType.LINEAR):
                    return "Line";
                case (MovementType.SINUSOID):
                    return "Sinus";
                case (MovementType.ELLIPSOID):
                    return "Circle";
                case (MovementType.ARC):
                    return "Arc";
                case (MovementType.SPIRAL):
                    return "Spiral";
                case (MovementType.LEMNISCATE):
                    return "Lemniscate";
                case (MovementType.PAUSE):
                    return "Pause";
                case (MovementType.RANDOM):
                    return "Random";
                default:
                    return "Undefined type";
            }
        }
    }

    public void MoveCardLeft(GameObject card)
    {
        // The sibling index counts every child of the parent, and that includes the card adder.
        int index = card.transform.GetSiblingIndex();

        if (index > 0)
        {
            // After the move the card that was at index - 1 sits at index, so GetChild(index)
            // below is the neighbour it swapped with. Example: the card at 3 moves to 2, the old
            // card at 2 moves to 3, and both get OnIndexChange.
            card.transform.SetSiblingIndex(index - 1);
            if (index - 1 >= 0)
            {
                card.transform.GetComponent<Card>().OnIndexChange.Invoke();
                card.transform.parent.GetChild(index).transform.GetComponent<Card>().OnIndexChange.Invoke();
            }
        }
    }

    public void MoveCardRight(GameObject card)
    {
        int index = card.transform.GetSiblingIndex();
        // childCount - 2 is the last slot before the adder, which must stay last. Example: with 4
        // cards and the adder there are 5 children, the cards are at 0–3, and a card at 3 cannot
        // move right because 4 > 3.
        if (index + 1 <= card.transform.parent.childCount - 2)
        {
            card.transform.SetSiblingIndex(index + 1);
            card.transform.GetComponent<Card>().OnIndexChange.Invoke();
            card.transform.parent.GetChild(index).transform.GetComponent<Card>().OnIndexChange.Invoke();
        }
    }

    public void HideStartButton()
    {
        StartButton.gameObject.SetActive(false);
    }

    public void ShowStartButton()
    {
        StartButton.gameObject.SetActive(true);
    }

    public void DeleteCard(GameObject card)
    {
        // Neighbours are found while the card is still in the hierarchy. On the right, a neighbour
        // without a Card component, such as the adder, comes back as null.
        GameObject leftCard = GetCardOnLeftOf(card);
        GameObject rightCard = GetCardOnRightOf(card);
        ExistingCards.Remove(card);
        Destroy(card);

        // Destroy only takes effect at the end of the frame, so the neighbours are refreshed a
        // frame later, once the removed card no longer sits between them. This coroutine runs on
        // UIManager, so StopAllCoroutines in UnselectedFeedback or StopCardCoroutine also cancels
        // a refresh that is still waiting.
        StartCoroutine(CoroutineUtility.WaitForFrame(1, () =>
        {
            if (leftCard != null)
                leftCard.GetComponent<Card>().OnIndexChange.Invoke();
            else
            {
                Debug.Log("Left is null");
            }
            if (rightCard != null)
                rightCard.GetComponent<Card>().OnIndexChange.Invoke();
            else
            {

                Debug.Log("Right is null");
            }

        }));
    }

    public void ClearAllCards()
    {
        // Always takes the first entry until the list is empty, so removing items never shifts an
        // index that is still in use.
        while (ExistingCards.Count > 0)
        {
            GameObject card = ExistingCards[0];
            ExistingCards.Remove(card);
            Destroy(card);
        }
        ExistingCards = new List<GameObject>();
    }

    public void StartPauseFillCircleAnimation(GameObject pauseCard)
    {
        Debug.Log("Start animation");
        // The coroutine is started on UIManager rather than on the card. It therefore ends only
        // through StopAllCoroutines here, which UnselectedFeedback calls.
        StartCoroutine(Movements.Animate(-1, () =>
        {
            //ici on change la durée restante    
            pauseCard.GetComponent<Card>().UpdateRemainingTime();
        }));

    }

    /// <summary>
    /// Met à jour l'affichage de la durée totale de la playlist (de la sequence).
    /// </summary>
    public void UpdateLoopDurationDisplay()
    {
        // The whole minutes and the leftover seconds are both cut down to integers. Example:
        // LoopDuration 125.7 gives (125.7 - 5.7) / 60 = 2 and 5.7 cut to 5, so the text reads
        // "2min5s".
        LoopDurationDisplay.text = (int)((GameManager.LoopDuration - GameManager.LoopDuration % 60) / 60) + "min" + (int)(GameManager.LoopDuration % 60) + "s";
    }

    public void GreyedFeedback(int cardID)
    {
        // cardID must belong to a card in ExistingCards. Find returns null otherwise, and the
        // calls below need a card.
        GameObject card = ExistingCards.Find(x => x.GetComponent<Card>().GetId() == cardID);
        if (card.GetComponent<Card>().GetMovementType() == MovementType.PAUSE)
        {
            // Pause cards also grey their root Image. Every card greys its Inside image, shows its
            // GreyedOverlay and becomes unmovable.
            card.GetComponent<Image>().color = new Color(185 / 255f, 185 / 255f, 185 / 255f);
        }
        card.transform.FindDeepChild("Inside").GetComponent<Image>().color = new Color(185 / 255f, 185 / 255f, 185 / 255f);
        card.transform.FindDeepChild("GreyedOverlay").gameObject.SetActive(true);
        card.GetComponent<Card>().SetMovable(false);
    }

    /// <summary>
    /// Fonction appelée pour affichée la carte sélectionnée à l'allumage du balancier.
    /// </summary>
    /// <param name="cardID"></param>
    public void SelectedFeedback(int cardID)
    {
        GameObject card = ExistingCards.Find(x => x.GetComponent<Card>().GetId() == cardID);
        if (card.GetComponent<Card>().GetMovementType() == MovementType.PAUSE)
        {
            // A selected pause gets a light blue root, its remaining-time animation, locked inputs
            // and a total-time display in place of its number selector.
            card.GetComponent<Image>().color = new Color(139 / 255f, 231 / 255f, 1);

            StartPauseFillCircleAnimation(card);
            card.GetComponent<Card>().LockInputs(true);

            // Affiche le temps total de la pause à la place du numberselector
            card.GetComponent<Card>().DisplayTotalTime(true);
        }
        card.transform.FindDeepChild("Inside").GetComponent<Image>().color = new Color(139 / 255f, 231 / 255f, 1);
        card.transform.FindDeepChild("Cross").GetComponent<Button>().interactable = false;
        card.GetComponent<Card>().SetMovable(false);
        Image fillRectangle = card.transform.FindDeepChild("FillRectangle").GetComponent<Image>();
        float time = GameManager.Instance.Sequence.CurrentMovement.duration;

        // The duration is read from the sequence's current movement at every step, not from the
        // value captured above. Mathf.InverseLerp clamps to 0–1: duration 10 with 2.5 s elapsed
        // fills 0.25. A zero duration always gives 0.
        StartCoroutine(CoroutineUtility.Animation(-1, () =>
        {
            fillRectangle.fillAmount = Mathf.InverseLerp(0, GameManager.Instance.Sequence.CurrentMovement.duration, Chrono.Instance.GetCurrentMovementTime());
        }));

        // The selected card is now unmovable, so its own arrows and its neighbours' arrows are
        // recomputed.
        card.GetComponent<Card>().UpdateArrows();
        GetCardOnLeftOf(card)?.GetComponent<Card>().UpdateArrows();
        GetCardOnRightOf(card)?.GetComponent<Card>().UpdateArrows();

    }

    /// <summary>
    /// Fonction appelée pour réinitialiser l'affichage de la carte sélectionnée à l'arrêt du balancier.
    /// </summary>
    /// <param name="cardID"></param>
    public void UnselectedFeedback(int cardID)
    {
        // Stops every coroutine on UIManager, which ends the fill and pause animations started by
        // SelectedFeedback for any card, not only this one.
        StopAllCoroutines();
        GameObject card = ExistingCards.Find(x => x.GetComponent<Card>().GetId() == cardID);
        if (card.GetComponent<Card>().GetMovementType() == MovementType.PAUSE)
        {
            card.GetComponent<Image>().color = new Color(185 / 255f, 185 / 255f, 185 / 255f);

            StopCardCoroutine();

            // invoquer la fonction de reset de la progression de la carte de pause. Il faut que la pause soit reset à 0 lorsqu'elle n'est plus sélectionnée pour éviter les problèmes de consécutivité des pauses.
            card.GetComponent<Card>().ResetPauseTime();

            // Affiche le numberselector à la place du temps de pause total.
            card.GetComponent<Card>().DisplayTotalTime(false);

            // delock inputs in case of pauseTimer card selected
            card.GetComponent<Card>().LockInputs(false);
        }
        card.transform.FindDeepChild("Inside").GetComponent<Image>().color = new Color(185 / 255f, 185 / 255f, 185 / 255f);
        card.transform.FindDeepChild("Cross").GetComponent<Button>().interactable = true;
        card.GetComponent<Card>().SetMovable(true);
        // The fill is reset to 0 by hand, because stopping the coroutine leaves the last fill
        // amount in place.
        card.transform.FindDeepChild("FillRectangle").GetComponent<Image>().fillAmount = 0;

        card.GetComponent<Card>().UpdateArrows();
        GetCardOnLeftOf(card)?.GetComponent<Card>().UpdateArrows();
        GetCardOnRightOf(card)?.GetComponent<Card>().UpdateArrows();
    }

    internal void RotateMovementPreview(GameObject card, float angle)
    {
        // Origin and target are taken from the preview's current rotation, so successive calls add
        // up their angles.
        Transform preview = card.transform.FindDeepChild("MovementPreview");
        Quaternion origin = preview.rotation;
        Quaternion end = preview.rotation * Quaternion.AngleAxis(angle, Vector3.forward);

        // Ends a rotation that is still running on the card, so the new one starts from wherever
        // the preview stopped. This also stops any other coroutine running on that Card.
        card.GetComponent<Card>().StopAllCoroutines();
        // The delta passed by CoroutineUtility.Animation is the Lerp fraction from origin to end
        // over 0.15.
        card.GetComponent<Card>().StartCoroutine(CoroutineUtility.Animation(0.15f, (float delta) =>
        {
            preview.rotation = Quaternion.Lerp(origin, end, delta);
        }));
    }

    public void UpdateMovementPreview()
    {
        foreach (GameObject go in ExistingCards)
        {
            MovementType type = go.GetComponent<Card>().GetMovementType();
            // ARC previews need the movement's own start and end angles, taken from the sequence
            // by the card's id. Pause cards are skipped, and every other type uses the fixed 30
            // and 170.
            if (type == MovementType.ARC)
            {
                // Récupération des données du mouvement
                Movement m = GameManager.Instance.Sequence.GetMovementByID(go.GetComponent<Card>().GetId());

                go.GetComponent<MovementSketcher>().Draw(type, GameManager.Instance.GetAmplitude(), m.startingAngle, m.endingAngle); 
            }
            else if (type != MovementType.PAUSE)
            {
                go.GetComponent<MovementSketcher>().Draw(type, GameManager.Instance.GetAmplitude(), 30f, 170f);
            }
        }
    }

    public void ChangePauseDuration(GameObject pauseCard, float newPauseDuration)
    {
        // float.ToString uses the current culture, so 2.5 may show as "2,5" under a French
        // culture.
        pauseCard.transform.FindDeepChild("PauseDuration").GetComponent<TextMeshProUGUI>().text = newPauseDuration.ToString();
    }
    public GameObject GetCardOnLeftOf(GameObject card)
    {
        int index = card.transform.GetSiblingIndex();
        // Index 0 has nothing on its left. Any other index returns the previous sibling without
        // checking that it is a card.
        if (index == 0)
        {
            return null;
        }
        else
        {
            return card.transform.parent.GetChild(index - 1).gameObject;
        }
    }

    public GameObject GetCardOnRightOf(GameObject card)
    {
        int index = card.transform.GetSiblingIndex();
        // Only a sibling with a Card component counts as a neighbour, so the adder in the last
        // slot always yields null.
        if (index < card.transform.parent.childCount - 1)
        {
            if (card.transform.parent.GetChild(index + 1).gameObject.GetComponent<Card>() != null)
            {
                return card.transform.parent.GetChild(index + 1).gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Stops all coroutines on this manager, including those started for other cards, not just one
    /// card's animation.
    /// </summary>
    public void StopCardCoroutine()
    {
        StopAllCoroutines();
    }
}
