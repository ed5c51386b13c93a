/*
 * Holds movements to play in order. sequence keeps ids in play order, movementsInSequence keeps
 * the Movement objects in insertion order, and the two are joined by id. StartSequence resets the
 * index and calls PlayNextInSequence. That method passes the next movement, with the shared speed
 * and amplitude, to MovementSelector and starts a per-movement chrono. With
 * GameManager.LoopSequence off, alreadyPlayedMovement marks played ids so they are skipped and
 * cannot be swapped. GameManager's debug list is updated with every add, delete and swap.
 */
using System.Collections.Generic;
using UnityEngine;

public class Sequence
{
    /// <summary>
    /// Lookups use Find and take the first movement with a matching id.
    /// </summary>
    private List<Movement> movementsInSequence = new List<Movement>();
    private List<int> sequence = new List<int>();

    private bool sequenceInProgress;
    // param variateurs
    float selectedAmplitude = 5f;
    float selectedSpeed = 85f;

    /// <summary>
    /// Position in sequence of the next movement to play; after a play it points one past the
    /// current one.
    /// </summary>
    private int currentMovementIndex;
    /// <summary>
    /// Set on the first start and never cleared here, even by ClearAllMovements.
    /// </summary>
    private bool isAlreadyLooping;

    private Movement currentMovement;

    public float Speed { get => selectedSpeed; }

    public bool InProgress { get => sequenceInProgress; }

    public Movement CurrentMovement => currentMovement;
    public void StopSequence()
    {
        sequenceInProgress = false;
    }
    public void AddToSequence(Movement m)
    {
        // sequence supplies the play order and movementsInSequence the data; the debug list
        // receives the same id as text.
        sequence.Add(m.id);
        movementsInSequence.Add(m);
        GameManager.Instance.debug_movementsInSequence.Add(m.id.ToString());
    }
    public bool ThereIsOnlyPauseLeft()
    {
        foreach (var mvt in movementsInSequence)
        {
            if (mvt.type != MovementType.PAUSE)
            {
                return false;
            }
        }
        return true;
    }
    public float GetSequenceDuration()
    {
        // Pauses count too, since every movement's duration is added.
        float duration = 0;
        foreach (var movement in movementsInSequence)
        {
            duration += movement.duration;
        }
        return duration;
    }
    public string sequenceToString()
    {
        string result = "";
        foreach (var movementNumber in sequence)
        {
            // One line per id in play order, for example "3_ARC".
            result += movementNumber.ToString() + "_" + movementsInSequence.Find(x => x.id == movementNumber).type.ToString() + "\n";
        }
        return result;
    }

    public Movement GetMovementByID( int ID)
    {
        foreach( var mvt in movementsInSequence)
        {
            if( mvt.id == ID)
            {
                return mvt;
            }
        }
        return null;
    }

    /// <summary>
    /// The global chrono starts only on the first start of this instance; later starts keep it
    /// running. Each start plays every movement again.
    /// </summary>
    public void StartSequence()
    {
        currentMovementIndex = 0;
        alreadyPlayedMovement.Clear();
        if (movementsInSequence.Count > 0)
        {
            sequenceInProgress = true;
            if (!isAlreadyLooping)
            {
                Chrono.Instance.StartGlobalChrono();
                isAlreadyLooping = true;
            }

            PlayNextInSequence();
        }
    }

    /// <summary>
    /// Steps the index back one so PlayNextInSequence plays the same movement again. If nothing has
    /// played yet, the index stays 0 and the first movement plays.
    /// </summary>
    public void RestartCurrentMovement()
    {
        currentMovementIndex = Mathf.Max(currentMovementIndex - 1, 0);
        PlayNextInSequence();
    }

    public int GetMovementCount()
    {
        return movementsInSequence.Count;
    }

    /// <summary>
    /// Ids of movements already played while looping is off; StartSequence empties it.
    /// </summary>
    HashSet<int> alreadyPlayedMovement = new HashSet<int>();
    /// <summary>
    /// At the end of the list the index goes back to 0. With looping it calls itself to go on,
    /// unless the list is empty.
    /// </summary>
    public void PlayNextInSequence()
    {
        if (currentMovementIndex >= sequence.Count)
        {
            currentMovementIndex = 0;
            if (GameManager.Instance.LoopSequence && sequence.Count > 0)
            {
                PlayNextInSequence();
            }
            else
            {
                sequenceInProgress = false;
            }
        }
        else
        {
            // Movements already in alreadyPlayedMovement are skipped by moving the index on and
            // trying the next one.
            if (alreadyPlayedMovement.Contains(movementsInSequence.Find(x => x.id == sequence[currentMovementIndex]).id))
            {
                currentMovementIndex++;
                PlayNextInSequence();
            }
            else
            {
                // The movement current before this call is marked as played, and only when looping
                // is off. The one selected now gets marked on a later call.
                if (currentMovement != null && !GameManager.Instance.LoopSequence)
                {
                    alreadyPlayedMovement.Add(currentMovement.id);
                }

                // The same Find runs twice: its result goes to MovementSelector and is also stored
                // as currentMovement. The index then moves past it, which RestartCurrentMovement
                // relies on.
                MovementSelector.Instance.Select(movementsInSequence.Find(x => x.id == sequence[currentMovementIndex]), selectedSpeed, selectedAmplitude);
                currentMovement = movementsInSequence.Find(x => x.id == sequence[currentMovementIndex]);

                Debug.Log("currentMovementIndex : " + currentMovementIndex.ToString());
                currentMovementIndex++;
            }
        }
        // Start new chrono pour le nouveau mouvement
        if (!GameManager.Instance.CheckIfTheGameIsPaused())
        {
            Chrono.Instance.StartMovementChrono();
        }
        else
        {
            Chrono.Instance.ResetMovementChrono();
        }

    }

