using UnityEngine;

/// <summary>
/// The menu sounds, on the object tagged "Sound"; nothing plays while sound is muted.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public AudioSource[] sounds;

    public void PlaySound(int index)
    {
        if (!Constant.GetSoundStatus())
        {
            this.sounds[index].Play();
        }
    }
}
