/*
 * Defines two TextMeshPro input validators that accept only the characters '0' to '9' and return
 * character 0 for anything else. The digit validator appends each accepted digit to the end of the
 * text. The phone validator builds the text into the pattern (ddd) ddd-dddd as digits arrive and
 * moves the caret past the punctuation it inserts.
 */
using UnityEngine;
using TMPro;


namespace TMPro
{
    // A custom validator that allows only digit to be typed in the field.
    [System.Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        // Custom text input validation function for digits
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // Check for a digit
            if (ch >= '0' && ch <= '9')
            {
                // The digit is appended at the end regardless of pos, and pos then advances by
                // one.
                text += ch;
                pos += 1;
                return ch;
            }

            // Represent invalid entry
            return (char)0;
        }
    }

    // A custom validator that allows only digit to be typed in the field and formats it as a phone number in the text component.
    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        // Custom text input validation function for phone numbers
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");
            
            // Check for a digit
            if(ch < '0' || ch > '9')
            {
                // Represent invalid entry
                return (char)0;
            }
            // Each pass covers one position from 0 up to the current length, but only the case
            // equal to that length appends. Because pos is set on every pass, the last case
            // reached decides it. From "" the digit 5 gives "(5" with pos 2; "(55" plus 5 gives
            // "(555) " with pos 6; "(555) 55" plus 5 gives "(555) 555-" with pos 10; and 13
            // characters grow to 14. At 14 or more characters nothing is appended and pos ends at
            // 14.
            for (int i = 0, j = text.Length; i < j + 1; i++)
            {
                switch (i)
                {
                    case 0:
                        if (i == j)
                            text = $"({ ch }";
                        pos = 2;
                        break;
                    case 1:
                        if (i == j)
                            text += ch;
                        pos = 2;
                        break;
                    case 2:
                        if (i == j)
                            text += ch;
                        pos = 3;
                        break;
                    case 3:
                        if (i == j)
                            text += $"{ ch }) ";
                        pos = 6;
                        break;
                    // Lengths 1, 4, 5 and 9 do not arise from typing digits in sequence. These
                    // cases add the missing punctuation together with the digit, so "(555" plus 1
                    // gives "(555) 1".
                    case 4:
                        if (i == j)
                            text += $") { ch }";
                        pos = 7;
                        break;
                    case 5:
                        if (i == j)
                            text += " " + ch;
                        pos = 7;
                        break;
                    case 6:
                        if (i == j)
                            text += ch;
                        pos = 7;
                        break;
                    case 7:
                        if (i == j)
                            text += ch;
                        pos = 8;
                        break;
                    case 8:
                        if (i == j)
                            text += $"{ ch }-";
                        pos = 10;
                        break;
                    case 9:
                        if (i == j)
                            text += $"-{ ch }";
                        pos = 11;
                        break;
                    case 10:
                        if (i == j)
                            text += ch;
                        pos = 11;
                        break;
                    case 11:
                        if (i == j)
                            text += ch;
                        pos = 12;
                        break;
                    case 12:
                        if (i == j)
                            text += ch;
                        pos = 13;
                        break;
                    case 13:
                        if (i == j)
                            text += ch;
                        pos = 14;
                        break;
                }
            }
            // The digit is returned even when nothing was appended.
            return ch;
        }
    }
}
