using UnityEngine;

public static class TransformExtensions
{
    /// <summary>
    /// Searches the descendants depth first for the first one with this name; null when there is
    /// none.
    /// </summary>
    public static Transform FindDeepChild(this Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name)
                return child;
            Transform found = child.FindDeepChild(name);
            if (found != null)
                return found;
        }
        return null;
    }
}
