using UniRx;
using UnityEngine;

/// <summary>
/// A debug value on the tweaks panel.
/// </summary>
public class TweakableFloat : MonoBehaviour
{
	[SerializeField]
	private float value;

	private ReactiveProperty<float> floatValue;

	/// <summary>
	/// Made on first read, starting at the serialized value, so it exists while the panel is still
	/// asleep.
	/// </summary>
	public ReactiveProperty<float> FloatValue
	{
		get
		{
			if (floatValue == null)
			{
				floatValue = new ReactiveProperty<float>(value);
			}
			return floatValue;
		}
	}
}
