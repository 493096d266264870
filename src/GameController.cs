using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scene singleton that spawns prompts and creatures and owns health, combos, points, level pacing
/// and the game-over sequence.
/// </summary>
public class GameController : MonoBehaviour {

    // Singleton
    public static GameController instance;

    // Prefabs
    public CameraController cameraComponent;
    public RectTransform uiRitual;
    public GameObject ritualStepPrefab;
    public Transform ritualWrapperP1;
    public Transform ritualWrapperP2;
    public GameObject enemyPrefab;
    public Transform enemySpawnPoint;
    public GameObject enemyPhysicsPrefab;
    public Transform enemyPhysicsSpawnPoint;
    public GameObject[] heroGibsPrefabs;
    public Transform heroGibSpawnPoint;
    public GameObject uiGameOver;
    public Text uiComboP1;
    public Text uiComboP2;
    public Text uiLevel;
    public Text uiProgress;
    public Text uiPoints;
    public Slider uiSliderProgress;
    public PlayerController player1;
    public PlayerController player2;
    public GameObject uiDamage;
    public Sprite[] uiDamageSprites;
    public Animator deathsplosion;
    public Animator playerDamage;

    // Player input
    public List<KeyCode> gameplayKeys;

    // Camera transform
    public float transformCamStart;
    public float transformCamEnd;
    /// <summary>
    /// Scales the camera x target into the ritual UI's anchored x, so both ease together.
    /// </summary>
    public float transformRatioUI;

    // Game stats
    public bool isGameOver = false;

    // Ritual cast mechanic
    public float ritualRate;
    private float ritualElapsed = 0;

    // Player health
    public float healthMax; // used for calculations, mainly easing
    public float healthCurrent; // quarried every time health is updated

    // Enemy stats/controls
    public List<EnemyController> enemies;
    public float enemyRate;
    private float enemyElapsed = 0;
    public float enemySpeed;

    // Target position, for smooth easing calculations
    private Vector3 targetPositionCam;
    private Vector3 targetPositionUI;

    // Player combo
    private int _comboP1 = 0;
    private int _comboP2 = 0;
    /// <summary>
    /// Every assignment, including ++ from RitualStep, refreshes the combo text.
    /// </summary>
    public int comboP1 {
        set {
            _comboP1 = value;
            UpdateDisplayCombo();
        }
        get {
            return _comboP1;
        }
    }
    public int comboP2 {
        set {
            _comboP2 = value;
            UpdateDisplayCombo();
        }
        get {
            return _comboP2;
        }
    }

    // Level progression
    private int _level = 0;
    /// <summary>
    /// Assigning always reruns LevelUp, which recomputes all pacing from the new value.
    /// </summary>
    public int level {
        set {
            _level = value;
            LevelUp();
        }
        get {
            return _level;
        }
    }

    // XP required for a level up
    private float levelProgressMax;

    // XP gained for this level
    private float _levelProgress;
    public float levelProgress {
        set {

            _levelProgress = value;
            uiSliderProgress.value = _levelProgress/levelProgressMax;

            // Trigger a Level Up, move XP back to 0
            if (_levelProgress >= levelProgressMax) {
                // Surplus XP is dropped: at 48/50, gaining 6 levels up and restarts at 0, not 4.
                level++;
                // This nested assignment of 0 stays below the new max, so only one level is gained
                // per call.
                levelProgress = 0;
            }

            uiProgress.text = _levelProgress + "/" + levelProgressMax;
        }
        get {
            return _levelProgress;
        }
    }

    // Points
    private float _points = 0;
    public float points {
        set {
            _points = value;
            uiPoints.text = _points.ToString();
        }
        get {
            return _points;
        }
    }

    /// <summary>
    /// Runs before any Start, so other scripts can use instance from their Start onward. A scene
    /// reload replaces it.
    /// </summary>
    private void Awake() {

        // Set singleton reference
        instance = this;

    }

    // Use this for initialization
    void Start () {
        
        // Default score stuff
        level = 0;
        points = 0;
        levelProgress = 0;

        // Default health
        healthCurrent = healthMax;

        // Set up allowed gameplay keys
        gameplayKeys = new List<KeyCode>() {
            KeyCode.W, KeyCode.A, KeyCode.S, KeyCode.D,
            KeyCode.I, KeyCode.J, KeyCode.K, KeyCode.L
        };
        //    Player 1: WASD
        //    Player 2: IJKL

        // Initialize enemy holder
        enemies = new List<EnemyController>();

        // Sets the first camera and UI targets for full health.
        UpdateDisplay();

	}
	
