using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Home and Game scenes, built in code as the scene files held them. Art and sound are blank
/// placeholders named after what they are.
/// </summary>
public static class Scenes {

    // Build order: Home 0, Game 1; Home is loaded first
    public static void Boot() {
        Engine.Boot(("Home", Home), ("Game", Game));
    }

    private static void Home() {

        // Play button's owner
        new GameObject("Home", typeof(HomeController));

        // Sound manager with its two sources and every clip; the music plays from the start
        GameObject sound = new GameObject("SoundManager", typeof(SoundManager));
        SoundManager manager = sound.GetComponent<SoundManager>();
        manager.source = sound.AddComponent<AudioSource>();
        manager.backgroundSource = sound.AddComponent<AudioSource>();
        foreach (FieldInfo field in typeof(SoundManager).GetFields()) {
            if (field.FieldType == typeof(AudioClip)) {
                field.SetValue(manager, new AudioClip(field.Name));
            }
        }
        manager.backgroundSource.clip = new AudioClip("music");
        manager.backgroundSource.Play();
    }

    private static void Game() {

        // Camera
        GameObject camera = new GameObject("Main Camera", typeof(CameraController));
        camera.transform.position = new Vector3(0, 0, -10);

        // Game controller and its settings
        GameController game = new GameObject("GameController", typeof(GameController)).GetComponent<GameController>();
        game.cameraComponent = camera.GetComponent<CameraController>();
        game.healthMax = 100;
        game.transformCamStart = 0;
        game.transformCamEnd = -3;
        game.transformRatioUI = 100;

        // Ritual UI with a wrapper for each player
        game.uiRitual = (RectTransform)Ui("Ritual").transform;
        game.ritualWrapperP1 = Ui("RitualP1").transform;
        game.ritualWrapperP1.SetParent(game.uiRitual);
        game.ritualWrapperP2 = Ui("RitualP2").transform;
        game.ritualWrapperP2.SetParent(game.uiRitual);

        // Texts, progress slider, damage flash and game-over screen
        game.uiComboP1 = Ui("ComboP1", typeof(Text)).GetComponent<Text>();
        game.uiComboP2 = Ui("ComboP2", typeof(Text)).GetComponent<Text>();
        game.uiLevel = Ui("Level", typeof(Text)).GetComponent<Text>();
        game.uiProgress = Ui("Progress", typeof(Text)).GetComponent<Text>();
        game.uiPoints = Ui("Points", typeof(Text)).GetComponent<Text>();
        game.uiSliderProgress = Ui("ProgressSlider", typeof(Slider)).GetComponent<Slider>();
        game.uiDamage = Ui("Damage", typeof(Image));
        game.uiDamage.GetComponent<Image>().enabled = false;
        game.uiDamageSprites = new[] { new Sprite("damage1"), new Sprite("damage2") };
        game.uiGameOver = Ui("GameOver");
        game.uiGameOver.SetActive(false);

        // Players and their effects
        game.player1 = Hero("Player1", -6);
        game.player2 = Hero("Player2", -7.5f);
        game.playerDamage = new GameObject("PlayerDamage", typeof(Animator)).GetComponent<Animator>();
        game.deathsplosion = new GameObject("Deathsplosion", typeof(Animator)).GetComponent<Animator>();

        // Spawn points
        game.enemySpawnPoint = Point("EnemySpawn", 8, -2);
        game.enemyPhysicsSpawnPoint = Point("EnemyPhysicsSpawn", 8, 1);
        game.heroGibSpawnPoint = Point("HeroGibSpawn", -6.5f, -2);

        // Prefab: a prompt, dimmed until its window opens
        GameObject step = Engine.Prefab(new GameObject("RitualStep", typeof(RectTransform), typeof(RitualStep), typeof(Text), typeof(Image)));
        RitualStep ritual = step.GetComponent<RitualStep>();
        ritual.backgrounds = new[] { new Sprite("ritualP1"), new Sprite("ritualP2") };
        ritual.label = step.GetComponent<Text>();
        ritual.background = step.GetComponent<Image>();
        ritual.background.color = new Color(1, 1, 1, 0.5f);
        game.ritualStepPrefab = step;

        // Prefabs: a creature, whose "die" clip calls FinishDeath, and its corpse
        GameObject enemy = Engine.Prefab(new GameObject("Enemy", typeof(EnemyController), typeof(SpriteRenderer), typeof(Animator), typeof(Collider2D)));
        EnemyController creature = enemy.GetComponent<EnemyController>();
        creature.healthMax = 200;
        creature.corpsePrefab = Engine.Prefab(new GameObject("EnemyCorpse", typeof(BunnyCorpseController), typeof(SpriteRenderer)));
        enemy.GetComponent<Animator>().events["die"] = "FinishDeath";
        game.enemyPrefab = enemy;

        // Prefabs: the game-over creature and three gibs
        game.enemyPhysicsPrefab = Engine.Prefab(new GameObject("EnemyPhysics", typeof(EnemyEndController), typeof(Rigidbody2D), typeof(Animator), typeof(SpriteRenderer)));
        game.heroGibsPrefabs = new GameObject[3];
        for (int i = 0; i < 3; i++) {
            GameObject gib = Engine.Prefab(new GameObject("HeroGib" + (i + 1), typeof(GibsController), typeof(SpriteRenderer), typeof(Rigidbody2D)));
            gib.GetComponent<GibsController>().sprites = new[] { new Sprite("gib" + (i + 1) + "a"), new Sprite("gib" + (i + 1) + "b") };
            game.heroGibsPrefabs[i] = gib;
        }
    }

    private static GameObject Ui(string name, params Type[] types) {
        Type[] all = new Type[types.Length + 1];
        all[0] = typeof(RectTransform);
        types.CopyTo(all, 1);
        return new GameObject(name, all);
    }

    // A player, whose "attack" clip calls DoAttack
    private static PlayerController Hero(string name, float x) {
        GameObject hero = new GameObject(name, typeof(PlayerController), typeof(Animator), typeof(Collider2D), typeof(SpriteRenderer));
        hero.tag = "Player";
        hero.transform.position = new Vector3(x, -2, 0);
        hero.GetComponent<Animator>().events["attack"] = "DoAttack";
        return hero.GetComponent<PlayerController>();
    }

    private static Transform Point(string name, float x, float y) {
        GameObject point = new GameObject(name);
        point.transform.position = new Vector3(x, y, 0);
        return point.transform;
    }
}
