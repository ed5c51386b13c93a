/*
 * Holds one movement's settings (type, duration, angles, direction) and offers constructors that
 * fill defaults, copy another movement under a new id, or build a pause. The full constructor
 * reduces angles with %, which keeps the sign, so 400 becomes 40 and -30 stays -30.
 */
using UnityEngine;


[System.Serializable]
public class Movement
{
	public int id;
	public MovementType type;
	public float duration;
	public float rotationAngle;
	public float startingAngle;
	public float endingAngle;
	public bool forward;
    public Movement()
	{
		this.id = -1;
		this.type = MovementType.LINEAR;
		this.duration = 60;
		this.rotationAngle = 0;
		this.startingAngle = 0;
		this.endingAngle = 180;
		this.forward = true;
	}
	public Movement(MovementType t, int id)
	{
		this.id = id;
		this.type = t;
		this.duration = 60;
		this.rotationAngle = 0;
		this.startingAngle = 0;
		this.endingAngle = 180;
		this.forward = true;
	}
	/// <summary>
	/// Copies every setting of m, but the copy takes the given id.
	/// </summary>
	public Movement(int id, Movement m)
	{
		this.id = id;
		this.type = m.type;
		this.duration = m.duration;
		this.rotationAngle = m.rotationAngle;
		this.startingAngle = m.startingAngle;
		this.endingAngle = m.endingAngle;
		this.forward = m.forward;
	}
	public Movement(int id, MovementType movementName, float movementDuration, float rAngle, float startAngle, float endAngle, bool fwd, float pause = -1f )
	{
		this.id = id;
		this.type = movementName;
		if (type != MovementType.PAUSE)
		{
			this.duration = movementDuration;
			this.rotationAngle = rAngle % 360f;
			this.startingAngle = startAngle % 360f;
			this.endingAngle = endAngle % 360f;
			this.forward = fwd;
		}
		else
		{
            // On this pause path forward is never set, so it keeps the bool default false; both
            // angles become -1.
            this.duration = pause;
			this.rotationAngle = 0;
			this.startingAngle = -1;
			this.endingAngle = -1;
        }
		
	}
	/// <summary>
	/// For any type other than PAUSE, only id and type are set, and the other fields stay at 0 or
	/// false.
	/// </summary>
	public Movement(int id, float pause, MovementType movementName = MovementType.PAUSE )
	{
		this.id = id;
		this.type = movementName;
		if (type == MovementType.PAUSE)
		{
			this.duration = pause;
			this.rotationAngle = 0;
			this.startingAngle = -1;
			this.endingAngle = -1;
		}
	}
}
