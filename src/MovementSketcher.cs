/*
 * Draws a preview of a movement's shape as a UI polyline. Draw clears the line and calls one shape
 * method. Each shape method computes points in about -1..1, scaled by InverseLerp of the amplitude
 * between minAmplitude and maxAmplitude, and AddPoint converts each point to canvas units and
 * appends it. minAmplitude is never assigned here, so it stays 0 and amplitude 0 draws at scale 0.
 * ARC keeps its last angles in lastMinAngle and lastMaxAngle to decide whether to redraw. Awake
 * sets maxAmplitude from GameManager before any drawing.
 */
using UnityEngine;
using NAudio.Wave;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;

public class MovementSketcher : MonoBehaviour
{
    float maxAmplitude = 8.1f;
    float offset = 0.02f;
    float lastAmplitude = -1;
    float minAmplitude;
    float lastMinAngle;
    float lastMaxAngle;

    [SerializeField]
    UILineRenderer ShapeLineRenderer;

    [SerializeField]
    RectTransform Canvas;

	void Awake()
    {
        // offset grows with line thickness; for example, thickness 2 gives 0.1. Adding it to
        // maxAmplitude makes an amplitude equal to GameManager's MaxAmplitude map to slightly
        // under 1.
        offset = ShapeLineRenderer.LineThickness * 0.05f;
        maxAmplitude = GameManager.Instance.MaxAmplitude + offset;
	}

    public void AddPoint(float x, float y)
    {
        // Points is replaced as a whole array, so every add copies all existing points into an
        // array one longer and writes the new point last.
        Vector2[] points = new Vector2[ShapeLineRenderer.Points.Length + 1];
        for (uint i = 0; i < ShapeLineRenderer.Points.Length; ++i)
        {
            points[i] = ShapeLineRenderer.Points[i];
        }
        // Inputs run from -1 to 1 around the centre; for example, x 0.5 on an 800-wide rect gives
        // 200.
        float xx = x * (Canvas.rect.width / 2f);
        float yy = y * (Canvas.rect.height / 2f);
        points[ShapeLineRenderer.Points.Length] = new Vector2(xx, yy);

        ShapeLineRenderer.Points = points;
    }

    public void Clear()
    {
        ShapeLineRenderer.Points = new Vector2[0];
    }

    public void ChangeColor(Color color)
    {
        ShapeLineRenderer.color = color;
    }

    /// <summary>
    /// startAngle and endAngle are used only by ARC.
    /// </summary>
    public void Draw(MovementType type, float amplitude, float startAngle = 30f, float endAngle = 170f)
    {
        
        // PAUSE and any type not listed draw nothing and leave the current line untouched.
        switch (type)
        {
            
            case MovementType.LINEAR:
                // Clearing first leaves only the new shape on the line.
                Clear();
                DrawLinear(amplitude);
                break;

            case MovementType.SINUSOID:
                Clear();
                DrawSinusoid(amplitude);
                break;

            case MovementType.ELLIPSOID:
                Clear();
                DrawEllipsoid(amplitude);
                break;

            case MovementType.ARC:
                Debug.Log("U^pdate ARC");
                Debug.Log($"lastMinAngle : {lastMinAngle} ; lastMaxAngle : {lastMaxAngle}");
                // ARC is redrawn when the amplitude differs from lastAmplitude or an angle moved
                // more than 10 degrees. lastAmplitude is never updated here and no amplitude is -1,
                // so every amplitude redraws.
                if (lastAmplitude != amplitude || Mathf.Abs(lastMinAngle - startAngle) > 10f || Mathf.Abs(lastMaxAngle - endAngle) > 10f) // Nouvel amplitude
                {
                    Debug.Log("aaaaaaaa");
                    Clear();
                    DrawArc(amplitude, startAngle, endAngle);
                    lastMinAngle = startAngle;
                    lastMaxAngle = endAngle;
                }
                break;

			case MovementType.SPIRAL:
				Clear();
				DrawSpiral(amplitude);
				break;
            case MovementType.LEMNISCATE:
                Clear();
                DrawLemniscate(amplitude);
				break;

            default:
                break;
        }

    }

    public void DrawLinear(float amplitude)
    {
        // Three points on the horizontal axis, from -s through the centre to s, where s is the
        // amplitude scale; for example, amplitude 4.05 against a maxAmplitude of 8.1 gives s 0.5.
        AddPoint(-1 * Mathf.InverseLerp(minAmplitude, maxAmplitude, amplitude), 0);
        AddPoint(0, 0);
        AddPoint(1 * Mathf.InverseLerp(minAmplitude, maxAmplitude, amplitude), 0);
    }

