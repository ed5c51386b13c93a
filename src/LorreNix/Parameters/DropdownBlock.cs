/*
 * Binds a UI Dropdown to a DropdownParameter in both directions. When controlledByParameterManager
 * is set and the named parameter exists, Start takes its DropdownParameter and fills the options
 * in the current language. Each frame, Update copies whichever side changed onto the other and
 * fires OnValueChanged, then writes the parameter back to ParametersManager. ExecuteInEditMode
 * lets this polling also run in the editor.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;

namespace LorreNix.Parameters
{
    [ExecuteInEditMode]
    public class DropdownBlock : MonoBehaviour
    {
        /// <summary>
        /// Both fields are hidden in the inspector and set elsewhere. parameterName is the id
        /// looked up in ParametersManager.
        /// </summary>
        [HideInInspector]
        public bool controlledByParameterManager = false;

        [HideInInspector]
        public string parameterName = "";

        public DropdownParameter dropdownParameter;
        public Dropdown Dropdown_AttachedDropdown;

        public UnityEventInt OnValueChanged;

        public int GetSelectedIndex()
        {
            return Dropdown_AttachedDropdown.value;
        }

        public void SetSelectedIndex(int index)
        {
            Dropdown_AttachedDropdown.value = index;
        }

        /// <summary>
        /// Both start at -1 so the first Update always syncs. On that frame the dropdown wins: with
        /// the dropdown on 2 and the parameter on 0, the first block sets both to 2, and the second
        /// block then finds them equal and skips.
        /// </summary>
        private int last_dropdownValue = -1;
        private int last_paramValue = -1;

        private void Start()
        {
            if (controlledByParameterManager && ParametersManager.Exists(parameterName))
            {
                dropdownParameter = ParametersManager.GetParameter(parameterName).GetDropdown();

                Dropdown_AttachedDropdown.ClearOptions();
                Dropdown_AttachedDropdown.AddOptions(dropdownParameter.GetDropdownOptions(I2.Loc.LocalizationManager.CurrentLanguage).ToList());
            }
        }

        void Update()
        {
            // The dropdown changed, for example by the user. Both trackers take the new index, so
            // the second check below sees no change this frame.
            if (last_dropdownValue == -1 || last_dropdownValue != Dropdown_AttachedDropdown.value)
            {
                last_dropdownValue = Dropdown_AttachedDropdown.value;
                last_paramValue = Dropdown_AttachedDropdown.value;

                dropdownParameter.value = Dropdown_AttachedDropdown.value;

                OnValueChanged.Invoke(Dropdown_AttachedDropdown.value);
            }

            // The parameter changed from outside: a parameter set to 3 while the dropdown shows 2
            // moves the dropdown to 3 and fires the event with 3. On the next frame the first
            // check sees 3 == 3 and does nothing.
            if (last_paramValue == -1 || last_paramValue != dropdownParameter.value)
            {
                last_dropdownValue = dropdownParameter.value;
                last_paramValue = dropdownParameter.value;

                Dropdown_AttachedDropdown.value = dropdownParameter.value;

                OnValueChanged.Invoke(dropdownParameter.value);
            }

            // Writes the same DropdownParameter object back to the manager every frame, whether or
            // not anything changed.
            if (controlledByParameterManager && ParametersManager.Exists(parameterName))
            {
                ParametersManager.SetParameter(parameterName, dropdownParameter);
            }
        }

        internal int GetValue()
        {
            return Dropdown_AttachedDropdown.value;
        }

        internal string GetTextValue()
        {
            // The selected index must lie within options, for example after ClearOptions the list
            // is empty until AddOptions runs.
            return Dropdown_AttachedDropdown.options[Dropdown_AttachedDropdown.value].text;
        }

        internal void SetValue(int v)
        {
            Dropdown_AttachedDropdown.value = v;
        }

        /// <summary>
        /// A serializable subclass of the generic UnityEvent, so the int event can be shown and
        /// wired in the inspector.
        /// </summary>
        [System.Serializable]
        public class UnityEventInt : UnityEvent<int> { }
    }
}
