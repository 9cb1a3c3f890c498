using UnityEngine;

/// <summary>
/// Base of the shelf movers; ShelfObject calls Init on the mover it picks.
/// </summary>
public abstract class GenericInteractive : MonoBehaviour
{
	public abstract void Init();

	public virtual void OnEnable()
	{
	}

	public virtual void OnDisable()
	{
	}
}
