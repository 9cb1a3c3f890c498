/*
 * Slides the vacuum hand back and forth along x relative to its parent. The first leg goes to maxX
 * over firstPathTime. It then loops forever between the current position and minX over
 * secondPathTime. Each tween update moves the rigidbody with MovePosition from the parent's world
 * position, so the hand follows a moving parent. The hand's width depends on the current level.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// Движет рукой в пылесосе
/// </summary>
[Serializable]
public class CleanerMover : GenericInteractive
{
	[SerializeField] private Transform cleanerHand;

	public float minX = -0.5f;
	public float maxX = 0.5f;

	public float firstPathTime = 2f;
	public float secondPathTime = 4f;

	private Rigidbody body;

	private Vector3 initLocalPos;
	private Vector3 initGlobalPos;
	private float localX;

	public readonly ShelfObject.Mode mode = ShelfObject.Mode.HorizontalMove;
	private Tween mover;

	/// <summary>
	/// Инициализация скрипта, считывание начальной позиции
	/// </summary>
	public override void Init()
	{
		body = GetComponent<Rigidbody>();
		initLocalPos = body.transform.localPosition;
		initGlobalPos = transform.parent.position;

		// Init already calls Run, so OnEnable's second Run replaces the first tween; Run kills any
		// previous tween, so only one remains.
		UpdateHandSize();

		Run();
	}
	private void UpdateHandSize()
	{
		var s = cleanerHand.localScale;
		// Levels 60 and up use width 1, levels 40 to 59 use 1.5, and lower levels keep the
		// authored width.
		if (GameData.Instance.CurrentLevel >= 60)
		{
			s.x = 1;
		} else
		{
			if (GameData.Instance.CurrentLevel >= 40)
			{
				s.x = 1.5f;
			}
		}
		cleanerHand.localScale = s;
	}

	public void Run()
	{
		if (mover != null)
		{
			mover.Kill();
			mover = null;
		}

		localX = transform.localPosition.x;

		mover = DOTween.To(() => localX, a => localX = a, maxX, firstPathTime).SetEase(Ease.InOutSine).OnStart(()=> 
		{
			MasterAudio.PlaySound3DAtTransform("vacuum_edited", transform);
		}).OnUpdate(() => 
		{
			body.MovePosition(transform.parent.position + new Vector3(localX, 0f, 0f));
		}).OnComplete(() => 
		{
			// The loop starts from wherever the first leg ended, read from the transform.
			localX = transform.localPosition.x;
			mover = DOTween.To(() => localX, a => localX = a, minX, secondPathTime).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).OnUpdate(()=>
			{
				body.MovePosition(transform.parent.position + new Vector3(localX, 0f, 0f));
			});
		});
	}

	public override void OnDisable()
	{
		if (mover != null)
		{
			mover.Kill();
			mover = null;
		}
	}

	public override void OnEnable()
	{
		Init();
		Run();
	}
}
