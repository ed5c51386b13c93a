/*
 * Routes a requested movement type to the matching looping animation in Movements, applied to
 * MotionPersonna's transform, and records which type was chosen. A single instance is kept as a
 * scene singleton set in Awake. Callers reach it through Instance, call Select with a Movement
 * description, a speed and an amplitude, and can then read CurrentType or LastPlayedType.
 */
using UnityEngine;

public class MovementSelector : MonoBehaviour
{
    [SerializeField]
    private float angularSpeed;

    [SerializeField]
    private float angleAmplitude;

    [SerializeField]
    private float movementDuration;

    [SerializeField]
    private float startingAngle;
    
    [SerializeField]
    private float endingAngle;
    
    [SerializeField]
    private float startingAmplitude;

    [SerializeField]
    private float endingAmplitude;
    
    

    /// <summary>
    /// Holds the first MovementSelector to wake; Instance returns null until some Awake has run.
    /// </summary>
    private static MovementSelector _instance;

    /// <summary>
    /// In every recognized case of Select both type fields get the same value, and an unrecognized
    /// type leaves both untouched.
    /// </summary>
    private MovementType _lastPlayedType;
    private MovementType _currentType;

    public static MovementSelector Instance => _instance;

    private void Awake()
    {
        // The first instance claims the slot. A later one destroys its whole GameObject, not only
        // this component.
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            Destroy(transform.gameObject);
        }
    }

    public MovementType LastPlayedType => _lastPlayedType;

    public MovementType CurrentType => _currentType;

    /// <summary>
    /// Each recognized type sets the type fields and starts that type's coroutines on
    /// MotionPersonna. Speed is handed over in degrees per second, and each Movements routine does
    /// its own conversion to radians. An unknown type only logs an error.
    /// </summary>
    public void Select(Movement movement, float speed, float amplitude)
    {
        var duration = 1f;
        switch (movement.type)
        {
            // Linear, sinusoid, lemniscate and spiral also pass the movement's rotationAngle,
            // which turns the trajectory about the vertical axis; ellipsoid takes none.
            case MovementType.LINEAR:
                _currentType = MovementType.LINEAR;
                Movements.SmoothedLinearMovement(
                    MotionPersonna.Instance.transform, movement.forward,
                    amplitude, speed, movement.rotationAngle, duration);
                _lastPlayedType = MovementType.LINEAR;
                break;

            case MovementType.ELLIPSOID:
                _currentType = MovementType.ELLIPSOID;
                Movements.EllipsoidMovement(MotionPersonna.Instance.transform, movement.forward, amplitude,
                    speed, duration);
                _lastPlayedType = MovementType.ELLIPSOID;
                break;

            case MovementType.SINUSOID:
                _currentType = MovementType.SINUSOID;
                Movements.SinusoidMovement(MotionPersonna.Instance.transform, movement.forward, amplitude,
                    speed, movement.rotationAngle, duration);
                _lastPlayedType = MovementType.SINUSOID;
                break;

            case MovementType.LEMNISCATE:
                _currentType = MovementType.LEMNISCATE;
                Movements.Lemniscate(MotionPersonna.Instance.transform, movement.forward, amplitude,
                    movement.rotationAngle, speed, duration);
                _lastPlayedType = MovementType.LEMNISCATE;
                break;

            case MovementType.SPIRAL:
                _currentType = MovementType.SPIRAL;
                Movements.Spiral(MotionPersonna.Instance.transform, movement.forward, amplitude,
                    movement.rotationAngle, speed, duration);
                _lastPlayedType = MovementType.SPIRAL;
                break;

            case MovementType.ARC:
                _currentType = MovementType.ARC;
                Movements.ArcMovement(MotionPersonna.Instance.transform, movement.forward,
                    amplitude, movement.startingAngle,
                    movement.endingAngle, speed, duration);
                _lastPlayedType = MovementType.ARC;
                break;

            // Random gets an amplitude range of 0 to the requested amplitude and the full 0 to 360
            // degree sector.
            case MovementType.RANDOM:
                _currentType = MovementType.RANDOM;
                Movements.RandomMovement(MotionPersonna.Instance.transform, 0, amplitude, speed, 0, 360, duration);
                _lastPlayedType = MovementType.RANDOM;
                break;

            case MovementType.PAUSE:
                _currentType = MovementType.PAUSE;
                // Pause uses only speed, to glide back to the default pose.
                Movements.Pause(MotionPersonna.Instance.transform, speed);
                _lastPlayedType = MovementType.PAUSE;
                break;

            default:
                Debug.LogError("Movement '" + movement + "' not recognized.");
                break;
        }
    }

    void Update()
    {
    }
}
