using UnityEngine;

/// <summary>
/// Plays the interface's sounds through its own AudioSource.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public AudioClip clickSound;

    private static SoundManager instance;

    void Awake()
    {
        instance = this;
    }

    public static void Click()
    {
        instance.GetComponent<AudioSource>().PlayOneShot(instance.clickSound);
    }
}
