/*
 * Holds a corpse sprite fully visible for twice timeLimit seconds, then fades its alpha linearly
 * to zero over timeLimit seconds and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class BunnyCorpseController : MonoBehaviour {

    // Components
    private SpriteRenderer spriteComponent;

    // Stats
    private float delayElapsed = 0f;
    private float timeElapsed = 0f;
    private float timeLimit = 1f;

    private void Awake() {

        // Get components
        spriteComponent = GetComponent<SpriteRenderer>();

    }

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {

        if (delayElapsed < timeLimit*2f) {
            delayElapsed += Time.deltaTime;
        } else {
            timeElapsed += Time.deltaTime;

            // With timeLimit 1, alpha is 1 when the fade starts, 0.5 after 0.5 seconds and 0 after
            // 1 second, which triggers the destroy below.
            float alpha = (timeLimit - timeElapsed) / timeLimit;
            spriteComponent.color = new Color(1f, 1f, 1f, alpha);

            if (spriteComponent.color.a <= 0) {
                Destroy(gameObject);
            }
        }
        


    }
}
