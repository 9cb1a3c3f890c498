/*
 * Moves a Rigidbody up and down relative to its parent's position using an endlessly repeating
 * DOTween animation of a local Y value.
 */
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class VerticalMover : GenericInteractive
{
    public float minY = -0.5f;
    public float maxY = 0.5f;
    public float timeAnim = 3f;
    public float timeAnimRndBias = 0.5f;

    private Rigidbody body;

    private Vector3 initLocalPos;
    private Vector3 initGlobalPos;
    private float localY;

    private Tween mover;

    public override void Init()
    {
        body = GetComponent<Rigidbody>();

        initLocalPos = body.transform.localPosition;
        initGlobalPos = transform.parent.position;

        Run();
    }

    public void Run()
    {
        // Any previous tween is killed first so only one tween drives the body.
        if (mover != null)
        {
            mover.Kill();
            mover = null;
        }

        localY = minY;
        mover = DOTween.To(() => localY, (a) =>
    {
        // The tween runs from minY to maxY and back forever, with a duration randomised per run.
        // For example, 3 ± 0.5 gives between 2.5 and 3.5 seconds per leg.
        localY = a;
    }, maxY, timeAnim + Random.Range(-timeAnimRndBias, timeAnimRndBias)).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).OnUpdate(() =>
    {
        // MovePosition follows the parent's current position, so the movement stays attached to a
        // moving parent.
        body.MovePosition(transform.parent.position + new Vector3(0, localY, 0));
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