	// Update is called once per frame
	void Update () {

        // Game over, stop incrementing meters
		if (!isGameOver) {

            // Open up new rituals to participate in
            if (ritualRate > 0) {
                ritualElapsed += Time.deltaTime;
                if (ritualElapsed > ritualRate) {
                    PrepRitual();
                    ritualElapsed = 0;
                }
            }

            // Spawn new enemies which you can then participate in, in the rituals
            enemyElapsed += Time.deltaTime;
            // The threshold is re-rolled every frame within ±10%: at enemyRate 3, a spawn comes
            // between 2.7 and 3.3 seconds.
            if (enemyElapsed > enemyRate + Random.Range(-1 * enemyRate / 10, enemyRate / 10)) {
                SpawnEnemy();
                enemyElapsed = 0;
            }

        }

        // Move camera toward desired maximum desired zoom
        cameraComponent.transform.localPosition = Vector3.Lerp(cameraComponent.transform.localPosition, targetPositionCam, 0.2f);
        uiRitual.anchoredPosition = Vector3.Lerp(uiRitual.anchoredPosition, targetPositionUI, 0.2f);

        // DEBUG ====
        if (Input.GetKeyDown(KeyCode.Space)) {
            TakeDamage(1000);
        }
        // ==========

    }

    private void PrepRitual() {

        // Get random left for player 1
        GameObject heldLeftKeyObject = Instantiate(ritualStepPrefab);
        RitualStep heldLeftKey = heldLeftKeyObject.GetComponent<RitualStep>();
        // Integer Random.Range excludes the max, so index 1 to 3 picks A, S or D.
        heldLeftKey.Init(1, gameplayKeys[Random.Range(1, 4)]);
        heldLeftKeyObject.transform.SetParent(ritualWrapperP1);
        // SetParent keeps the world transform by default, so scale is reset to one under the
        // parent.
        heldLeftKeyObject.transform.localScale = Vector3.one;
        // Starts at y 145, above RitualStep's 55 success threshold, and scrolls down into it.
        heldLeftKeyObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(35, 145, 0);

        // Get random right for player 2
        GameObject heldRightKeyObject = Instantiate(ritualStepPrefab);
        RitualStep heldRightKey = heldRightKeyObject.GetComponent<RitualStep>();
        // Indices 5 to 7 pick J, K or L.
        heldRightKey.Init(2, gameplayKeys[Random.Range(5, 8)]);
        heldRightKeyObject.transform.SetParent(ritualWrapperP2);
        heldRightKeyObject.transform.localScale = Vector3.one;
        heldRightKeyObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(35, 145, 0);

    }

    private void SpawnEnemy() {

        // Make new enemy
        GameObject enemyObject = Instantiate(enemyPrefab);
        enemyObject.transform.position = enemySpawnPoint.position;
        EnemyController enemyScript = enemyObject.GetComponent<EnemyController>();
        enemyScript.Init();

        // EnemyController.OnDestroy removes it again.
        enemies.Add(enemyScript);

    }

    /// <summary>
    /// The hurt animation and sound play on every call. Health only drops while above zero, so
    /// GameOver fires once.
    /// </summary>
    public void TakeDamage(float amount) {

        // Play hurt sound
        playerDamage.SetTrigger("damage");
        SoundManager.PlayOneShot(SoundManager.instance.audioHurt);

        // Only allow damage if we are alive (still)
        if (healthCurrent > 0) { 

            healthCurrent -= amount;
            UpdateDisplay();

            if (healthCurrent <= 0) {
                // Game over, we dead son!
                GameOver();
            } else {

                // Display it somehow
                uiDamageTimer = 0f;
                uiDamage.GetComponent<Image>().sprite = uiDamageSprites[Random.Range(0, uiDamageSprites.Length)];
                StartCoroutine(DamageHandler());

            }

        }

    }

