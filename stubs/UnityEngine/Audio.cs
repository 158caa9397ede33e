// Stands in for the Unity engine (UnityEngine): audio sources and particle systems. No sound and
// no particles here: a source keeps its settings and plays for no time.
namespace UnityEngine {

  public sealed class AudioSource : Behaviour {
    public AudioClip clip { get; set; }

    public bool loop { get; set; }

    public float volume { get; set; } = 1f;

    /// <summary>Nothing is heard, so a clip is never still playing.</summary>
    public bool isPlaying {
      get { return false; }
    }

    public void Play() {
    }

    public void PlayDelayed(float delay) {
    }

    public void Stop() {
    }
  }

  public sealed class ParticleSystem : Component {
    /// <summary>No particles are simulated, so none is ever alive.</summary>
    public bool IsAlive() {
      return false;
    }
  }
}
