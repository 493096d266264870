using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A walking creature. GameController keeps it in its enemies list from spawn until it is
/// destroyed.
/// </summary>
public class EnemyController : MonoBehaviour {

    // Prefabs
    public GameObject corpsePrefab;

    // Components
    private Transform transformComponent;
    private SpriteRenderer spriteComponent;

    // Stats
    public float healthMax;
    public float speed;
    public float healthCurrent;

    private bool isDead = false;

	/// <summary>
	/// Keeps GameController.enemies free of destroyed creatures, whatever path destroyed this one.
	/// </summary>
	private void OnDestroy() {

        // Remove self from GameController
        GameController.instance.enemies.Remove(this);

    }
    void Awake () {

        // Get components
        transformComponent = GetComponent<Transform>();
        spriteComponent = GetComponent<SpriteRenderer>();

    }

    void Start() {

        healthCurrent = healthMax;

    }
	
	// Update is called once per frame
	void Update () {

        // Death in effect, nothing happens
        if (isDead) { return; }

        // If game is over, this monster should be much faster
        if (GameController.instance.isGameOver) {
            // Negative x is toward the players. After game over, creatures rush at ten times their
            // speed.
            transformComponent.Translate(-speed * 10f * Time.deltaTime, 0, 0);
        } else {
            // Walk forward at speed
            transformComponent.Translate(-speed * Time.deltaTime, 0, 0);
        }

	}

    public void Init() { 

        // Set speed something from -0.5 to +0.75 of default
        float speedDifference = Random.Range(-0.5f, 0.75f);
        // At level 0, enemySpeed is 1, which gives speeds from 0.5 to 1.75.
        speed = GameController.instance.enemySpeed + speedDifference;

        // If much faster than default, show "angry face"
        if (speedDifference > 0.5f) {
            GetComponent<Animator>().SetBool("isAngry", true);
        }

        // Raise y-axis position by 0 to 0.75
        float yPositionDifference = Random.Range(0f, 0.75f);
        // Depth (z) is set from the raised y, so depth follows height.
        transformComponent.localPosition = new Vector3(
            transformComponent.localPosition.x,
            transformComponent.localPosition.y + yPositionDifference,
            transformComponent.localPosition.y + yPositionDifference
        );

        // Set scale
        float scale = Random.Range(0.7f, 1f);
        transformComponent.localScale = new Vector3(scale, scale, scale);

    }

    private void OnTriggerEnter2D(Collider2D other) {

        // Game over, ignore all
        if (GameController.instance.isGameOver) { return; }

        // If we hit a player, trigger game end
        if (other.gameObject.tag == "Player") {
            // A creature that reaches a player costs 10 health and vanishes without a corpse.
            GameController.instance.TakeDamage(10f);
            Destroy(gameObject);
        }

    }

    /// <summary>
    /// Both sounds play on every hit, including hits that do not kill. A dying creature takes no
    /// more hits.
    /// </summary>
    public void TakeDamage(float amount) {

        // Death in effect, nothing happens
        if (isDead) { return; }

        // Play sound
        SoundManager.PlayOneShot(SoundManager.instance.audioAttack);
        SoundManager.PlayOneShot(SoundManager.instance.audioKill);

        // Lose health
        healthCurrent -= amount;
        UpdateDisplay();

        // At zero or below, the creature dies; otherwise it is pushed 0.5 back along +x, away from
        // the players.
        if (healthCurrent <= 0f) {
            
            // Spawn corpse
            GameObject corpse = Instantiate(corpsePrefab);
            corpse.transform.position = transformComponent.position;
            corpse.transform.localScale = transformComponent.localScale;

            // Play it
            GetComponent<Animator>().SetTrigger("die");
            // Stops Update from moving it; the object stays until FinishDeath destroys it.
            isDead = true;

        } else {
            // Knock back when taking damage
            transformComponent.Translate(0.5f, 0, 0);
        }

    }

    // Called at the end of the death anim, never used if doesn't die
    public void FinishDeath() {
        Destroy(gameObject);
    }

    private void UpdateDisplay() {

    }
}
