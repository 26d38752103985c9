// Part of the Unity engine stand-in (stubs/UnityEngine): legacy Animation, Animator and ParticleSystem.
// Inert: they hold what is set on them and play nothing.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public bool Play(string animation) { return false; }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;

        public void Play(string stateName) { }

        public void SetInteger(string name, int value) { }
    }

    public class ParticleSystem : Component
    {
        public bool loop { get; set; }
        public float playbackSpeed { get; set; } = 1f;

        public void Play() { }
        public void Stop() { }
        public void Clear() { }
    }
}