    private float uiDamageTimer = 0f;
    /// <summary>
    /// Runs one frame per call and restarts itself until 0.25 s pass. Alpha (0.5 - t) / 2 falls
    /// from 0.25 to 0.125. Green and blue are the health fraction minus 0.2, so at 60% health they
    /// are 0.4, and the flash reddens as health drops.
    /// </summary>
    private IEnumerator DamageHandler() {

        // Wait for processing and assignment
        yield return null;

        // Calculate opacity
        float alpha = (.5f - uiDamageTimer) / 2;

        // Calculate redness
        Color targetColor = new Color(1, (healthCurrent / healthMax) - 0.2f, (healthCurrent / healthMax) - 0.2f, alpha);

        // Set visuals
        uiDamage.GetComponent<Image>().color = targetColor;
        uiDamage.GetComponent<Image>().enabled = true;

        // Increment timer and start new coroutine if necessary
        uiDamageTimer += Time.deltaTime;
        if (uiDamageTimer < 0.25f) {
            StartCoroutine(DamageHandler());
        } else {
            uiDamage.GetComponent<Image>().enabled = false;
        }

    }

    private void UpdateDisplay() {

        // Calculate new ease based on percentage of health to max
        float healthPercentage = healthCurrent / healthMax;
        // Full health targets transformCamStart and zero health targets transformCamEnd; 50% lands
        // midway. GameOver's -50 extrapolates past the end (fraction -0.5 when healthMax is 100).
        float easeAmount = ( healthPercentage ) * ( transformCamStart - transformCamEnd ) + transformCamEnd;

        // Set new target for interpolation
        targetPositionCam = new Vector3(easeAmount, 0, -10);
        targetPositionUI = new Vector3(easeAmount*transformRatioUI, 0, 0);
    }

    public void UpdateDisplayCombo() {

        // Player 1; more than one streak
        if (comboP1 > 1) {
            string exclamation = string.Empty;
            for (int i = comboP1 / 5; i > 0; i--) {
                exclamation += "!";
            }
            uiComboP1.text = comboP1 + exclamation;
        } else {
            uiComboP1.text = string.Empty;
        }

        // Player 2; more than one streak
        if (comboP2 > 1) {
            string exclamation = string.Empty;
            for (int i = comboP2/5; i > 0; i--) {
                exclamation += "!";
            }
            uiComboP2.text = comboP2 + exclamation;
        } else {
            uiComboP2.text = string.Empty;
        }


    }

    // Called when a player scores, uses their combo value
    public void DoDamage(int player) {

        // RitualStep increments the combo before calling, so the current hit counts: a combo of 3
        // gives 4 XP, 4 points and an attack. Any other player number gives modifier 0.
        float modifier = 0f;

        if (player == 1) {
            modifier = comboP1;
        } else if (player == 2) {
            modifier = comboP2;
        } 

        // More points based on combo multiplier
        levelProgress += 1 + modifier;
        points += 1 + modifier;

        // Do damage every 3 in combos
        bool isCombo = false;
        if (player == 1 && comboP1 > 0 && (comboP1 % 3) == 0) {
            isCombo = true;
        } else if (player == 2 && comboP2 > 0 && (comboP2 % 3) == 0) {
            isCombo = true;
        }

        // No enemies; no point in doing damage
        if (enemies.Count > 0 && isCombo) {

            // Attack only starts the animation; damage lands when PlayerController.DoAttack calls
            // DoDamageHandler.
            if (player == 1) {
                player1.Attack();
            } else if (player == 2) {
                player2.Attack();
            }


        }

    }

    public void DoDamageHandler() {

        // No enemies; no point in doing damage
        EnemyController target = GetClosestEnemy();
        // Creatures may die or leave between an attack starting and landing, so the target can be
        // null. Each hit deals 100.
        if (enemies.Count > 0 && target != null) { target.TakeDamage(100); }

    }

    private void GameOver() {

        // Stops spawning here, speeds creatures up, clears prompts and makes creatures ignore
        // players.
        isGameOver = true;

        // Stop spawning new rituals
        ritualRate = 0;

        // Overkill that replaces is-
        healthCurrent = -50;
        UpdateDisplay();

        // End ALL THE THINGS
        StartCoroutine("GameOverHandler");
        // Started by name. GameOverHandler reschedules itself, so physics creatures spawn about
        // every 0.01 s until the scene reloads.
        StartCoroutine("GameOverHandler2");

        // Turn off background
        SoundManager.instance.backgroundSource.Stop();


    }

    public void TryAgain() {

        // Reloads the current scene for a fresh GameController; SoundManager survives the load.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);

    }

    private IEnumerator GameOverHandler() {

        // Throw physics-based enemies at the screen every 0.01 sec
        SpawnPhysicsEnemy();
        yield return new WaitForSeconds(0.01f);
        StartCoroutine("GameOverHandler");
    }

