/*
 * Wraps a Movement array in one object so JsonUtility can serialize it.
 */
using UnityEngine;

[System.Serializable]
public class JsonMovements
{
    public Movement[] content = new Movement[0];

	public JsonMovements() {}

	public JsonMovements(Movement[] content)
	{
		this.content = content;
	}
}
