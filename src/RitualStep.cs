using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One scrolling key prompt. Pressing targetKey while it is between y 55 and 15 scores for its
/// player.
/// </summary>
public class RitualStep : MonoBehaviour {

    // Prefabs
    public Sprite[] backgrounds;
    public Text label;
    public Image background;

    // Components
    private Transform transformComponent;
    private RectTransform rectTransformComponent;

    // WHO IS IT FOR?! (this gameobject)
    private int player;

    // WHAT IS IT?! (this gameobject)
    public KeyCode targetKey;

    // Whether or not the step has been met
    public bool isSuccessful;

    // Whether or not it was missed;
    //   This is actually mostly a precaution against fail effect playing a bajillion times
    //   as it takes multiple frames to actually fade out, so take advantage of this little bool instead
    private bool isFailed;

    // Whether or not we've already handled enabling window of opportunity
    private bool isActive;

    // Whether or not we are fading out, to prevent alpha reduction overkill
    private bool isDisappearing;

    // Jumping point
    public void Init(int aPlayer, KeyCode aTargetKey) {
        // Called right after Instantiate, before Start, so player is set when Start picks the
        // background. It must be 1 or 2.
        player = aPlayer;
        targetKey = aTargetKey;
        UpdateDisplay();
    }

    // Use this for initialization
    void Start () {
        // Get components
        transformComponent = GetComponent<Transform>();
        rectTransformComponent = GetComponent<RectTransform>();
        background.sprite = backgrounds[player-1];
    }
	
	// Update is called once per frame
	void Update () {

        if (GameController.instance.isGameOver) {
            Destroy(gameObject);
            // Returning here also keeps the fall below from dividing by ritualRate, which GameOver
            // sets to 0.
            return;
        }

        // Move down for every second
        transformComponent.Translate(new Vector3(0, -60f / GameController.instance.ritualRate * Time.deltaTime, 0));

        // Only check input while inside the window of opportunity
        if (rectTransformComponent.anchoredPosition.y <= thresholdSuccess && rectTransformComponent.anchoredPosition.y > thresholdFail) {

            // First time window of opportunity opening; make it visible
            if (!isActive) {
                // Brightened only on first entry to the window.
                background.color = Color.white;
                isActive = true;
            }

            // Correct key pressed
            if (Input.GetKeyDown(targetKey)) {
                // Other keys are ignored; only letting the step pass the window resets the combo.
                // Repeat presses call Success again but count once.
                Success();
            }

        }

        // Scrolled down too far; yep wrong again
        // Only apply failure if not already key-holded through; to prevent challenge of holding it too long
        if (rectTransformComponent.anchoredPosition.y <= thresholdFail) {

            // No longer blue, now a bright red!!! >:C
            if (!isSuccessful) {
                // A step already answered fades without penalty.
                Fail();
            }

            // Fade away
            Disappear();
        }

    }

    /// <summary>
    /// The window is y at most 55 and above 15. Falling 60 / ritualRate units per second from 145
    /// at ritualRate 1, a step reaches the window after 1.5 s and stays about 0.67 s.
    /// </summary>
    private float thresholdSuccess = 55f;
    private float thresholdFail = 15f;

    public void UpdateDisplay() {
        label.text = targetKey.ToString();
    }

    private void Success() {

        // First time only: sound, do damage
        if (!isSuccessful) {

            SoundManager.PlayOneShot(SoundManager.instance.audioSuccess);

            // Player 1: Increase combo
            if (player == 1) {
                // The combo rises before DoDamage so this hit counts toward its own multiplier.
                GameController.instance.comboP1++;
            }
            // Player 2; Increase combo
            else if (player == 2) {
                GameController.instance.comboP2++;
            }

            // Do the thing
            GameController.instance.DoDamage(player);

        }
        
        // Flag for Update() to stop checking for button presses
        isSuccessful = true;

        // Update visuals; do not start fading yet!
        background.color = new Color(0, 1, 0, background.color.a);

    }

    private void Fail() {

        // First time only: turn into a failure
        if (!isFailed) {
            // Keeps the current alpha so the fade continues from where it is.
            background.color = new Color(1, 0, 0, background.color.a);

            // Player 1: reset combo
            if (player == 1) {
                GameController.instance.comboP1 = 0;
            }
            // Player 2; reset combo
            else if (player == 2) {
                GameController.instance.comboP2 = 0;
            }

            // Flag to only do this once
            isFailed = true;

        }

    }

    private void Disappear() {

        // Only trigger this once, to properly fade it out
        if (!isDisappearing) {
            // Disappear runs every frame below the window; the flag allows a single fade chain.
            StartCoroutine(DisappearHandler());
        }

        isDisappearing = true;

    }

    /// <summary>
    /// Loses 0.1 alpha per 0.05 s. From 1, it drops below zero after 11 steps, about 0.55 s; alpha
    /// is not clamped, so the check sees negatives.
    /// </summary>
    private IEnumerator DisappearHandler() {

        // Fade out its background trianglesquare
        background.color = new Color(
            background.color.r,
            background.color.g,
            background.color.b,
            background.color.a - 0.1f
        );

        yield return new WaitForSeconds(0.05f);

        // Destroy once fully faded, otherwise keep fading
        if (background.color.a < 0) {
            Destroy(gameObject);
        } else {
            StartCoroutine(DisappearHandler());
        }

    }

}