    private void SpawnPhysicsEnemy() {

        // Create enemy
        GameObject enemyObject = Instantiate(enemyPhysicsPrefab);
        enemyObject.transform.position = enemyPhysicsSpawnPoint.position;
        // Keeps the spawn point's x and y but sets z to 0.
        enemyObject.transform.localPosition = new Vector3(enemyObject.transform.localPosition.x, enemyObject.transform.localPosition.y, 0);

        // Add random force
        Rigidbody2D rigidbodyComponent = enemyObject.GetComponent<Rigidbody2D>();
        // Always pushed left, with a random lift that may be slightly downward.
        rigidbodyComponent.AddForce(new Vector2(Random.Range(-750f, -500f), Random.Range(-200f, 500f)));

        // Set scale
        float scale = Random.Range(0.7f, 1f);
        enemyObject.transform.localScale = new Vector3(scale, scale, scale);

    }

    /// <summary>
    /// Sounds play at 0, 0.5, 1, 2 and 3 s. Gibs burst at 3 s, and the game-over screen appears at
    /// 5 s.
    /// </summary>
    private IEnumerator GameOverHandler2() { 

        // Play chilling sounds
        SoundManager.PlayOneShot(SoundManager.instance.audioGameOver);
        yield return new WaitForSeconds(0.5f);
        SoundManager.PlayOneShot(SoundManager.instance.audioMaul);
        yield return new WaitForSeconds(0.5f);
        SoundManager.PlayOneShot(SoundManager.instance.audioHiss);
        yield return new WaitForSeconds(1f);
        SoundManager.PlayOneShot(SoundManager.instance.audioScream);
        yield return new WaitForSeconds(1f);
        SoundManager.PlayOneShot(SoundManager.instance.audioGibs);

        // Play blob effect before gibs
        deathsplosion.SetTrigger("explode");

        // Throw gibs everywhere
        for (int j = 0; j < 5; j++) {

            // Five copies of every gib prefab, each pushed right with random spin.
            for (int i = 0; i < heroGibsPrefabs.Length; i++) {

                // Make new gib
                GameObject newGib = Instantiate(heroGibsPrefabs[i]);
                newGib.transform.position = heroGibSpawnPoint.position;
                newGib.transform.localPosition = new Vector3(newGib.transform.localPosition.x, newGib.transform.localPosition.y, 0);

                // Add force and torque
                Rigidbody2D rigidbodyComponent = newGib.GetComponent<Rigidbody2D>();
                rigidbodyComponent.AddForce(new Vector2(
                    Random.Range(500f, 2000f),
                    Random.Range(-200f, 500f)
                ));
                rigidbodyComponent.AddTorque(Random.Range(-1000f, 1000f));

            }

        }

        // Bring up game over screen
        yield return new WaitForSeconds(2f);
        uiGameOver.SetActive(true);
        SoundManager.PlayOneShot(SoundManager.instance.audioTryAgain);

    }

    private void LevelUp() {

        // Update display
        uiLevel.text = "Level " + (level+1);

        // Play sound if NOT startup
        if (level > 0) {
            SoundManager.PlayOneShot(SoundManager.instance.audioLevelUp);
        }

        // Gradually, over ten levels, make XP for next level harder
        levelProgressMax = 50 
                         + level * 50;

        // Pacing stops at the tenth level, so both rates stay above zero
        int pacingLevel = level < 9 ? level : 9;

        // Gradually, over ten levels, make monsters show up quicker
        enemyRate = 3
                  - pacingLevel * 0.25f;

        // Gradually, over ten levels, make monsters move faster
        enemySpeed = 1
                   + level * 0.1f;

        // Gradually, over ten levels, open new rituals at a faster pace
        ritualRate = 1
                   - pacingLevel * 0.1f;

    }

    /// <summary>
    /// Creatures walk toward -x, so the smallest local x is the nearest. Ties keep the earlier one,
    /// and an empty list gives null.
    /// </summary>
    private EnemyController GetClosestEnemy() { // I express my hatred for Linq in this!
        EnemyController closestEnemy = null;
        foreach (EnemyController enemy in enemies) {
            if (closestEnemy == null) {
                closestEnemy = enemy;
            } else if (enemy.transform.localPosition.x < closestEnemy.transform.localPosition.x) {
                closestEnemy = enemy;
            }
        }
        return closestEnemy;
    }
}
