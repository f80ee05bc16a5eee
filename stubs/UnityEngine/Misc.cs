// Stand-in for the Unity engine: renderers, particle systems, sprites and audio. Nothing renders or
// sounds; an effect or a sound that plays is printed.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public void Play() => Debug.Log("[effect] " + name + " plays at " + transform.position);
    }

    /// <summary>Placeholder art: a sprite is just its name.</summary>
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log("[sound] " + clip?.name);
    }
}
