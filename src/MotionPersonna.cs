/*
 * Keeps a single instance of the animated persona. It remembers the pose at Start as the default
 * that GameManager returns it to, and it holds one coroutine handle that marks whether a movement
 * may begin.
 */
using UnityEngine;

public class MotionPersonna : MonoBehaviour
{
    [SerializeField] private Vector3 defaultPosition;
    [SerializeField] private Quaternion defaultRotation;
    [SerializeField] private float currentSpeed;

    private Coroutine currentCoroutine;



    private static MotionPersonna _instance;
    public static MotionPersonna Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        if (_instance == null)
        { _instance = this; }
        else
        { Destroy(transform.gameObject); }
    }
    public void SetCurrentCoroutine(Coroutine value)
    {
        currentCoroutine = value;
    }

    /// <summary>
    /// True only while no coroutine handle is stored; StopCurrentCoroutine clears the handle.
    /// </summary>
    public bool GetMovementStartAvailability()
    {
        return currentCoroutine == null;
    }

    public void StopCurrentCoroutine()
    {
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine); 
            currentCoroutine = null;
        }
    }
    
    void Start()
    {
        // Captured at Start, so later moves do not change the default pose.
        defaultPosition = transform.position;
        defaultRotation = transform.rotation;
    }

    public void UpdateCurrentSpeed(float value)
    {
        currentSpeed = value;
    }

    public Quaternion GetDefaultOrientation()
    {
        return defaultRotation;
    }
    public Vector3 GetDefaultPostion()
    {
        return defaultPosition;
    }

    private void Update()
    {
    }
}
