/*
 * Static coroutine helpers for tweening and waiting. The Move overloads build a per-frame callback
 * that lerps a position and hand it to Animation, which runs as a coroutine on the MonoBehaviour
 * found on the target or on the starter. The wait helpers pause in real time or for a count of
 * end-of-frame yields, and can call back afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class CoroutineUtility
{
    public static void Move(Transform target, Vector3 startPosition, Vector3 endPosition,float duration)
    {
        target.GetComponent<MonoBehaviour>()?.StartCoroutine(Animation(duration, (delta) => 
        { target.transform.position = Vector3.Lerp(startPosition, endPosition, delta); }));
    }

    /// <summary>
    /// Lets an object without its own MonoBehaviour be moved by a coroutine started on another
    /// object.
    /// </summary>
    public static void Move(Transform CoroutineStarter, Transform target, Vector3 startPosition, Vector3 endPosition, float duration)
    {
        CoroutineStarter.GetComponent<MonoBehaviour>()?.StartCoroutine(Animation(duration, (delta) =>
        { target.transform.position = Vector3.Lerp(startPosition, endPosition, delta); }));
    }

    public static void Move(Transform target, Vector3 startPosition, Vector3 endPosition, float duration,AnimationCurve curve)
    {
        target.GetComponent<MonoBehaviour>()?.StartCoroutine(Animation(duration, (delta) =>
        { target.transform.position = Vector3.Lerp(startPosition, endPosition, curve.Evaluate(delta)); }));
    }


    /// <summary>
    /// Feeds callback a progress fraction: 0 first, then time/duration each frame, then exactly 1.
    /// With duration 1 and frames of 0.4 s the values are 0, 0.4, 0.8, 1.2, 1, and Vector3.Lerp
    /// clamps the 1.2. A duration of 0 or less skips the loop and gives just 0 and 1.
    /// </summary>
    public static IEnumerator Animation(float duration, Action<float> callback)
    {
        float time = 0;
        callback(0);
        while (time < duration)
        {
            time += Time.deltaTime;
            callback(time / duration);
            yield return new WaitForEndOfFrame();
        }
        callback(1);

    }

    public static IEnumerator Animation(float duration, Action callback)
    {
        float time = 0;
        // A duration of -1 runs callback every frame until the coroutine is stopped from outside.
        if (duration != -1)
        {
            while (time < duration)
            {
                time += Time.deltaTime;
                callback();
                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            while (true)
            {
                callback();
                yield return new WaitForEndOfFrame();
            }
        }
    }

    public static IEnumerator WaitForSeconds(float time)
    {
        // Realtime wait, so Time.timeScale does not stretch it.
        yield return new WaitForSecondsRealtime(time);
    }


    public static IEnumerator WaitForSeconds(float time,Action callback)
    {
        yield return new WaitForSecondsRealtime(time);
        callback();
    }


    public static IEnumerator WaitForFrame(int frameAmount)
    {
        // A count of 0 or less finishes without waiting.
        for (int i = 0;  i < frameAmount; i++)
        {
            yield return new WaitForEndOfFrame();
        }
    }
    
    public static IEnumerator WaitForFrame(int frameAmount,Action callback)
    {
        for (int i = 0; i < frameAmount; i++)
        {
            yield return new WaitForEndOfFrame();
        }
        callback();
    }
}
