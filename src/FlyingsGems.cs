/*
 * Plays a reward effect. Show moves this rect to the start anchor, reactivates the label and
 * replays its DOTween animations. It then bursts 50 particles and pulls them toward the end anchor
 * each frame until the system stops playing. Hide only deactivates the label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class FlyingsGems : MonoBehaviour {

    [SerializeField] private RectTransform thisTransform;
    [SerializeField] private ParticleSystem coinsParticles;
    [SerializeField] private float particleSpeed;
    
    /// <summary>
    /// Shared by every instance and sized to the 50 particles emitted in ShowCoroutine, since
    /// GetParticles copies at most the array length.
    /// </summary>
    private static ParticleSystem.Particle[] particles = new ParticleSystem.Particle[50];

    [SerializeField] private Text flyingGemsLabel;
    [SerializeField] private RectTransform targetFrom;
    [SerializeField] private RectTransform targetTo;
    
    DOTweenAnimation[] flyingGemsTweeners;

    void Awake()
    {
        // Collected only here, so Show relies on Awake having run first.
        flyingGemsTweeners = flyingGemsLabel.GetComponents<DOTweenAnimation>();
    }

    public void Show() {
        thisTransform.position = targetFrom.position;

        flyingGemsLabel.gameObject.SetActive(true);

        foreach (DOTweenAnimation tweener in flyingGemsTweeners)
        {
            tweener.DORestart();
        }

        StartCoroutine(ShowCoroutine());
    }

    public void Hide() {
        flyingGemsLabel.gameObject.SetActive(false);
    }

    IEnumerator ShowCoroutine() {
        coinsParticles.Emit(50);

        var start = Time.time;
         
        
        while(coinsParticles.isPlaying)
         {
             int count = coinsParticles.GetParticles (particles);
 
             for (int i = 0; i < count; i++)
             {
                 ParticleSystem.Particle particle = particles [i];

                 float distance = Vector3.Distance(targetTo.position, particle.position);

                 if (distance > 0.1f) {
                    // Each frame moves a particle a fraction of its remaining gap, so the motion
                    // eases out. With deltaTime 1/60 and particleSpeed 6, a frame covers 10% of
                    // what is left. Particles within 0.1 units are left in place.
                    particle.position = Vector3.Lerp(particle.position, targetTo.position, Time.deltaTime * particleSpeed);
                    particles [i] = particle;
                 }
             }
 
             coinsParticles.SetParticles(particles, count);

             yield return null;
         }
    }
}