    public void DrawSinusoid(float amplitude)
    {
        // x steps by 0.1 from -0.9 while below 1, giving about 19 points; sin(4x) covers a bit
        // more than one period. Scaling against maxAmplitude + 1 makes this curve slightly smaller
        // than the other shapes at the same amplitude.
        for (float x = -0.9f; x < 1; x+= 0.1f)
        {
            float y = Mathf.Sin(x * 4) * Mathf.InverseLerp(minAmplitude, maxAmplitude + 1, amplitude);
            AddPoint(x * Mathf.InverseLerp(minAmplitude, maxAmplitude + 1, amplitude), y);
        }
        
    }

    public void DrawEllipsoid(float amplitude)
    {
        // A circle of radius s. The loop's last point, at i = segments, already lands on the
        // start, and the point added after the loop repeats it, since 0 / segments is integer 0.
        int segments = 62;

        for (int i = 0; i <= segments; i++)
        {
            float x = Mathf.Cos((float)i / segments * Mathf.PI * 2) * Mathf.InverseLerp(minAmplitude,maxAmplitude, amplitude);
            float y = Mathf.Sin((float)i / segments * Mathf.PI * 2) * Mathf.InverseLerp(minAmplitude, maxAmplitude, amplitude);
            AddPoint(x, y);
        }
        // Fermer l'ellipsoide en ajoutant un point à la fin pour relier au début
        float lastX = Mathf.Cos(0 / segments * Mathf.PI * 2) * Mathf.InverseLerp(minAmplitude, maxAmplitude, amplitude);
        float lastY = Mathf.Sin(0 / segments * Mathf.PI * 2) * Mathf.InverseLerp(minAmplitude, maxAmplitude, amplitude);
        AddPoint(lastX, lastY);
    }
    public void DrawArc(float amplitude, float startAngle, float endAngle)
    {
        int segments = 64;

        for (int i = 0; i <= segments; i++)
        {
            // t goes from 0 to 1 over 65 points, interpolating the angle from startAngle to
            // endAngle in degrees.
            float t = (float)i / segments;
            float x = Mathf.Cos(Mathf.Lerp(startAngle, endAngle, t) * Mathf.Deg2Rad) * Mathf.InverseLerp(minAmplitude, maxAmplitude, amplitude);
            float y = Mathf.Sin(Mathf.Lerp(startAngle, endAngle, t) * Mathf.Deg2Rad) * Mathf.InverseLerp(minAmplitude, maxAmplitude, amplitude);
            AddPoint(x, y);
        }
    }

	public void DrawSpiral(float amplitudeMax)
	{
		int segments = 64;
		// The radius starts at a tenth of amplitudeMax and grows by amplitudeMax/64 per point
		// until it passes amplitudeMax, while 71 points make about 1.1 turns; for example,
		// amplitudeMax 6.4 starts at 0.64 and adds 0.1 each step.
		float incrementAmplitude = amplitudeMax * 0.1f;
		float amplitude = incrementAmplitude;
		for (int i = 0; i <= segments + segments*0.1f; i++)
		{
			float x = Mathf.Cos((float)i / segments * Mathf.PI * 2) * Mathf.InverseLerp(minAmplitude, maxAmplitude, amplitude);
			float y = Mathf.Sin((float)i / segments * Mathf.PI * 2) * Mathf.InverseLerp(minAmplitude, maxAmplitude, amplitude);
			AddPoint(x, y);
			if(amplitude <= amplitudeMax)
			{
				amplitude += amplitudeMax / segments;
			}
		}
	}


    public void DrawLemniscate(float amplitude)
    {
        // i runs to just under 7, slightly past 2π, so the figure-eight closes. Passing y before x
        // puts the two loops side by side horizontally.
        for (float i = 0; i < 7; i+= 0.1f)
        {
            Vector2 point = new Vector2(
                Mathf.Cos(i) * Mathf.Sin(i) / (1 + Mathf.Sin(i) * Mathf.Sin(i)) * Mathf.InverseLerp(minAmplitude, maxAmplitude, amplitude),
                Mathf.Cos(i) / (1 + Mathf.Sin(i) * Mathf.Sin(i)) * Mathf.InverseLerp(minAmplitude, maxAmplitude, amplitude)
            );
            AddPoint(point.y, point.x);
        }
    }
}