    public void DeleteMovement(int id)
    {
        // Every movement with this id is checked for removal. The debug list and sequence each
        // lose only their first match, and an id missing from sequence is logged as an error.
        for (int i = 0; i < movementsInSequence.Count; i++)
        {
            if (movementsInSequence[i].id == id)
            {
                movementsInSequence.Remove(movementsInSequence[i]);
            }
        }
        GameManager.Instance.debug_movementsInSequence.Remove(id.ToString());

        if (!sequence.Remove(id))
        {
            Debug.LogError(id.ToString() + " not found in sequence");
        }
    }

    public void ClearAllMovements()
    {
        // Both lists are cleared and replaced, and progress, the current movement and the index
        // are reset. alreadyPlayedMovement and isAlreadyLooping keep their values.
        sequence.Clear();
        sequence = new List<int>();
        movementsInSequence.Clear();
        movementsInSequence = new List<Movement>();
        GameManager.Instance.debug_movementsInSequence.Clear();

        sequenceInProgress = false;
        currentMovement = null;
        currentMovementIndex = 0;
    }
    public void SwitchWithPrevious(int MovementToSwitch)
    {
        // An unknown id gives IndexOf -1 and so -2 here, and the first item has no predecessor;
        // both cases do nothing. A predecessor that was already played blocks the swap.
        int indexMinusOne = sequence.IndexOf(MovementToSwitch) - 1;
        if (indexMinusOne >= 0)
        {
            if (alreadyPlayedMovement.Contains(sequence[indexMinusOne]))
            {
                return;
            }
            int tmp = sequence[indexMinusOne];
            sequence[indexMinusOne] = MovementToSwitch;
            sequence[indexMinusOne + 1] = tmp;

            // The debug list is swapped at the same positions, relying on AddToSequence,
            // DeleteMovement and ClearAllMovements keeping it in the same order as sequence.
            GameManager.Instance.debug_movementsInSequence[indexMinusOne] = MovementToSwitch.ToString();
            GameManager.Instance.debug_movementsInSequence[indexMinusOne+1] = tmp.ToString();
        }
    }

    internal string SaveToJson()
    {
        string res = "";
		
		JsonMovements j = new JsonMovements();
        // Serializes movementsInSequence in insertion order, not the play order held in sequence.
        // The wrapper is needed because JsonUtility does not serialize a bare array.
        j.content = movementsInSequence.ToArray();
        res += JsonUtility.ToJson(j);
        
        return res;
    }

	public JsonMovements SequenceToJsonMovements()
	{
		JsonMovements j = new JsonMovements();
		// The array holds the same Movement objects, so edits through the result change this
		// sequence.
		j.content = movementsInSequence.ToArray();
		return j;
	}

	public void SwitchWithNext(int MovementToSwitch)
    {
        // Mirror of SwitchWithPrevious, swapping with the next id unless that one was already
        // played.
        int indexPlusOne = sequence.IndexOf(MovementToSwitch) + 1;
        if (indexPlusOne < sequence.Count)
        {
            if (alreadyPlayedMovement.Contains(sequence[indexPlusOne]))
            {
                return;
            }
            int tmp = sequence[indexPlusOne];
            sequence[indexPlusOne] = MovementToSwitch;
            sequence[indexPlusOne - 1] = tmp;

            GameManager.Instance.debug_movementsInSequence[indexPlusOne] = MovementToSwitch.ToString();
            GameManager.Instance.debug_movementsInSequence[indexPlusOne - 1] = tmp.ToString();
        }
    }
    public void ChangeMovementDuration(int mvtId, float newDuration)
    {
        // Find returns null when no movement has mvtId, so this and the other Change methods then
        // throw NullReferenceException.
        movementsInSequence.Find(x => x.id == mvtId).duration = newDuration;
    }

    public void ChangeMovementStartingAngle(int mvtId, float value)
    {
        movementsInSequence.Find(x => x.id == mvtId).startingAngle = value;
    }

    public void ChangeMovementEndingAngle(int mvtId, float value)
    {
        Debug.Log(mvtId.ToString() + " " + value.ToString());
        movementsInSequence.Find(x => x.id == mvtId).endingAngle = value;
    }
    
    internal void ChangeMovementRotationAngle(int mvtId, float angle)
    {
        Movement m = movementsInSequence.Find(x => x.id == mvtId);
        // An ARC's own angles shift with the rotation, with no wrap at 360; for example, start 30,
        // end 170 and angle 20 give 50 and 190.
        if(m.type == MovementType.ARC)
        {
            m.startingAngle += angle;
            m.endingAngle += angle;
        }
        m.rotationAngle += angle;
    }

    internal void ChangeMovementDirection(int mvtId, bool value)
    {
        movementsInSequence.Find(x => x.id == mvtId).forward = value;
    }

    /// <summary>
    /// Speed and amplitude are shared by all movements and passed to MovementSelector at each play.
    /// </summary>
    public void SetSpeed(float value)
    {
        selectedSpeed = value;
    }
    public void SetAmplitude(float value)
    {
        selectedAmplitude = value;
    }
    public float GetAmplitude()
    {
        return selectedAmplitude;
    }
}
