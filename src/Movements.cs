/*
 * Moves a target transform along looping trajectories: a linear swing, a sinusoid with a vertical
 * bob, a circle, a spiral, a back-and-forth arc, a figure-eight lemniscate and a random wander,
 * plus a return to rest. Each public movement computes an entry pose and starts SmoothTransition,
 * which eases rotation and then position to that pose. Its callback then starts
 * AnimateLinearForever, whose per-frame lambda evaluates the curve at the elapsed time and writes
 * the pose, mostly through SetTarget. Coroutines run on the first MonoBehaviour found on the
 * target, and the pause state and limits are read from GameManager.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

public class Movements
{
    public static void SmoothedLinearMovement(
        Transform target,
        bool forward,
        float amplitudeAngle,
        float speed,
        float rotationAngle,
        float duration)
    {
        // Q: Why multiplying the speed by 1.5?
        // A: Because experimentally, it has been observed that the actual
        //    speed corresponds to 2/3 of the required speed.
        Debug.Log("Speed : " + speed);
        speed *= 1.5f;
        //Convert degrees to radians
        speed *= Mathf.Deg2Rad;

        // Sin(0) is 0, so the entry rotation is the rest orientation. The x and z swap on the next
        // line mirrors the swap SetTarget applies each frame, so the entry and loop poses agree.
        var angleToReach =
            Quaternion.AngleAxis(rotationAngle, Vector3.up) * new Vector3(
                Mathf.Sin(0f) * amplitudeAngle, 0, 0);
        angleToReach = new Vector3(angleToReach.z, 0, angleToReach.x);

        // If the target has no MonoBehaviour, the null-conditional skips StartCoroutine and
        // nothing moves.
        target.GetComponent<MonoBehaviour>()?.StartCoroutine(SmoothTransition(target, speed, Quaternion.Euler(angleToReach), Vector3.zero, () =>
        {
            target.GetComponent<MonoBehaviour>()?.StartCoroutine(AnimateLinearForever(forward, time =>
            {
                // The target swings sinusoidally about an axis turned by rotationAngle around Y,
                // with position passed back unchanged. For a requested 60 degrees per second,
                // speed becomes 90 degrees, about 1.571 rad/s, so one full swing lasts 2π/1.571 =
                // 4 seconds.
                var angle = Quaternion.Euler(Quaternion.AngleAxis(rotationAngle, Vector3.up) * new Vector3(
                    Mathf.Sin(time * speed) * amplitudeAngle,
                    0,
                    0));

                SetTarget(target, target.position, angle);
            }));
        }));
    }


    public static void SinusoidMovement(
        Transform target,
        bool forward,
        float amplitudeAngle,
        float speed,
        float rotationAngle,
        float duration)
    {
        // Diagonal orientations cap amplitude at 8 and speed at 160 degrees per second. The test
        // is exact equality, so only exactly ±45 or ±135 match.
        if (Mathf.Abs(rotationAngle) == 45 || Mathf.Abs(rotationAngle) == 135)
        {
            amplitudeAngle = Mathf.Min(8, amplitudeAngle);
            speed = Mathf.Min(160, speed);
        }

        speed *= Mathf.Deg2Rad;

        // The bob height scales with amplitude: 1 gives 0 and GameManager.MaxAmplitude gives
        // 0.075. InverseLerp clamps any value outside that range.
        var upwardAmplitude = Mathf.InverseLerp(1, GameManager.Instance.MaxAmplitude, amplitudeAngle) * 0.075f;

        var angleToReach =
            Quaternion.AngleAxis(rotationAngle, Vector3.up) *
            new Vector3(Mathf.Sin(0f) * (amplitudeAngle / 2), 0, 0);

        angleToReach = new Vector3(angleToReach.z, 0, angleToReach.x);

        // The entry rotation is the rest orientation because Sin(0) is 0. The entry position lifts
        // the target to Cos(0) times upwardAmplitude, the top of the bob, and keeps x and z.
        target.GetComponent<MonoBehaviour>()?.StartCoroutine(
            SmoothTransition(target, speed, Quaternion.Euler(angleToReach), new Vector3(target.transform.position.x,
                    Mathf.Cos(0f) * upwardAmplitude,
                    target.transform.position.z),
                () => target.GetComponent<MonoBehaviour>()?.StartCoroutine(
                    AnimateLinearForever(forward, time =>
                    {
                        var angle =
                            Quaternion.Euler(Quaternion.AngleAxis(rotationAngle, Vector3.up) * new Vector3(
                                Mathf.Sin(time * speed) * amplitudeAngle,
                                0,
                                0));

                        // Height follows cosine while the swing follows sine of the same phase, a
                        // quarter period apart. The target is at mid height at each extreme of the
                        // swing, and alternately at the top and bottom as it crosses the centre.
                        var nPosition = new Vector3(target.transform.position.x,
                            Mathf.Cos(time * speed) * upwardAmplitude,
                            target.transform.position.z);
                        SetTarget(target, nPosition, angle);
                    }))));
    }


    public static void Spiral(
        Transform target,
        bool forward,
        float amplitudeMax,
        float rotationAngle,
        float speed,
        float duration)
    {
        speed *= Mathf.Deg2Rad;
        var amplitudeAngle = 0f;
        // The radius starts at 0, so the entry pose is the rest orientation.
        var goingForward = true; //used to increase or to diminish after reaching the amplitude maximum 

        var angleToReach =
            new Vector3(Mathf.Cos(0f) * (amplitudeAngle / 2), 0, Mathf.Sin(0f) * (amplitudeAngle / 2));

        angleToReach = new Vector3(angleToReach.z, 0, angleToReach.x);

        target.GetComponent<MonoBehaviour>()?.StartCoroutine(SmoothTransition(target, speed,
            Quaternion.Euler(angleToReach), Vector3.zero, () => target.GetComponent<MonoBehaviour>()?.StartCoroutine(
                AnimateLinearForever(forward, time =>
                {
                    // While paused, this whole block is skipped, so the radius, direction and pose
                    // hold.
                    if (!GameManager.Instance.CheckIfTheGameIsPaused())
                    {
                        if (goingForward)
                        {
                            // The radius changes by speed in radians per second. At 90 degrees per
                            // second it grows about 1.571 per second, so with amplitudeMax 10 it
                            // climbs from 1 to 10 in roughly 5.7 seconds, then shrinks again.
                            amplitudeAngle += Time.deltaTime * speed;
                        }
                        else
                        {
                            amplitudeAngle -= Time.deltaTime * speed;
                        }

                        if (amplitudeAngle >= amplitudeMax)
                        {
                            amplitudeAngle = amplitudeMax;
                            goingForward = false;
                        }

                        // The floor is 10% of the maximum. On the first frame the radius is still
                        // near 0, so this clamp lifts it straight to the floor.
                        if (amplitudeAngle <= amplitudeMax * 0.1f)
                        {
                            amplitudeAngle = amplitudeMax * 0.1f;
                            goingForward = true;
                        }

                        // x and y trace a circle of the current radius, one turn every 2π/speed
                        // seconds. The changing radius turns that circle into an in-and-out
                        // spiral.
                        var x = Mathf.Cos(time * speed) * amplitudeAngle;
                        var y = Mathf.Sin(time * speed) * amplitudeAngle;

                        var angle =
                            Quaternion.Euler(Quaternion.AngleAxis(rotationAngle, Vector3.up) * new Vector3(x, 0, y));
                        SetTarget(target, target.position, angle);
                    }
                }))));
    }


    public static void EllipsoidMovement(
        Transform target,
        bool forward,
        float amplitudeAngle,
        float speed,
        float duration)
    {
        speed *= Mathf.Deg2Rad;

        // Amplitude is capped at 9. It drops to 8 when speed lies in the top tenth of
        // GameManager's range: with a range of 10 to 110, a speed of 105 gives 0.95 and is capped,
        // while 100 gives exactly 0.9 and is not.
        if (amplitudeAngle > 9)
        {
            amplitudeAngle = 9;
        }

        // Speed has already been converted to radians here, so it is compared in degrees per
        // second against GameManager's speed range.
        if (Mathf.InverseLerp(GameManager.Instance.MinSpeedValue,
                GameManager.Instance.MaxSpeedValue, speed * Mathf.Rad2Deg) > 0.9f)
        {
            amplitudeAngle = Mathf.Min(amplitudeAngle, 8);
        }

        // Cos(0) is 1, so the entry is Euler(0, 0, amplitude). This is what SetTarget's swap makes
        // of the loop's time-zero pose Euler(amplitude, 0, 0).
        var angleToReach = new Vector3(Mathf.Cos(0f) * amplitudeAngle, 0,
            Mathf.Sin(0f) * amplitudeAngle);
        angleToReach = new Vector3(angleToReach.z, 0, angleToReach.x);

        target.GetComponent<MonoBehaviour>()?.StartCoroutine(SmoothTransition(target, speed, Quaternion.Euler(angleToReach), Vector3.zero, () =>
        {
            target.GetComponent<MonoBehaviour>()?.StartCoroutine(AnimateLinearForever(forward, time =>
            {
                // This circle is not turned by any rotationAngle.
                var x = Mathf.Cos(time * speed) * amplitudeAngle;

                var y = Mathf.Sin(time * speed) * amplitudeAngle;

                var angle = Quaternion.Euler(x, 0, y);

                SetTarget(target, target.position, angle);
            }));
        }));
    }


    public static void ArcMovement(
        Transform target,
        bool forward,
        float amplitudeAngle,
        float startingAngle,
        float endingAngle,
        float speed,
        float duration)
    {
        // The clamps work in degrees: amplitude at most 9 and speed at most 160 degrees per
        // second. Speed stays in degrees here and is converted only for the entry transition.
        amplitudeAngle = Mathf.Min(amplitudeAngle, 9);
        speed = Mathf.Min(speed, 160);
        var time = 0f;
        var goingForward = true; //used to know to increase or descrease the angle (ccw or cw)

        var targetY = Mathf.Cos(startingAngle * Mathf.Deg2Rad) * amplitudeAngle;
        var targetX = Mathf.Sin(startingAngle * Mathf.Deg2Rad) * amplitudeAngle;
        // CalculateArcPerimeter with radius 1 equals the angular span in degrees, so totalTime is
        // the number of seconds per sweep. For example, 0 to 90 degrees at 45 degrees per second
        // gives 2 seconds.
        var totalTime = CalculateArcPerimeter(startingAngle, endingAngle, 1) / speed;

        // The entry puts sine on x and cosine on z. That is the order SetTarget produces when it
        // swaps the loop's Euler(cosine, 0, sine).
        target.GetComponent<MonoBehaviour>()?.StartCoroutine(SmoothTransition(target, speed * Mathf.Deg2Rad,
            Quaternion.Euler(targetX, 0, targetY), Vector3.zero, () =>
            {
                Debug.Log("Start " + target.rotation);
                // The sweep keeps its own clock, advanced only while the game is not paused,
                // instead of the time argument.
                target.GetComponent<MonoBehaviour>()?.StartCoroutine(AnimateLinearForever(forward, _ =>
                {
                    if (!GameManager.Instance.CheckIfTheGameIsPaused())
                    {
                        // The angle lerps from start to end over totalTime, or from end to start
                        // when goingForward is false, so the target rocks along the arc instead of
                        // circling.
                        var y = Mathf.Cos(
                            Mathf.Lerp(goingForward ? startingAngle : endingAngle,
                                goingForward ? endingAngle : startingAngle, time / totalTime) *
                            Mathf.Deg2Rad) * amplitudeAngle;
                        var x = Mathf.Sin(
                            Mathf.Lerp(goingForward ? startingAngle : endingAngle,
                                goingForward ? endingAngle : startingAngle, time / totalTime) *
                            Mathf.Deg2Rad) * amplitudeAngle;

                        var angle = Quaternion.Euler(y, 0, x);
                        SetTarget(target, target.position, angle);
                        time += Time.deltaTime;
                        // Reaching totalTime flips the direction and resets the clock, so each
                        // sweep starts where the previous one ended.
                        if (time >= totalTime)
                        {
                            goingForward = !goingForward;
                            time = 0;
                        }
                    }
                }));
            }));
    }


    public static void Lemniscate(
        Transform target,
        bool forward,
        float amplitudeAngle,
        float rotationAngle,
        float speed,
        float duration)
    {
        // Speed is capped at 160 degrees per second before it is converted to radians.
        speed = Mathf.Min(speed, 160) * Mathf.Deg2Rad;
        var amplitudeClamped = Mathf.InverseLerp(2f, GameManager.Instance.MaxAmplitude, amplitudeAngle);
        // Amplitude is remapped into 2 to 8. With MaxAmplitude 10, a requested 6 gives 0.5 and so
        // 5; anything at or below 2 gives 2.
        amplitudeAngle = Mathf.Lerp(2, 8, amplitudeClamped);

        Debug.Log("Lemnisate amplitude: " + amplitudeAngle);

        // The curve at fraction 0 is (-1, 0), so the entry rotation is Euler(0, 0, -amplitude).
        var angleToReach = CalculateLemniscatePosition(0) * amplitudeAngle;

        target.GetComponent<MonoBehaviour>()?.StartCoroutine(SmoothTransition(target, speed, Quaternion.Euler(angleToReach.y, 0, angleToReach.x), Vector3.zero, () =>
        {
            target.GetComponent<MonoBehaviour>()?.StartCoroutine(AnimateLinearForever(forward, time =>
            {
                // One loop of the figure-eight lasts LemniscateDistance divided by speed in
                // radians per second.
                var lemniscatePerimeter = (GameManager.Instance.LemniscateDistance / speed);
                // The C# remainder keeps the sign of time. When forward is false, time goes
                // negative, the fraction is negative, and CalculateLemniscatePosition traces the
                // curve backwards.
                var position = CalculateLemniscatePosition((time / lemniscatePerimeter) % 1);

                var angle =
                    Quaternion.Euler(Quaternion.AngleAxis(rotationAngle, Vector3.up) *
                                            new Vector3(position.x, 0, position.y) * amplitudeAngle);

                SetTarget(target, target.position, angle);
            }));
        }));
    }


    /// <summary>
    /// Glides to MotionPersonna's default orientation and then its default position, then starts a
    /// coroutine that only yields each frame.
    /// </summary>
    public static void Pause(Transform target, float speed)
    {
        speed *= Mathf.Deg2Rad;
        target.GetComponent<MonoBehaviour>()?.StartCoroutine(SmoothTransition(target, speed, MotionPersonna.Instance.GetDefaultOrientation(), MotionPersonna.Instance.GetDefaultPostion(), () =>
        {
            target.GetComponent<MonoBehaviour>()?.StartCoroutine(WaitForever());
        }));
    }


    /// <summary>
    /// Sets position and rotation, then swaps the x and z Euler angles and zeroes y. For example,
    /// Euler(10, 0, 5) ends up as (5, 0, 10). The entry poses above are pre-swapped to match.
    /// </summary>
    public static void SetTarget(Transform target, Vector3 position, Quaternion rotation)
    {
        target.transform.position = position;
        target.transform.rotation = rotation;
        target.transform.eulerAngles = new Vector3(target.transform.eulerAngles.z, 0, target.transform.eulerAngles.x);
    }


    /// <summary>
    /// Uses the lemniscate of Bernoulli, x = cos s/(1+sin² s) and y = sin s cos s/(1+sin² s), with
    /// s running from -π to π as delta goes from 0 to 1. Delta 0 gives (-1, 0), 0.25 gives the
    /// crossing (0, 0), and 0.5 gives (1, 0). A negative delta runs s from π down to -π, tracing
    /// the curve in reverse.
    /// </summary>
    private static Vector2 CalculateLemniscatePosition(float delta)
    {
        float lBernoulliAngle;
        if (delta < 0)
        {
            delta = -delta;
            lBernoulliAngle = Mathf.Lerp(Mathf.PI, -Mathf.PI, delta % 1);
        }
        else
        {
            lBernoulliAngle = Mathf.Lerp(-Mathf.PI, Mathf.PI, delta % 1);
        }

        var sinOfLBernoulliAngle = Mathf.Sin(lBernoulliAngle);

        var t = Mathf.Cos(lBernoulliAngle) / (1 + (sinOfLBernoulliAngle * sinOfLBernoulliAngle));
        var q = Mathf.Cos(lBernoulliAngle) * Mathf.Sin(lBernoulliAngle) /
                        (1 + (sinOfLBernoulliAngle * sinOfLBernoulliAngle));
        return new Vector2(t, q);
    }

    /// <summary>
    /// Sums the chord lengths between points evenly spaced in parameter over one loop, which
    /// approximates the curve's length; more points get closer. A negative count is treated as 1.
    /// </summary>
    public static float CalculateLemniscatePerimeter(int points = 100)
    {
        var perimeter = 0f;

        if (points < 0)
        {
            points = 1;
        }

        var step = 1f / points;
        var current = 0f;
        while (current < 1f)
        {
            var current_point = CalculateLemniscatePosition(current);
            var next_point = CalculateLemniscatePosition(current + step);
            perimeter += Vector2.Distance(current_point, next_point);

            current += step;
        }

        if (perimeter < 0f)
        {
            Debug.LogError("Lemniscate distance can't be negative");
            return -1f;
        }

        return perimeter;
    }

    /// <summary>
    /// The square root of a square is the absolute change of sin over each step. Sin rises across 0
    /// to 1, so the sum comes to about sin(1), roughly 0.84.
    /// </summary>
    public static float CalculateSinusoidPerimeter(int points = 100)
    {
        var perimeter = 0f;

        if (points < 0)
        {
            points = 1;
        }

        var step = 1f / points;
        var current = 0f;
        while (current < 1f)
        {
            var current_point = Mathf.Sin(current);
            var next_point = Mathf.Sin(current + step);
            perimeter += Mathf.Sqrt((current_point - next_point) * (current_point - next_point));

            current += step;
        }

        return perimeter;
    }


    /// <summary>
    /// Returns the distance between sin(-1) and sin(1), that is 2·sin(1), about 1.68.
    /// </summary>
    private static float CalculateLinearPerimeter()
    {
        var point1 = Mathf.Sin(-1);
        var point2 = Mathf.Sin(1);
        return Mathf.Sqrt((point1 - point2) * (point1 - point2));
    }


    /// <summary>
    /// Returns the circumference of a unit circle.
    /// </summary>
    private static float CalculateEllipsoidPerimeter()
    {
        return Mathf.PI * 2f;
    }


    /// <summary>
    /// The formula 2π·r·(Δ/360)·(180/π) simplifies to r·|angle2 − angle1|; radius 1 with 0 to 90
    /// gives 90.
    /// </summary>
    private static float CalculateArcPerimeter(float angle1, float angle2, float radius)
    {
        return 2f * Mathf.PI * radius * (Mathf.Abs(angle2 - angle1) / 360f) * Mathf.Rad2Deg;
    }

    private static IEnumerator SmoothTransition(
        Transform target,
        float speed,
        Quaternion angleToReach,
        Vector3 positionToReach,
        Action callback
    )
    {
        // Speed arrives in radians per second, is capped at 80 degrees per second, and is turned
        // back into radians. So t grows at most about 1.396 per second, and each phase takes at
        // least about 0.72 seconds.
        speed *= Mathf.Rad2Deg;
        Debug.Log("transition speed before treatment :" + speed);
        speed = Mathf.Min(speed, 80);

        Debug.Log("transition speed :" + speed);
        // smooth transition to the entry point of the movement
        // Convert to radians
        speed *= Mathf.Deg2Rad;

        var angleBeforeInit = target.rotation;
        var positionBeforeInit = target.position;

        // Smooth transition to reach the good orientation
        var t = 0f;
        // Lerp clamps t at 1, so the loop ends once t passes 1 and the pose is exact. A target
        // already at the pose skips the loop. The callback runs only after both phases finish.
        while (Quaternion.Angle(angleToReach, target.transform.rotation) > 0f)
        {
            target.transform.rotation =
                Quaternion.Lerp(angleBeforeInit, angleToReach, t);

            t += Time.deltaTime * speed;

            yield return new WaitForEndOfFrame();
        }

        // Smooth transition to reach the good position
        t = 0f;
        while (Vector3.Distance(positionToReach, target.transform.position) > 0f)
        {
            target.transform.position = Vector3.Lerp(positionBeforeInit, positionToReach, t);
            t += Time.deltaTime * speed;
            yield return new WaitForEndOfFrame();
        }

        callback();
    }

    /// <summary>
    /// Resets GameManager's motionPersonnaSpeed to 0 and calls back once with time 0. Then, every
    /// frame, time moves by deltaTime, downward when forward is false, and the callback runs again.
    /// While paused, time is frozen but the callback still runs. The loop never ends.
    /// </summary>
    private static IEnumerator AnimateLinearForever(bool forward, Action<float> callback)
    {
        GameManager.Instance.motionPersonnaSpeed = 0;
        var time = 0f;
        callback(time);

        for (;;)
        {
            if (!GameManager.Instance.CheckIfTheGameIsPaused())
            {
                if (forward)
                {
                    time += Time.deltaTime;
                }
                else
                {
                    time -= Time.deltaTime;
                }
            }

            callback(time);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Yields every frame without end.
    /// </summary>
    private static IEnumerator WaitForever()
    {
        for (;;)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Calls the callback every frame without end.
    /// </summary>
    private static IEnumerator WaitForever(Action callback)
    {
        for (;;)
        {
            callback();
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Lerps the rotation toward orientation using Animate's elapsed fraction. With a negative
    /// duration, delta is raw seconds, so the clamped lerp arrives after one second and holds
    /// there.
    /// </summary>
    public static void BackDefaultOrientation(Transform target, Quaternion orientation, float duration)
    {
        var startingRotation = target.rotation;

        target.GetComponent<MonoBehaviour>()?.StartCoroutine(Animate(duration, delta =>
        {
            target.transform.rotation =
                Quaternion.Lerp(startingRotation, orientation, delta);
        }));
    }

    /// <summary>
    /// Does the same as the overload above, with the position lerped alongside the rotation.
    /// </summary>
    public static void BackDefaultOrientation(Transform target, Quaternion orientation, Vector3 position,
        float duration)
    {
        var startingRotation = target.rotation;
        var startinPosition = target.position;
        target.GetComponent<MonoBehaviour>()?.StartCoroutine(Animate(duration, delta =>
        {
            target.transform.rotation =
                Quaternion.Lerp(startingRotation, orientation, delta);
            target.transform.position =
                Vector3.Lerp(startinPosition, position, delta);
        }));
    }

    /// <summary>
    /// Eases rotation and position with SmoothStep. Yielding on the inner coroutine makes the
    /// callback run only after the animation ends.
    /// </summary>
    public static IEnumerator MovementTransition(Transform target, Quaternion orientation, Vector3 position,
        float duration, Action callback)
    {
        var startingRotation = target.rotation;
        var startingPosition = target.position;

        yield return target.GetComponent<MonoBehaviour>()?.StartCoroutine(Animate(duration, delta =>
        {
            target.transform.rotation =
                Quaternion.Lerp(startingRotation, orientation, Mathf.SmoothStep(0f, 1f, delta));
            target.transform.transform.position =
                Vector3.Lerp(startingPosition, position, Mathf.SmoothStep(0f, 1f, delta));
        }));
        callback();
    }

    /// <summary>
    /// Calls back with 0 at once. A negative duration means forever: the callback gets raw elapsed
    /// seconds, advanced only while not paused. Otherwise it gets time/duration each frame, pause
    /// or not, and that can pass 1 on the last frame before a final 1. For example, duration 1 with
    /// 0.6-second frames gives 0, 0.6, 1.2, 1.
    /// </summary>
    private static IEnumerator Animate(float duration, Action<float> callback)
    {
        var time = 0f;
        callback(time);

        if (duration < 0f)
        {
            for (;;)
            {
                if (!GameManager.Instance.CheckIfTheGameIsPaused())
                {
                    time += Time.deltaTime;
                    callback(time);
                }

                yield return new WaitForEndOfFrame();
            }
        }

        // The callback gets the elapsed fraction of the duration, so callers can lerp with it.
        while (time < duration)
        {
            time += Time.deltaTime;
            callback(time / duration);

            yield return new WaitForEndOfFrame();
        }

        callback(1);
    }

    /// <summary>
    /// Uses the same timing but passes no argument, makes no initial or final call, and honours
    /// pause only in the endless mode.
    /// </summary>
    public static IEnumerator Animate(float duration, Action callback)
    {
        var time = 0f;

        if (duration < 0f)
        {
            for (;;)
            {
                if (!GameManager.Instance.CheckIfTheGameIsPaused())
                {
                    time += Time.deltaTime;
                    callback();
                }

                yield return new WaitForEndOfFrame();
            }
        }

        while (time < duration)
        {
            time += Time.deltaTime;
            callback();

            yield return new WaitForEndOfFrame();
        }
    }

    public static void RandomMovement(Transform target, float amplitudeMin, float amplitudeMax, float speed,
        float angleMin, float angleMax, float duration)
    {
        // Speed in radians per second is how fast t covers a segment, so one segment takes 1/speed
        // seconds; 90 degrees per second gives about 0.64 seconds.
        speed *= Mathf.Deg2Rad;
        Vector2 startingPoint;
        var direction = new Vector3(1, 0, 1);
        var t = 0f;

        // The start pose is the point at angleMin on the circle of radius amplitudeMin.
        target.GetComponent<MonoBehaviour>()?.StartCoroutine(SmoothTransition(target, speed, Quaternion.Euler(Mathf.Cos(angleMin * Mathf.Deg2Rad) * amplitudeMin * direction.x, 0,
            Mathf.Sin(angleMin * Mathf.Deg2Rad) * amplitudeMin *
            direction.z), Vector3.zero, () => // start on the trajectory
        {
            // generate a first triple of points
            var controlPoint1 = ComputeRandomPoint(angleMin, angleMax, amplitudeMin, amplitudeMax);
            var controlPoint2 = ComputeRandomPoint(angleMin, angleMax, amplitudeMin, amplitudeMax);
            var controlPoint3 = ComputeRandomPoint(angleMin, angleMax, amplitudeMin, amplitudeMax);

            // calculate the two first director vector :
            // 1 : vector that directs p1p2
            // 2 : vector that directs p2p3
            // each time a new point is computed, the vector is recalculated
            var directorVector1 = controlPoint2 - controlPoint1;
            var directorVector2 = controlPoint3 - controlPoint2;

            target.GetComponent<MonoBehaviour>()?.StartCoroutine(AnimateLinearForever(true, time =>
            {
                // Min below pins t at exactly 1, so this equality fires once per segment. The
                // points then shift down and a new third point is drawn.
                if (t == 1f)
                {
                    t = 0;
                    controlPoint1 = controlPoint2;
                    controlPoint2 = controlPoint3;
                    // controlPoint2 goes in as previousPoint and controlPoint1 as point, so the
                    // heading used runs from the newer point back to the older one.
                    controlPoint3 = GetRandomPointFromPoint(controlPoint2, controlPoint1, 60f, angleMin, angleMax,
                        amplitudeMin, amplitudeMax);
                    directorVector1 = controlPoint2 - controlPoint1;
                    directorVector2 = controlPoint3 - controlPoint2;
                }

                t = Mathf.Min(t + speed * Time.deltaTime, 1f);
                // The pose blends along the segment from controlPoint1 to controlPoint2.
                startingPoint = Vector2.Lerp(controlPoint1, controlPoint2, t);
                // The rotation is written directly, without SetTarget's axis swap.
                target.transform.rotation = Quaternion.Euler(startingPoint.x, 0, startingPoint.y);
            }));
        }));
    }

    /// <summary>
    /// Draws a uniformly random angle and radius within the limits and converts from polar to
    /// Cartesian. For example, angle 90 and radius 5 give about (0, 5).
    /// </summary>
    private static Vector2 ComputeRandomPoint(float angleMin, float angleMax, float amplitudeMin, float amplitudeMax)
    {
        var targetAngle = UnityEngine.Random.Range(angleMin, angleMax);
        var targetAmplitude = UnityEngine.Random.Range(amplitudeMin, amplitudeMax);
        Debug.Log("targetAngle : " + targetAngle + " taregtAmplitude : " + targetAmplitude);
        return new Vector2(
            Mathf.Cos(targetAngle * Mathf.Deg2Rad) * targetAmplitude,
            Mathf.Sin(targetAngle * Mathf.Deg2Rad) * targetAmplitude);
    }

    // Q: Why asking about amplitude *and* angles?
    // A: There is a huge difference between the smoothness of the continuous
    //    transition in Polar and Euclidean coordinates. For instance, to go
    //    from θ_1 to θ_2 in Polar coordinates with a continuous speed, we need
    //    to travel θ_2 - θ_1 with a constant speed. However, to go from p_1 to
    //    p_2 in Euclidean coordinates, we need to do an arc of a circle. This
    //    induces a change of direction of the head, and as all Euclidean
    //    transitions are local, this can become severely jerky.

    // The following function computes a new point from the direction of the previous two.
    private static Vector2 GetRandomPointFromPoint(
        Vector2 previousPoint,
        Vector2 point, float allowedTiltAngle, 
        float angleMin, float angleMax, float amplitudeMin, float amplitudeMax
    )
    {
        // A direction of (3, 4) gives length 5 and an angle of atan(4/3), about 53.13 degrees.
        var directorVector = point - previousPoint;
        var targetAmplitude = (float)Math.Sqrt(
            directorVector.x * directorVector.x + directorVector.y * directorVector.y);
        // Atan gives radians in (-PI/2, PI/2), turned into degrees; a zero x is divided without
        // a guard.
        var targetAngle = (float)Math.Atan(directorVector.y / directorVector.x) * Mathf.Rad2Deg;

        // change amplitude
        var targetAmplitude2 = targetAmplitude;
        var targetAngle2 = targetAngle;

        var amplitudeTilt = UnityEngine.Random.Range(0f, 100f);
        var angleTilt = 1f;

        // amplitudeTilt is a percentage that places the radius between the amplitude limits.
        targetAmplitude2 = Mathf.Lerp(amplitudeMin, amplitudeMax, amplitudeTilt / 100f);
        // The new point keeps that heading plus one degree, 54.13 in the example, at the random
        // radius chosen above.
        targetAngle2 += angleTilt;

        targetAmplitude2 = Mathf.Clamp(targetAmplitude2, amplitudeMin, amplitudeMax);

        Debug.Log("--------------------------->" + targetAmplitude2 + " " + targetAmplitude + " " + amplitudeMin + " " + amplitudeMax);

        Debug.Log(" G targetAngle : " + targetAngle2 + " taregtAmplitude : " + targetAmplitude2);
        return new Vector2(
            Mathf.Cos(targetAngle2 * Mathf.Deg2Rad) * targetAmplitude2,
            Mathf.Sin(targetAngle2 * Mathf.Deg2Rad) * targetAmplitude2);
    }
    
    /// <summary>
    /// Wraps a negative value by adding one modulus; for example, -30 with 360 gives 330.
    /// </summary>
    private static float PerfectModulo(float value, float modulo)
    {
        if (value < 0)
        {
            return (value % modulo) + modulo;
        }
        return value % modulo;
    }
}
