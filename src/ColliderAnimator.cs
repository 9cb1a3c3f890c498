using UnityEngine;

/// <summary>
/// Анимация при столкновении с типом
/// </summary>
public class ColliderAnimator : MonoBehaviour
{
	[SerializeField] private Animator animator;

	[SerializeField] private string animTrigOnCollide = "onCollide";
	[SerializeField] private string animTrigOnLeave = "onLeave";
	[SerializeField] private string animTrigOnDisable = "onDisable";

	/// <summary>
	/// При столкновении проигрывается заранее заданная анимация
	/// </summary>
	/// <param name="collision"></param>
	private void OnCollisionEnter(Collision collision)
	{
		// Only Player-tagged objects fire the collide trigger.
		if (collision.gameObject.CompareTag("Player"))
		{
			animator.SetTrigger(animTrigOnCollide);
		}
	}

	/// <summary>
	/// При выходе из столкновения проигрывается заранее заданная анимация
	/// </summary>
	/// <param name="collision"></param>
	private void OnCollisionExit(Collision collision)
	{
		// Fires on every exit of a Player contact.
		if (collision.gameObject.CompareTag("Player"))
		{
			animator.SetTrigger(animTrigOnLeave);
		}
	}

	/// <summary>
	/// При деактивации объекта проигрывается заранее заданная анимация
	/// </summary>
	private void OnDisable()
	{
		// Fires whenever this component is disabled, including on scene unload.
		animator.SetTrigger(animTrigOnDisable);
	}
}
