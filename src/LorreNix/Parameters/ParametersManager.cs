/*
 * Holds a serialized list of Parameter entries, each looked up by parameterID through a static
 * API. The singleton is kept from the first Awake. Exists and the GetParameter lookups also search
 * the scene with FindObjectOfType when no instance is set yet, for example in edit mode under
 * ExecuteInEditMode. Setters write one typed field and do nothing for an unknown id. The typed
 * getters return 0, 0f, false or null for an unknown id. GetParameter<T> picks an accessor from T
 * and returns the result as object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.Parameters
{
    [ExecuteInEditMode]
    public class ParametersManager : MonoBehaviour
    {
        /// <summary>
        /// Public and static, so Awake or the lazy lookups below may assign it.
        /// </summary>
        public static ParametersManager instance;

        public List<Parameter> parameters = new List<Parameter>();

        void Awake()
        {
            // The first manager, or this same one on a repeat Awake, is kept. Any other manager's
            // GameObject is destroyed.
            if (instance == this || instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
            // Keeps the manager across scene loads, so parameter values survive a scene change; this
            // is only allowed in play mode.
            if (Application.isPlaying)
                DontDestroyOnLoad(gameObject);
        }

        public static bool Exists(string parameterID)
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ParametersManager>();
            }

            // A manager must exist in the scene after the lookup. With duplicate ids, Find matches
            // the first entry in list order.
            return instance.parameters.Find(x => x.parameterID == parameterID) != null;
        }

        #region Modificateurs de paramètres
        /// <summary>
        /// Each overload below finds the entry by id, writes only its matching typed field, and
        /// silently ignores an unknown id.
        /// </summary>
        public static void SetParameter(string parameterID, int intParameter)
        {
            Parameter p = ParametersManager.GetParameter(parameterID);

            if (p != null)
            {
                p.valueInt = intParameter;
            }
        }


        public static void SetParameter(string parameterID, float floatParameter)
        {
            Parameter p = ParametersManager.GetParameter(parameterID);

            if (p != null)
            {
                p.valueFloat = floatParameter;
            }
        }

        public static void SetParameter(string parameterID, bool boolParameter)
        {
            Parameter p = ParametersManager.GetParameter(parameterID);

            if (p != null)
            {
                p.valueBool = boolParameter;
            }
        }

        public static void SetParameter(string parameterID, string stringParameter)
        {
            Parameter p = ParametersManager.GetParameter(parameterID);

            if (p != null)
            {
                p.valueString = stringParameter;
            }
        }

        public static void SetParameter(string parameterID, SliderParameter sliderParameter)
        {
            Parameter p = ParametersManager.GetParameter(parameterID);

            if (p != null)
            {
                p.valueSlider = sliderParameter;
            }
        }

        public static void SetParameter(string parameterID, DropdownParameter dropdownParameter)
        {
            Parameter p = ParametersManager.GetParameter(parameterID);

            if (p != null)
            {
                p.valueDropdown = dropdownParameter;
            }
        }
        #endregion


        /// <summary>
        /// Returns the live list, so changes made through it are changes to the manager. There is
        /// no FindObjectOfType fallback here, so instance must already be set.
        /// </summary>
        public static List<Parameter> GetParameters()
        {
            return instance.parameters;
        }


        public static Parameter GetParameter(string parameterID)
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ParametersManager>();
            }

            return instance.parameters.Find(x => x.parameterID == parameterID);
        }

        #region Gestion de paramètres
        /// <summary>
        /// T selects which accessor runs, and value types come back boxed, so callers must cast.
        /// For any T other than Parameter the id must exist, because the value is read from the
        /// entry found. An unsupported T gives null.
        /// </summary>
        public static object GetParameter<T>(string parameterID)
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ParametersManager>();
            }

            Parameter p = instance.parameters.Find(x => x.parameterID == parameterID);

            if (typeof(T) == typeof(Parameter))
            {
                return p;
            }
            else if (typeof(T) == typeof(int))
            {
                return p.GetInt();
            }
            else if (typeof(T) == typeof(float))
            {
                return p.GetFloat();
            }
            else if (typeof(T) == typeof(bool))
            {
                return p.GetBool();
            }
            else if (typeof(T) == typeof(string))
            {
                return p.GetString();
            }
            else if (typeof(T) == typeof(int))
            {
                return p.GetInt();
            }
            else if (typeof(T) == typeof(DropdownParameter))
            {
                return p.GetDropdown();
            }
            else if (typeof(T) == typeof(SliderParameter))
            {
                return p.GetSlider();
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// The typed getters read the value fields directly rather than through the Get accessors,
        /// and fall back to the type's default when the id is unknown.
        /// </summary>
        public static int GetParameter_Int(string parameterID)
        {
            Parameter p = ParametersManager.GetParameter(parameterID);

            if (p != null)
            {
                return p.valueInt;
            }

            return 0;
        }

        public static float GetParameter_Float(string parameterID)
        {
            Parameter p = ParametersManager.GetParameter(parameterID);

            if (p != null)
            {
                return p.valueFloat;
            }

            return 0f;
        }

        public static bool GetParameter_Bool(string parameterID)
        {
            Parameter p = ParametersManager.GetParameter(parameterID);

            if (p != null)
            {
                return p.valueBool;
            }

            return false;
        }

        public static string GetParameter_String(string parameterID)
        {
            Parameter p = ParametersManager.GetParameter(parameterID);

            if (p != null)
            {
                return p.valueString;
            }

            return null;
        }

        public static SliderParameter GetParameter_Slider(string parameterID)
        {
            Parameter p = ParametersManager.GetParameter(parameterID);

            if (p != null)
            {
                return p.valueSlider;
            }

            return null;
        }

        public static DropdownParameter GetParameter_Dropdown(string parameterID)
        {
            Parameter p = ParametersManager.GetParameter(parameterID);

            if (p != null)
            {
                return p.valueDropdown;
            }

            return null;
        }
        #endregion
    }
}
