// Stand-in for UI Extensions' line renderer (UnityEngine.UI.Extensions): keeps the points it would
// draw.
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : Graphic
    {
        [SerializeField] Vector2[] m_points = new Vector2[0];
        [SerializeField] float lineThickness = 2;
        public Vector2[] Points { get => m_points; set => m_points = value ?? new Vector2[0]; }
        public float LineThickness => lineThickness;
    }
}
