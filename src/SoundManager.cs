using UnityEngine;

/// <summary>
/// Shared audio player, reached through the static instance.
/// </summary>
public class SoundManager : MonoBehaviour {

    // Singleton
    public static SoundManager instance;

    // Sound-playing component
    public AudioSource source;
    public AudioSource backgroundSource;

    // Sounds
    public AudioClip audioLevelUp;
    public AudioClip audioSuccess;
    public AudioClip audioFail;
    public AudioClip audioAttack;
    public AudioClip audioKill;
    public AudioClip audioHurt;
    public AudioClip audioGameOver;
    public AudioClip audioSwarm;
    public AudioClip audioMaul;
    public AudioClip audioHiss;
    public AudioClip audioScream;
    public AudioClip audioGibs;
    public AudioClip audioTryAgain;

	void Awake () {

        // Survives scene loads such as TryAgain's reload.
        DontDestroyOnLoad(gameObject);

        // Only the first instance becomes the singleton; a later copy removes itself.
        if (instance == null) {
            instance = this;
        } else {
            Destroy(gameObject);
        }
	}

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public static void PlayOneShot(AudioClip sound) {

        // Calls made with no instance or no source do nothing.
        if (instance != null && instance.source != null) {
            instance.source.PlayOneShot(sound);
        }

    }
}
