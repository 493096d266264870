/*
 * xUnit tests drive the game one fixed 60 Hz frame at a time through Engine and check scene
 * objects, UI text and the sounds written to the console. The constructor swaps Console.Out for a
 * StringWriter, and Count later tallies the "sound: name" lines it gathered. xUnit builds a new
 * instance for each test, so every test boots the scenes, clicks Play and runs two frames before
 * its own steps. Dispose puts the original writer back. Tests run one at a time because they share
 * the console and static instances such as GameController.instance.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of ../shared/JOBS.md, then the rules they rest on. Each starts as the program
/// does: the Player's scenes registered, Home loaded, the Play button clicked.
/// </summary>
public class JobTests : IDisposable {

    /// <summary>
    /// One frame is 1/60 s. Wait turns seconds into a rounded frame count: Wait(0.6f) runs 36
    /// frames and Wait(1.05f) runs 63.
    /// </summary>
    private const float Frame = 1 / 60f;
    /// <summary>
    /// Collects everything written to Console during one test, so sound counts start at zero in
    /// each test.
    /// </summary>
    private readonly StringWriter output = new StringWriter();
    /// <summary>
    /// Holds the writer in place before the swap so Dispose can restore it.
    /// </summary>
    private readonly TextWriter console = Console.Out;

    /// <summary>
    /// Reads the static instance on every access. After TryAgain reloads the scene it returns the
    /// new controller, while a reference kept earlier still points at the old one.
    /// </summary>
    private static GameController Game {
        get { return GameController.instance; }
    }

    public JobTests() {
        Console.SetOut(output);
        // Clears the static field before Boot so that an instance set during an earlier test does
        // not carry into this one.
        SoundManager.instance = null;
        Scenes.Boot();
        Engine.SendAll("PlayButton");

        // The Game scene loads at the end of the click's frame and starts in the next
        Engine.Frame(Frame);
        Engine.Frame(Frame);
    }

    public void Dispose() {
        Console.SetOut(console);
    }

    private static void Wait(float seconds) {
        // The limit is seconds / Frame rounded to a whole number. For 2.65 s that is 159 frames.
        for (int i = 0; i < Math.Round(seconds / Frame); i++) {
            Engine.Frame(Frame);
        }
    }

    private static float Y(Component c) {
        // Reads UI height in anchored units. The component must have a RectTransform, otherwise
        // GetComponent returns null and this throws.
        return c.GetComponent<RectTransform>().anchoredPosition.y;
    }

    // Runs frames until an unanswered prompt of the player is well inside the window
    private static RitualStep Prompt(int player) {
        // Any value other than 1 selects player 2's column.
        Transform wrapper = player == 1 ? Game.ritualWrapperP1 : Game.ritualWrapperP2;
        while (true) {
            // Looks for an unanswered prompt strictly between 20 and 50. Prompts appear near 143
            // and fall about 60 units a second, so the first one reaches this band after roughly
            // 1.6 s. The loop has no frame cap.
            RitualStep step = Object.FindObjectsOfType<RitualStep>().FirstOrDefault(s => s.transform.parent == wrapper && !s.isSuccessful && Y(s) < 50 && Y(s) > 20);
            if (step) {
                return step;
            }
            Engine.Frame(Frame);
        }
    }

    private int Count(string sound) {
        // Counts exact matches only. Trim removes a trailing '\r', so Windows line endings still
        // match, but longer names that share a prefix do not.
        return output.ToString().Split('\n').Count(line => line.Trim() == "sound: " + sound);
    }

    [Fact]
    public void PlayButtonLoadsTheGameScene() {
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find("Home"));
        Assert.NotNull(GameObject.Find("GameController"));
    }

    [Fact]
    public void EachPlayerGetsAFallingPromptEveryRitualRate() {
        // 63 frames is just past the first spawn, so each column must hold exactly one prompt.
        Wait(1.05f);
        RitualStep p1 = Object.FindObjectsOfType<RitualStep>().Single(s => s.transform.parent == Game.ritualWrapperP1);
        RitualStep p2 = Object.FindObjectsOfType<RitualStep>().Single(s => s.transform.parent == Game.ritualWrapperP2);
        Assert.Contains(p1.targetKey, new[] { KeyCode.A, KeyCode.S, KeyCode.D });
        Assert.Contains(p2.targetKey, new[] { KeyCode.J, KeyCode.K, KeyCode.L });
        Assert.Equal(p2.targetKey.ToString(), p2.label.text);
        Assert.Equal("ritualP1", p1.background.sprite.name);
        Assert.Equal("ritualP2", p2.background.sprite.name);
        Assert.InRange(Y(p1), 141, 145);

        // 60 / ritualRate units a second, and a new pair a second later
        float y = Y(p1);
        Wait(0.6f);
        // 0.6 s is 36 frames at one unit a frame, so the prompt drops by 36. The precision
        // argument of 1 compares to one decimal place.
        Assert.Equal(y - 36, Y(p1), 1);
        Wait(0.5f);
        // Two prompts per player, from the first pair and the second.
        Assert.Equal(4, Object.FindObjectsOfType<RitualStep>().Length);
    }

    [Fact]
    public void HittingAPromptScores() {
        RitualStep step = Prompt(1);
        Assert.Equal(Color.white, step.background.color);
        // Presses the prompt's key during this frame.
        Engine.Frame(Frame, step.targetKey);
        Assert.Equal(new Color(0, 1, 0, 1), step.background.color);
        Assert.Equal(1, Count("audioSuccess"));
        // 2 XP out of 50 gives the text "2/50" and a slider value of 2 / 50 = 0.04.
        Assert.Equal("2/50", Game.uiProgress.text);
        Assert.Equal(0.04f, Game.uiSliderProgress.value, 3);
        Assert.Equal("2", Game.uiPoints.text);
        Assert.Equal("", Game.uiComboP1.text);

        // The answered prompt leaves without penalty; the next hit shows the combo
        Engine.Frame(Frame, Prompt(1).targetKey);
        Assert.Equal("2", Game.uiComboP1.text);
        Assert.Equal("5", Game.uiPoints.text);
    }

    [Fact]
    public void MissedPromptTurnsRedResetsTheComboAndIsDestroyed() {
        RitualStep step = Prompt(2);
        Game.comboP2 = 4;
        // Presses a wrong player 2 key together with player 1's A. The combo still reads 4, so
        // neither press resets it.
        Engine.Frame(Frame, new[] { KeyCode.J, KeyCode.K, KeyCode.L }.First(k => k != step.targetKey), KeyCode.A);
        Assert.Equal("4", Game.uiComboP2.text);
        // Runs frames until the unanswered prompt has fallen below 15, past the band where it can
        // be hit.
        while (Y(step) > 15) {
            Engine.Frame(Frame);
        }
        // Compares only the RGB channels, so the alpha value does not affect the check.
        Assert.Equal((1f, 0f, 0f), (step.background.color.r, step.background.color.g, step.background.color.b));
        Assert.Equal(0, Game.comboP2);
        Assert.Equal("", Game.uiComboP2.text);
        Wait(0.7f);
        // A destroyed Unity object compares as false.
        Assert.False(step);
    }

    [Fact]
    public void XpAtTheMaximumLevelsUpAndDropsTheSurplus() {
        // 49 plus the 2 from one hit reaches the 50 cap. The level rises, and the progress shows
        // "0/100" instead of carrying the extra point.
        Game.levelProgress = 49;
        Engine.Frame(Frame, Prompt(1).targetKey);
        Assert.Equal("Level 2", Game.uiLevel.text);
        Assert.Equal("0/100", Game.uiProgress.text);
        Assert.Equal(1, Count("audioLevelUp"));
        Assert.Equal(0.9f, Game.ritualRate, 3);
        Assert.Equal(2.75f, Game.enemyRate, 3);
        Assert.Equal(1.1f, Game.enemySpeed, 3);

        // Past the tenth level the pacing holds, so prompts and creatures keep coming
        Game.level = 12;
        Assert.Equal(0.1f, Game.ritualRate, 3);
        Assert.Equal(0.75f, Game.enemyRate);
    }

    [Fact]
    public void ACreatureSpawnsAndWalksTowardThePlayers() {
        // 159 frames pass with no creature, and by 201 frames exactly one has appeared.
        Wait(2.65f);
        Assert.Empty(Game.enemies);
        Wait(0.7f);
        EnemyController enemy = Assert.Single(Game.enemies);
        Assert.InRange(enemy.speed, 0.5f, 1.75f);
        // The creature is angry exactly when its speed is above 1.5.
        Assert.Equal(enemy.speed - 1 > 0.5f, enemy.GetComponent<Animator>().GetBool("isAngry"));
        Assert.InRange(enemy.transform.position.y, -2f, -1.25f);
        Assert.InRange(enemy.transform.localScale.x, 0.7f, 1f);
        float x = enemy.transform.position.x;
        Wait(1);
        // After 60 frames the creature is speed units further left, checked to two decimals.
        Assert.Equal(x - enemy.speed, enemy.transform.position.x, 2);
    }

    [Fact]
    public void EveryThirdComboHitAttacksTheCreature() {
        Wait(3.4f);
        EnemyController enemy = Game.enemies[0];
        RitualStep step = Prompt(1);
        // With the combo at 2, this hit makes it 3, which triggers the attack.
        Game.comboP1 = 2;
        Engine.Frame(Frame, step.targetKey);
        Assert.Equal("attack", Game.player1.animationController.lastTrigger);
        float x = enemy.transform.position.x;

        // The attack clip lands the hit: knocked back
        Engine.Frame(Frame);
        // One hit takes the creature from 200 to 100, the same drop the nearest-creature test
        // checks.
        Assert.Equal(100, enemy.healthCurrent);
        Assert.InRange(enemy.transform.position.x, x + 0.45f, x + 0.5f);
        Assert.Equal((1, 1), (Count("audioAttack"), Count("audioKill")));

        // The second kills: a corpse, and the creature gone when its death animation ends
        step = Prompt(1);
        // The combo goes from 5 to 6, another multiple of three.
        Game.comboP1 = 5;
        Engine.Frame(Frame, step.targetKey);
        Engine.Frame(Frame);
        Assert.Equal("die", enemy.GetComponent<Animator>().lastTrigger);

        // A hit on the dying creature leaves no second corpse
        Game.player2.DoAttack();
        BunnyCorpseController corpse = Assert.Single(Object.FindObjectsOfType<BunnyCorpseController>());
        Engine.Frame(Frame);
        // The creature is destroyed one frame after the corpse appears, and it is also removed
        // from Game.enemies.
        Assert.False(enemy);
        Assert.DoesNotContain(enemy, Game.enemies);
        Wait(2.6f);
        // Partway through its fade the corpse's alpha sits between 0.01 and 0.9. Half a second
        // later the corpse is gone.
        Assert.InRange(corpse.GetComponent<SpriteRenderer>().color.a, 0.01f, 0.9f);
        Wait(0.5f);
        Assert.False(corpse);
    }

    [Fact]
    public void ACreatureReachingAPlayerHurts() {
        // One creature on the field
        Wait(3.4f);
        // Raises enemyRate so that no second creature spawns while the loop waits for contact.
        Game.enemyRate = 1000;
        EnemyController enemy = Game.enemies[0];
        while (Game.healthCurrent == 100) {
            Engine.Frame(Frame);
        }
        Assert.Equal(90, Game.healthCurrent);
        Assert.False(enemy);
        Assert.Empty(Object.FindObjectsOfType<BunnyCorpseController>());
        Assert.Equal(1, Count("audioHurt"));
        Assert.Equal("damage", Game.playerDamage.lastTrigger);

        // A red flash, then the camera and ritual UI ease toward the end
        Engine.Frame(Frame);
        UnityEngine.UI.Image flash = Game.uiDamage.GetComponent<UnityEngine.UI.Image>();
        Assert.True(flash.enabled);
        Assert.Equal(new Color(1, 0.7f, 0.7f, 0.25f), flash.color);
        Wait(0.5f);
        Assert.False(flash.enabled);
        // At 0.5 s after the hit, the camera's x is near -0.3 and the ritual UI's x is near -30.
        Assert.Equal(-0.3f, Game.cameraComponent.transform.localPosition.x, 2);
        Assert.Equal(-30, Game.uiRitual.anchoredPosition.x, 1);
    }

    [Fact]
    public void HealthAtZeroEndsTheGame() {
        Wait(3.4f);
        EnemyController enemy = Game.enemies[0];
        // Pressing Space sets isGameOver within the same frame.
        Engine.Frame(Frame, KeyCode.Space);
        Assert.True(Game.isGameOver);
        Assert.False(SoundManager.instance.backgroundSource.isPlaying);
        float x = enemy.transform.position.x;
        Engine.Frame(Frame);
        // After game over, creatures move ten times their speed per second: speed × 10 / 60 per
        // frame.
        Assert.Equal(x - enemy.speed * 10 / 60, enemy.transform.position.x, 3);
        Assert.Empty(Object.FindObjectsOfType<RitualStep>());
        EnemyEndController first = Object.FindObjectsOfType<EnemyEndController>()[0];

        // Sounds at 0, 0.5, 1 and 2 s; creatures thrown every frame
        Wait(2.9f);
        // Select(Count) maps each sound name to its tally. The gibs sound has not played yet at
        // this point.
        Assert.Equal(new[] { 1, 1, 1, 1, 0 }, new[] { "audioGameOver", "audioMaul", "audioHiss", "audioScream", "audioGibs" }.Select(Count));
        EnemyEndController[] thrown = Object.FindObjectsOfType<EnemyEndController>();
        // More than 150 thrown creatures exist after 174 frames, close to one per frame.
        Assert.True(thrown.Length > 150);
        Assert.True(thrown.Count(e => e.GetComponent<Animator>().lastTrigger == "alt") > thrown.Length / 2);

        // At 3 s the blob bursts and fifteen gibs fly
        Wait(0.2f);
        Assert.Equal(1, Count("audioGibs"));
        Assert.Equal("explode", Game.deathsplosion.lastTrigger);
        GibsController[] gibs = Object.FindObjectsOfType<GibsController>();
        Assert.Equal(15, gibs.Length);
        Assert.All(gibs, g => Assert.StartsWith("gib", g.spriteComponent.sprite.name));

        // At 5 s the game-over screen; each thrown creature and gib is gone after 5 s
        Wait(1.8f);
        // The first thrown creature, made one frame after game over, still exists at 5 s and is
        // gone 0.2 s later.
        Assert.True(first);
        Assert.False(Game.uiGameOver.activeSelf);
        Wait(0.2f);
        Assert.False(first);
        Assert.True(Game.uiGameOver.activeSelf);
        Assert.Equal(1, Count("audioTryAgain"));
        Wait(3);
        Assert.All(gibs, g => Assert.False(g));
    }

    [Fact]
    public void TryAgainReloadsAFreshGameAndKeepsTheSoundManager() {
        Game.level = 2;
        Game.points = 40;
        Engine.Frame(Frame, KeyCode.Space);
        // 306 frames puts the game past its 5 s game-over screen.
        Wait(5.1f);
        SoundManager sound = SoundManager.instance;
        GameController old = Game;
        Engine.SendAll("TryAgain");
        Engine.Frame(Frame);
        // The reload needs two frames, the same as the constructor's Play click.
        Engine.Frame(Frame);
        // Game now reads the new scene's controller, not the stale reference held in old.
        Assert.NotSame(old, Game);
        Assert.True(sound);
        Assert.Same(sound, SoundManager.instance);
        Assert.Equal(("Level 1", "0", "0/50"), (Game.uiLevel.text, Game.uiPoints.text, Game.uiProgress.text));
        Assert.Equal(100, Game.healthCurrent);
        Assert.False(Game.isGameOver);
        Assert.Empty(Object.FindObjectsOfType<EnemyEndController>());

        // The copy in a reloaded Home scene removes itself
        SceneManager.LoadScene("Home");
        // Home holds another SoundManager. After two frames only the surviving instance remains.
        Engine.Frame(Frame);
        Engine.Frame(Frame);
        Assert.Same(sound, Assert.Single(Object.FindObjectsOfType<SoundManager>()));
    }

    [Fact]
    public void AnAttackHitsTheNearestCreatureOrNothing() {
        // No creature: the third hit starts no attack, and a landing hit finds none
        RitualStep step = Prompt(1);
        Game.comboP1 = 2;
        Engine.Frame(Frame, step.targetKey);
        // With no creature on the field, the third combo hit sets no trigger.
        Assert.Null(Game.player1.animationController.lastTrigger);
        Game.player2.DoAttack();
        Assert.Equal(0, Count("audioAttack"));

        // Two creatures: the smallest x takes the hit
        while (Game.enemies.Count < 2) {
            Engine.Frame(Frame);
        }
        Engine.Frame(Frame);
        // Sorts the creatures by local x. The assert checks that the one at the smallest x loses
        // 100 of its 200 health.
        EnemyController[] byX = Game.enemies.OrderBy(e => e.transform.localPosition.x).ToArray();
        Game.player2.DoAttack();
        Assert.Equal((100f, 200f), (byX[0].healthCurrent, byX[1].healthCurrent));
    }

    [Fact]
    public void TheComboTextGetsOneBangPerFive() {
        Game.comboP1 = 4;
        Game.comboP2 = 12;
        // 12 shows two bangs and 4 shows none. A combo of 1 shows an empty string.
        Assert.Equal(("4", "12!!"), (Game.uiComboP1.text, Game.uiComboP2.text));
        Game.comboP1 = 5;
        Game.comboP2 = 1;
        Assert.Equal(("5!", ""), (Game.uiComboP1.text, Game.uiComboP2.text));
    }

    [Fact]
    public void APromptAnsweredTwiceCountsOnce() {
        RitualStep step = Prompt(1);
        Engine.Frame(Frame, step.targetKey);
        Engine.Frame(Frame, step.targetKey);
        // The second press finds the prompt already answered, so the combo, points and success
        // sound each count once.
        Assert.Equal((1, "2"), (Game.comboP1, Game.uiPoints.text));
        Assert.Equal(1, Count("audioSuccess"));
    }

    [Fact]
    public void DamageAfterDeathStartsNoSecondGameOver() {
        Game.TakeDamage(100);
        Game.TakeDamage(10);
        Wait(0.6f);
        // After the second damage, one game-over sound and one maul sound are still all that have
        // played.
        Assert.Equal((1, 1), (Count("audioGameOver"), Count("audioMaul")));
        Assert.Equal(-50, Game.healthCurrent);
    }

    [Fact]
    public void ACreatureTouchingAPlayerAfterGameOverDoesNoHarm() {
        Wait(3.4f);
        EnemyController enemy = Game.enemies[0];
        Engine.Frame(Frame, KeyCode.Space);
        // Runs frames until the creature has moved past x = -9. It is not destroyed on contact,
        // and the hurt count and health match a single hurt.
        while (enemy.transform.position.x > -9) {
            Engine.Frame(Frame);
        }
        Assert.True(enemy);
        Assert.Equal(1, Count("audioHurt"));
        Assert.Equal(-50, Game.healthCurrent);
    }
}
