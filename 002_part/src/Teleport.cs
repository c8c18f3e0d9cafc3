using UnityEngine;

/// <summary>
/// The teleport effect (PfTeleport): a copy of it, given played = false, plays its animation and
/// particles once where it stands and then removes itself. The template keeps played = true and
/// stays.
/// </summary>
public class Teleport : MonoBehaviour
{
    public bool played = true;

    private bool mPlaying;

    void Update()
    {
        if (!played)
        {
            played = true;
            mPlaying = true;

            if (animation != null)
            {
                animation.Play();
            }

            foreach (Component emitter in GetComponentsInChildren(typeof(ParticleEmitter)))
            {
                ((ParticleEmitter)emitter).Emit();
            }
        }
        else if (mPlaying && (animation == null || !animation.isPlaying))
        {
            Destroy(gameObject);
        }
    }
}
