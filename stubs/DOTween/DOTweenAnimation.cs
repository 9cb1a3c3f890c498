// Stand-in for DOTween Pro (asset-store package, not on this machine): the DOTweenAnimation component.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public enum DOTweenAnimationType { Scale, LocalMove }
}

namespace DG.Tweening
{
    // Set up in the scene: animationType (Scale: localScale, LocalMove: localPosition) to endValueV3 in `duration` s,
    // `loops` (-1 forever) of loopType, easeType; made on Awake, never auto-killed, played at once when autoPlay.
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        public Vector3 endValueV3;
        public float duration = 1f;
        public int loops = 1;
        public LoopType loopType;
        public Ease easeType = Ease.OutQuad;
        public bool autoPlay = true;
        Tween tween;

        void Awake()
        {
            Transform t = transform;
            tween = animationType == DOTweenAnimationType.Scale
                ? t.DOScale(endValueV3, duration)
                : DOTween.To(DOTween.Vector3Lerp, () => t.localPosition, x => t.localPosition = x, endValueV3, duration).SetTarget(t);
            tween.SetEase(easeType).SetLoops(loops, loopType).autoKill = false;
            tween.playing = autoPlay;
        }

        void OnDestroy()
        {
            tween.Kill();
        }

        public void DOPlay()
        {
            tween.Play();
        }

        public void DOPause()
        {
            tween.Pause();
        }

        public void DORewind()
        {
            tween.Rewind();
        }

        public void DORestart()
        {
            tween.Restart();
        }
    }
}
