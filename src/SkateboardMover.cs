/*
 * Moves a skateboard along the x axis once the player's trigger enters it. It carries the player
 * by parenting BottleControl's transform to it while the trigger overlaps. The moving flag allows
 * only one tween per enable; OnDisable kills the tween and resets the flag, so the board can move
 * again after it is re-enabled.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class SkateboardMover : MonoBehaviour
{
	[SerializeField] private Transform thisTransform;
	[SerializeField] private Transform destination;
	[SerializeField] private float duration;

	private bool moving = false;
	private float startTime;
	private Vector3 startPosition;
	private Vector3 currentPosition;
	private Tween tweener;

    private void Awake()
    {
		startPosition = thisTransform.position;
    }

    private void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player"))
        {
			if(!moving)
            {
				startTime = Time.time;
				moving = true;
				currentPosition = thisTransform.position;
				// Only x is tweened from its current value toward destination's x, while y and z
				// are kept as they are each step. The rolling sound starts with the tween and is
				// stopped in OnComplete.
				tweener = DOTween.To(() => thisTransform.position.x, (float x) => { Vector3 pos = thisTransform.position; pos.x = x; thisTransform.position = pos; }, destination.position.x, duration).
					SetEase(Ease.InOutSine).OnComplete(() =>
						{
							MasterAudio.StopAllOfSound("skateboard_rolling");
						});
				MasterAudio.PlaySoundAndForget("skateboard_rolling");
			}
			// Parenting happens on every player entry, even while the board is already moving, so
			// the bottle rides with it.
			BottleControl.Instance.transform.parent = thisTransform;
		}
	}

	private void OnDisable()
	{
		tweener.Kill();
		moving = false;
	}

	private void OnTriggerExit(Collider other)
    {
		if (other.CompareTag("Player"))
		{
			// Clearing the parent puts the bottle back at the scene root when it leaves the
			// trigger.
			BottleControl.Instance.transform.parent = null;
		}
	}
}
