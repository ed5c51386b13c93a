/*
 * Switches a group of Selectables, fill Images and legacy Texts between an enabled look and a
 * disabled look, driven by the one Interactable flag. The setter applies colours and
 * interactability only when the flag really changes. OnValidate reapplies the current state
 * whenever an inspector value changes, so the colours can be previewed in the editor. Null entries
 * in any list are skipped.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
public class UIEnabler : MonoBehaviour
{  
    [SerializeField][Tooltip("Should the elements be interactable?")]
    private bool _interactable = true;

    [SerializeField][Tooltip("The Selectables to enable/disable")]
    public List<Selectable> selectables = new List<Selectable>();

    [SerializeField][Tooltip("Image used to do the fill")]
    public List<Image> fillImages = new List<Image>();

    [SerializeField][Tooltip("The normal fill color")]
    public Color fillColor = new Color32(0, 232, 232, 255);

    [SerializeField][Tooltip("The non-interactable fill color")]
    public Color fillColorDisabled = new Color32(156, 156, 156, 255);

    [SerializeField][Tooltip("Texts elements to disable")]
    public List<Text> texts = new List<Text>();

    [SerializeField][Tooltip("The normal text color")]
    public Color textColor = Color.white;

    [SerializeField][Tooltip("The non-interactable text color")]
    public Color textColorDisabled = new Color32(225, 225, 225, 255);

    public bool Interactable
    {
        get
        {
            return _interactable;
        }
        set
        {
            // Setting the same value again does nothing, so colours changed elsewhere in the
            // meantime are not restored by this setter.
            if (_interactable == value) return;
            _interactable = value;
            InteractableChanged();
        }
    }

    private void InteractableChanged()
    {
        if (Interactable)
        {
            foreach (Selectable s in selectables)
            {
                // Empty inspector slots are skipped, so unassigned list entries do not stop the
                // remaining elements from updating.
                if (s == null) continue;

                s.interactable = true;
            }
            foreach (Image i in fillImages)
            {
                if (i == null) continue;

                i.color = fillColor;
            }
            foreach (Text t in texts)
            {
                if (t == null) continue;

                t.color = textColor;
            }

        }
        else
        {
            foreach (Selectable s in selectables)
            {
                if (s == null) continue;

                s.interactable = false;
            }
            foreach (Image i in fillImages)
            {
                if (i == null) continue;

                i.color = fillColorDisabled;
            }
            foreach (Text t in texts)
            {
                if (t == null) continue;

                t.color = textColorDisabled;
            }
        }
    }

    /// <summary>
    /// Runs in the editor when a serialized field changes. It applies _interactable directly and
    /// skips the setter's equality check, so new colours show at once.
    /// </summary>
    private void OnValidate()
    {
        InteractableChanged();
    }
}
