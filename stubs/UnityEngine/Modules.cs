// Stand-in for the Unity modules the game names: UnityEngine.UI.Image, UnityEngine.Video.VideoPlayer, UnityEngine.AI.NavMeshAgent, UnityEngine.Serialization.
using System;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }
}

namespace UnityEngine.Video
{
    /// <summary>There is no video decoder here: Play and Prepare report an error at once and nothing is ever prepared or playing.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public event ErrorEventHandler errorReceived;
        public string url { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool isPlaying => false;
        public bool isPrepared => false;
        public void Play() => errorReceived?.Invoke(this, "no video decoder");
        public void Prepare() => errorReceived?.Invoke(this, "no video decoder");
        public void Stop() { }
        public void Pause() { }
    }
}

namespace UnityEngine.AI
{
    /// <summary>No navmesh here: the agent heads straight for its destination at its speed (ramping by acceleration) and turns to face it.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public float acceleration { get; set; } = 8;
        public float angularSpeed { get; set; } = 120;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
        public float baseOffset { get; set; }
        public float stoppingDistance { get; set; }
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        [NonSerialized] Vector3 target, vel;
        [NonSerialized] bool hasTarget;
        [NonSerialized] float current;
        public Vector3 destination { get => hasTarget ? target : transform.position; set => SetDestination(value); }
        public bool hasPath => hasTarget;
        /// <summary>
        /// pathPending is fixed at false and isOnNavMesh at true in this stub, unlike Unity, where
        /// a path can still be pending right after SetDestination and an agent placed off the
        /// navmesh reports false.
        /// </summary>
        public bool pathPending => false;
        public bool isOnNavMesh => true;
        public Vector3 velocity => vel;
        public float remainingDistance => hasTarget ? Vector3.Distance(transform.position, target + Vector3.up * baseOffset) : 0;
        /// <summary>
        /// Always stores the target and returns true; Unity returns false when the agent is not on
        /// a navmesh and no path can be requested.
        /// </summary>
        public bool SetDestination(Vector3 target) { this.target = target; hasTarget = true; return true; }
        public void ResetPath() { hasTarget = false; vel = Vector3.zero; }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition + Vector3.up * baseOffset; current = 0; return true; }
        internal void Step(float dt)
        {
            vel = Vector3.zero;
            if (!hasTarget || isStopped || dt <= 0) { current = 0; return; }
            var t = transform;
            var d = target + Vector3.up * baseOffset - t.position;
            float dist = d.magnitude;
            if (dist <= Math.Max(stoppingDistance, 1e-4f)) { current = 0; return; }
            current = Math.Min(speed, current + acceleration * dt);
            var dir = d / dist;
            t.position += dir * Math.Min(dist, current * dt);
            vel = dir * current;
            var flat = new Vector3(d.x, 0, d.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f) t.rotation = Quaternion.RotateTowards(t.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
        }
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>The game only imports this namespace; nothing in it is used.</summary>
    internal static class NamespacePlaceholder { }
}
