/*
 * Counts two elapsed times in scaled seconds, a session total and a per-movement time, as a single
 * scene-wide instance reached through Instance. Both advance in Update under one shared flag, so
 * every stop, pause or resume call affects both; the two start methods differ only in which
 * counter they zero first.
 */
using UnityEngine;

public class Chrono : MonoBehaviour
{
    private static Chrono _instance;
    [SerializeField] private float sessionTime;
    [SerializeField] private float movementTime;
    [SerializeField] private bool isChronoStarted = false;

    public static Chrono Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// A second copy destroys its own GameObject, so Instance keeps pointing at the first one
    /// awake.
    /// </summary>
    void Awake()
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


    public float CurrentMovementTime
    {
        get { return movementTime; }
    }
    public float SessionTime
    {
        get { return sessionTime; }
    }



    // Start is called before the first frame update
    void Start()
    {
        movementTime = 0;
        sessionTime = 0;
        isChronoStarted = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (isChronoStarted)
        {
            // Both use scaled Time.deltaTime, so they freeze while the time scale is zero.
            sessionTime += Time.deltaTime;
            movementTime += Time.deltaTime;
        }
    }
    public void StartMovementChrono()
    {
        movementTime = 0;
        isChronoStarted = true;
    }
    public void StartGlobalChrono()
    {
        sessionTime = 0;
        isChronoStarted = true;
    }
    public void StopMovementChrono()
    {
        isChronoStarted = false;
    }

    public void StopGlobalChrono()
    {
        isChronoStarted = false;
    }

    public void PauseChrono()
    {
        isChronoStarted = false;
    }
    public void ResumeChrono()
    {
        isChronoStarted = true;
    }
    public float GetCurrentMovementTime()
    {
        return movementTime;
    }

    public void ResetMovementChrono()
    {
        movementTime = 0;
    }
}
