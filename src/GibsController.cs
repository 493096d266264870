using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GibsController : MonoBehaviour {

    // Components
    public SpriteRenderer spriteComponent;

    // Sprite options
    public Sprite[] sprites;

    /// <summary>
    /// The sprite is chosen in Awake so it is set before the first frame shown; sprites must not be
    /// empty.
    /// </summary>
    private void Awake() {

        // Get components
        spriteComponent = GetComponent<SpriteRenderer>();

        // Set random sprite, for variety
        spriteComponent.sprite = sprites[Random.Range(0, sprites.Length)];

    }

    // Use this for initialization
    void Start () {

        // Set lifespan after 5 seconds
        StartCoroutine(DeathHandler());
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Each gib removes itself five seconds after Start.
    /// </summary>
    private IEnumerator DeathHandler() {

        yield return new WaitForSeconds(5f);
        Destroy(gameObject);

    }
}
