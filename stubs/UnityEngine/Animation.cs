// Stand-in for the Unity engine (no engine on this machine): Animator records its triggers; ParticleSystem keeps a list of particles, nothing drawn.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private readonly List<string> triggers = new List<string>();

        // Every trigger this animator got, by name, in order (for tests).
        public IReadOnlyList<string> Triggers { get { return triggers; } }

        public static int StringToHash(string name)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(name);
            int hash = (int)(Crc32.Update(0xFFFFFFFFu, bytes, 0, bytes.Length) ^ 0xFFFFFFFFu);
            names[hash] = name;
            return hash;
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        /// <summary>
        /// An id that StringToHash has not produced in this process throws KeyNotFoundException
        /// here; Unity takes any id and only warns when the animator has no such parameter.
        /// </summary>
        public void SetTrigger(int id)
        {
            triggers.Add(names[id]);
        }

        // No animation clips here: there is nothing to advance.
        public void Update(float deltaTime) { }
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
        }

        static readonly List<ParticleSystem> alive = new List<ParticleSystem>();
        private readonly List<Particle> particles = new List<Particle>();
        private bool playing;

        const float StartLifetime = 5f;

        static ParticleSystem()
        {
            PlayerLoop.FrameUpdate += Age;
            PlayerLoop.Resetting += alive.Clear;
        }

        // Playing from Play until Stop, and while emitted particles live.
        public bool isPlaying { get { return playing || particles.Count > 0; } }

        /// <summary>
        /// Play only marks the system as playing; unlike Unity, it emits nothing over time, so
        /// particles come only from Emit.
        /// </summary>
        public void Play() { playing = true; }

        public void Stop() { playing = false; }

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++)
                particles.Add(new Particle { position = transform.position, remainingLifetime = StartLifetime });
            if (!alive.Contains(this))
                alive.Add(this);
        }

        public int GetParticles(Particle[] buffer)
        {
            int count = System.Math.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, count);
            return count;
        }

        public void SetParticles(Particle[] buffer, int size)
        {
            particles.Clear();
            for (int i = 0; i < size; i++)
                particles.Add(buffer[i]);
        }

        static void Age()
        {
            for (int i = alive.Count - 1; i >= 0; i--)
            {
                ParticleSystem system = alive[i];
                if (system != null)
                {
                    for (int p = system.particles.Count - 1; p >= 0; p--)
                    {
                        Particle particle = system.particles[p];
                        particle.remainingLifetime -= Time.deltaTime;
                        if (particle.remainingLifetime > 0f)
                            system.particles[p] = particle;
                        else
                            system.particles.RemoveAt(p);
                    }
                }
                if (system == null || system.particles.Count == 0)
                    alive.RemoveAt(i);
            }
        }
    }
}
