/*
 * Records force plate readings for debugging. Pressing the T key starts ParseWeight for 15
 * seconds, which samples the four corner weights of the left and right platforms from the current
 * device every frame and appends them as one semicolon-separated row. When time is up, the whole
 * text is written to WeightResult.csv in the streaming assets folder, replacing any earlier file.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Solvira.Device.Platform;
using Solvira.Device.Platform.Internal;
using Solvira.Device.Platform.Internal.StaticVR;

public class MotionParsing : MonoBehaviour
{

    private static MotionParsing _instance;

    public static MotionParsing Instance
    {
        get { return _instance; }
    }


    void Awake()
    {
        if (_instance == null)
        { _instance = this; }
        else
        { Destroy(transform.gameObject); }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown("t"))
        {
            // Each press starts an independent recording.
            StartCoroutine(ParseWeight(15));
        }
    }

    public IEnumerator ParseWeight(float duration)
    {
        string csv = "";
        float time = 0;
        Debug.Log("Writing datas");

        while (time < duration)
        {

            // Row layout: elapsed time, then left top-left, top-right, bottom-right, bottom-left,
            // then the right plate in the same order; the first row's time is 0 because time grows
            // only after it is written.
            csv += time.ToString() + ";";

            // The explicit cast throws if the current device is of another type, which ends the
            // coroutine before anything is written.
            csv += (((ForcePlateDevice_KFORCEPlates)StaticVR_Manager.CurrentForcePlateDevice).GetLeftPlatformWeight(PlatformWeightFlag.TopLeft)) + ";";
            csv += (((ForcePlateDevice_KFORCEPlates)StaticVR_Manager.CurrentForcePlateDevice).GetLeftPlatformWeight(PlatformWeightFlag.TopRight)) + ";";
            csv += (((ForcePlateDevice_KFORCEPlates)StaticVR_Manager.CurrentForcePlateDevice).GetLeftPlatformWeight(PlatformWeightFlag.BottomRight)) + ";";
            csv += (((ForcePlateDevice_KFORCEPlates)StaticVR_Manager.CurrentForcePlateDevice).GetLeftPlatformWeight(PlatformWeightFlag.BottomLeft)) + ";";

            csv += (((ForcePlateDevice_KFORCEPlates)StaticVR_Manager.CurrentForcePlateDevice).GetRightPlatformWeight(PlatformWeightFlag.TopLeft)) + ";";
            csv += (((ForcePlateDevice_KFORCEPlates)StaticVR_Manager.CurrentForcePlateDevice).GetRightPlatformWeight(PlatformWeightFlag.TopRight)) + ";";
            csv += (((ForcePlateDevice_KFORCEPlates)StaticVR_Manager.CurrentForcePlateDevice).GetRightPlatformWeight(PlatformWeightFlag.BottomRight)) + ";";
            csv += (((ForcePlateDevice_KFORCEPlates)StaticVR_Manager.CurrentForcePlateDevice).GetRightPlatformWeight(PlatformWeightFlag.BottomLeft)) + "\n";

            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }


        File.WriteAllText(Application.streamingAssetsPath + "/WeightResult.csv", csv);
        Debug.Log("FINI");
    }
}
