/*
 * Drives the game end to end through Host: commands such as "Class.Method args", "axis", "button"
 * and "wait seconds" go in as text, and results come back from the screen text of Host.Show, from
 * Scene.characters, from PlayerPrefs and from console output. The constructor sends Console to a
 * fresh StringWriter and loads the game on a new GUID-named prefs path, and Dispose puts the
 * console back and deletes that file. Relaunch reloads from the same prefs, so saved progress
 * carries over. The engine state is static, so the assembly attribute turns off parallel test
 * runs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game's features, each through the scene that the example builds and the commands it takes.</summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// The path is unique per test, so saved prefs never leak from one test into another.
    /// </summary>
    string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
    StringWriter output = new StringWriter();
    /// <summary>
    /// The real console writer, restored in Dispose.
    /// </summary>
    TextWriter console = Console.Out;

    public GameTests()
    {
        Console.SetOut(output);
        Host.Load(prefs, false);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefs);
    }

    /// <summary>
    /// Clearing the captured output first lets a test check what only the new launch printed, such
    /// as the absence of "Notification" on a second launch.
    /// </summary>
    void Relaunch(bool fromNotification = false)
    {
        output.GetStringBuilder().Clear();
        Host.Load(prefs, fromNotification);
    }

    void Run(params string[] lines)
    {
        foreach (string line in lines)
            Host.Run(line);
    }

    /// <summary>
    /// The second test shows that GameMenu appears between 0.1 and 0.2 s after StartGame, so half a
    /// second is enough for the start to finish.
    /// </summary>
    void Start() { Run("StartManager.StartGame", "wait 0.5"); }

    static Transform Player { get { return Scene.characters[0]; } }
    /// <summary>
    /// Picks among same-named characters by order, so Character("Wolf", 1) is the second wolf.
    /// ElementAt throws if there are fewer.
    /// </summary>
    static Transform Character(string name, int index = 0) { return Scene.characters.Where(t => t.name == name).ElementAt(index); }
    static Enemy Enemy(string name, int index = 0) { return Character(name, index).GetComponent<Enemy>(); }
    static string Screen { get { return Host.Show(); } }
    /// <summary>
    /// Matches whole trimmed lines, so "GoldText: 2" does not match "GoldText: 25".
    /// </summary>
    static bool Shows(string line) { return Screen.Split('\n').Any(l => l.Trim() == line); }

    /// <summary>The value of the health bar above the character with that name.</summary>
    static float Bar(string name)
    {
        // The "  Name: " line is matched untrimmed, with its two-space indent, and the bar value
        // sits on the line just above it. If the name is absent, IndexOf gives -1 and index -2
        // throws.
        string[] lines = Screen.Split('\n');
        // Invariant culture, so "0.9" parses whatever the machine's locale.
        return float.Parse(lines[Array.IndexOf(lines, "  Name: " + name) - 1].Split(": ")[1], System.Globalization.CultureInfo.InvariantCulture);
    }

    static void Kill(string name, Enemy.Types by = global::Enemy.Types.Companion) { Enemy(name).GetDamage(10000, by, Player); }

    [Fact]
    public void FirstLaunchWritesDefaultsOnceAndARelaunchKeepsProgress()
    {
        // These defaults were written by the constructor's first load, before any command ran.
        Assert.Contains(PlayerPrefs.GetString("PlayerName"), new RandomNames().names);
        Assert.Equal(7, PlayerPrefs.GetFloat("Zoom"));
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal(200, Camera.main.layerCullDistances[15]);
        Assert.Contains("\"Get Free 2500 Gold !\" in 12:00:00, every 12:00:00", output.ToString());
        string name = PlayerPrefs.GetString("PlayerName");
        // Gold and volume are changed so the relaunch can show that they survive.
        Run("PlayerManager.AddBonusGold 30", "OptionsManager.ChangeSoundVolume 4");

        Relaunch();
        Assert.DoesNotContain("Notification", output.ToString());
        // A slider value of 4 comes back as volume 0.4, just as 7 gives 0.7 in the options test.
        Assert.Equal(0.4f, AudioListener.volume, 3);
        Start();
        Assert.True(Shows("PlayerName: " + name) && Shows("GoldText: 30"));
    }

    [Fact]
    public void StartGameShowsTheControllerThenSwitchesTheGameOnOnce()
    {
        // After 0.1 s the starter is still up and the wolf is passive, and by 0.2 s the game is
        // on.
        Run("StartManager.StartGame", "wait 0.1");
        Assert.True(Shows("Controller") && Shows("Starter") && !Shows("GameMenu"));
        Assert.Equal(global::Enemy.Mood.Passive, Enemy("Wolf").mood);
        Run("wait 0.1");
        Assert.True(Shows("GameMenu") && Enemy("Companion0").enabled);
        Assert.Equal(global::Enemy.Mood.Active, Enemy("Wolf").mood);
        // A second start is refused with an error, so the start runs once.
        Run("StartManager.StartGame");
        Assert.Contains("error: no StartManager", output.ToString());
    }

    [Fact]
    public void TheJoystickMovesAndTurnsThePlayerAndAHeldJumpGoesHigher()
    {
        Start();
        float idleDistance = Vector3.Distance(Camera.main.transform.position, Player.position);
        // Half a second of full right input must carry the player past x = 3, keep z near 0, turn
        // it to face +x and pull the camera back more than one unit.
        Run("axis Horizontal 1", "wait 0.5");
        Assert.True(Player.position.x > 3 && Math.Abs(Player.position.z) < 0.01f && Player.forward.x > 0.9f);
        Assert.True(Vector3.Distance(Camera.main.transform.position, Player.position) > idleDistance + 1);
        Run("axis Horizontal 0", "wait 1");
        float[] peaks = new float[2];
        for (int jump = 0; jump < 2; jump++)
        {
            // The first jump is held for 0.02 s and the second for 0.5 s. Then 100 steps of 0.02 s
            // sample the peak and leave time to land at y = 0.
            Run("button Jump 1", jump == 0 ? "wait 0.02" : "wait 0.5", "button Jump 0");
            for (int i = 0; i < 100; i++)
            {
                Run("wait 0.02");
                peaks[jump] = Math.Max(peaks[jump], Player.position.y);
            }
            Assert.Equal(0, Player.position.y);
        }
        Assert.True(peaks[0] > 1.5f && peaks[1] > peaks[0] + 1);
    }

    [Fact]
    public void AnAttackHitsTheEnemyInFrontFor80To120PercentOfTheDamage()
    {
        Start();
        // The player is set 2 units from the wolf along -z, so the wolf is within reach of the
        // attack.
        Player.position = Character("Wolf").position - new Vector3(0, 0, 2);
        Run("button Attack 1", "wait 0.45");
        Assert.InRange(Bar("Wolf"), 0.88f, 0.92f);
    }

    [Fact]
    public void PlayerHealthDrainsOnAHitAndRegenResumesThreeSecondsLater()
    {
        Start();
        // 50 damage from 200 gives 150 / 200 and a bar of 0.75.
        Run("BaseCharacterController.GetDamage 50");
        Assert.True(Shows("HealthText: 150 / 200") && Shows("HealthBar: 0.75") && Shows("DamageEffect"));
        // Still 150 at 2.9 s but 152 at 4.1 s, so regeneration starts only after the three-second
        // pause.
        Run("wait 2.9");
        Assert.True(Shows("HealthText: 150 / 200"));
        Run("wait 1.2");
        Assert.True(Shows("HealthText: 152 / 200"));
    }

    [Fact]
    public void PlayerDeathStopsInputClosesThePanelsAndShowsTheDeathScreenAndAds()
    {
        Start();
        // 30 gold pays for two player levels, which raises maximum health to 210.
        Run("PlayerManager.AddBonusGold 30", "PlayerManager.UpgradePlayerLevel", "PlayerManager.UpgradePlayerLevel");
        // Vertical input after death must leave the player at the origin. The death screen is not
        // up yet at 1 s but is by 3.1 s.
        Run("BaseCharacterController.GetDamage 500", "axis Vertical 1", "wait 1");
        Assert.True(Shows("HealthText: 0 / 210") && !Shows("UpgradePanel") && !Shows("DeathScreen"));
        Assert.Equal(Vector3.zero, Player.position);
        Run("wait 2.1");
        Assert.True(Shows("DeathScreen"));
        Assert.Contains("Interstitial ad shown", output.ToString());
    }

    [Fact]
    public void AKillByThePlayersSideDropsGoldThatThePlayerPicksUp()
    {
        Start();
        // Gold spawns 1.5 units above where the wolf died, and standing there collects it within
        // 0.1 s.
        Vector3 at = Character("Wolf").position;
        Kill("Wolf");
        Assert.True(Shows("QuestCounterFrame: (1/2)"));
        GameObject gold = Engine.objects.Single(g => g.name == "Gold" && g.activeSelf);
        Assert.Equal(at + new Vector3(0, 1.5f, 0), gold.transform.position);
        Player.position = at;
        Run("wait 0.1");
        Assert.False(gold.activeSelf);
        Assert.True(Shows("GoldText: 2"));

        // A kill by a Brave enemy neither counts toward the quest nor drops gold.
        Kill("Deer", global::Enemy.Types.Brave);
        Assert.True(Shows("QuestCounterFrame: (1/2)"));
        Assert.DoesNotContain(Engine.objects, g => g.name == "Gold" && g.activeSelf);
    }

    [Fact]
    public void ABraveEnemyChasesAndAttacksThePlayer()
    {
        Start();
        // Starting 6 units away, the wolf must close to within 3 and land a hit within 4 s.
        Player.position = Character("Wolf").position + new Vector3(6, 0, 0);
        Run("wait 4");
        Assert.True(Vector3.Distance(Player.position, Character("Wolf").position) < 3);
        Assert.False(Shows("HealthText: 200 / 200"));
    }

    [Fact]
    public void ACowardFleesAtRunSpeed()
    {
        Start();
        Player.position = Character("Deer").position + new Vector3(5, 0, 0);
        Run("wait 0.1");
        // At 5 units the deer switches to animator state 2 and agent speed 9.
        Assert.Equal(2, Character("Deer").GetComponent<Animator>().GetInteger("State"));
        Assert.Equal(9, Character("Deer").GetComponent<UnityEngine.AI.NavMeshAgent>().speed);

        // One that also flees at low health keeps fleeing once it has regenerated above that.
        Enemy("Companion0").friends.Add("Deer");
        Enemy("Companion1").friends.Add("Deer");
        // Reflection turns on the private low-health flee, with a threshold of 0.3, before 36
        // damage is dealt. The player is then kept 5 units away for 10 s.
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        typeof(Enemy).GetField("runLowHealth", flags).SetValue(Enemy("Deer"), true);
        typeof(Enemy).GetField("healthPercentToFlee", flags).SetValue(Enemy("Deer"), 0.3f);
        Enemy("Deer").GetDamage(36, global::Enemy.Types.Brave, Player);
        for (int i = 0; i < 100; i++)
        {
            Player.position = Character("Deer").position + new Vector3(5, 0, 0);
            Run("wait 0.1");
        }
        Assert.True((float)typeof(Enemy).GetField("currentHealth", flags).GetValue(Enemy("Deer")) > 15);
        Assert.Equal("Flee", typeof(Enemy).GetField("state", flags).GetValue(Enemy("Deer")).ToString());
    }

    [Fact]
    public void ARangedEnemyShootsProjectilesAtThePlayer()
    {
        Start();
        // The player is placed 12 units from the archer. After 6 s the player must be hurt and an
        // Arrow carrying a Projectile must exist.
        Player.position = Character("Archer").position + new Vector3(0, 0, -12);
        Run("wait 6");
        Assert.False(Shows("HealthText: 200 / 200"));
        Assert.Contains(Engine.objects, g => g.name == "Arrow" && g.GetComponent<Projectile>() != null);
    }

    [Fact]
    public void CompanionsFollowThePlayerAndComeBackAMinuteAfterDying()
    {
        Relaunch();
        Start();
        Player.position = new Vector3(-40, 0, 0);
        Run("wait 5");
        Assert.True(Vector3.Distance(Player.position, Character("Companion0").position) < 12);
        string name = PlayerPrefs.GetString("CompName0");
        // A null attacker is passed, so the death is not tied to the player.
        Enemy("Companion0").GetDamage(10000, global::Enemy.Types.Brave, null);
        Assert.Equal(global::Enemy.Mood.Dead, Enemy("Companion0").mood);
        Assert.False(Shows("Name: " + name));
        Run("wait 60");
        // After the minute, up to 150 more steps of 0.02 s (3 s) are allowed for the companion to
        // become Active.
        for (int i = 0; i < 150 && Enemy("Companion0").mood != global::Enemy.Mood.Active; i++)
            Run("wait 0.02");
        Transform cam = Camera.main.transform;
        // The respawn point is 15 units behind the camera along its forward direction, compared on
        // the ground plane within 0.5.
        Vector3 expected = cam.position - cam.forward * 15;
        Assert.Equal(global::Enemy.Mood.Active, Enemy("Companion0").mood);
        Assert.True(Shows("Name: " + name));
        Assert.True(Vector3.Distance(new Vector3(expected.x, 0, expected.z), Character("Companion0").position) < 0.5f);
    }

    [Fact]
    public void EnemiesSwitchOnAndOffByDistanceAndComeBackWhole()
    {
        Start();
        Run("wait 2");
        // The bear starts far enough away to be switched off, and moving the player to z = 190
        // switches it on within 2.1 s.
        Assert.False(Character("Bear").gameObject.activeSelf);
        Player.position = new Vector3(0, 0, 190);
        Run("wait 2.1");
        Assert.True(Character("Bear").gameObject.activeSelf);

        Player.position = Vector3.zero;
        Kill("Wolf");
        // A dead wolf stays on at 200 units, goes off at 220 with its mood Passive, and on return
        // comes back Active with its collider enabled.
        Player.position = Character("Wolf").position + new Vector3(0, 0, 200);
        Run("wait 2.1");
        Assert.True(Character("Wolf").gameObject.activeSelf);
        Player.position = Character("Wolf").position + new Vector3(0, 0, 220);
        Run("wait 2.1");
        Assert.False(Character("Wolf").gameObject.activeSelf);
        Assert.Equal(global::Enemy.Mood.Passive, Enemy("Wolf").mood);
        Player.position = Vector3.zero;
        Run("wait 2.1");
        Assert.Equal(global::Enemy.Mood.Active, Enemy("Wolf").mood);
        Assert.True(Character("Wolf").GetComponent<CapsuleCollider>().enabled);

        // A companion switched off by hand is switched back on.
        Character("Companion1").gameObject.SetActive(false);
        Run("wait 2.1");
        Assert.True(Character("Companion1").gameObject.activeSelf);
    }

    [Fact]
    public void CompletingAHuntPaysThePrizeAndLoadsTheNextQuest()
    {
        Start();
        Assert.True(Shows("QuestNameFrame: HUNT Wolf") && Shows("QuestProgress: ( 0 / 2 )") && Shows("WolfIcon (-3.0, 0.0, 25.0)"));
        // The prize is read from the QuestGold line, so the test does not depend on its amount.
        string prize = Screen.Split('\n').Single(l => l.Contains("QuestGold")).Split(": ")[1];
        // Two wolf kills finish the quest: the prize is shown and paid into gold, the Deer quest
        // loads and the saved Quest index becomes 1.
        Run("QuestManager.KilledEnemy Wolf", "QuestManager.KilledEnemy Wolf");
        Assert.True(Shows("PrizeText: " + prize) && Shows("GoldText: " + prize));
        Assert.True(Shows("QuestNameFrame: HUNT Deer") && Shows("QuestImage: DeerImage") && !Shows("WolfIcon (-3.0, 0.0, 25.0)"));
        Assert.Equal(1, PlayerPrefs.GetInt("Quest"));
    }

    [Fact]
    public void QuestsWrapRoundWithARisingTargetAndCountOnlyTheirName()
    {
        Start();
        // A deer kill does not count toward the Wolf quest.
        Run("QuestManager.KilledEnemy Deer");
        Assert.True(Shows("QuestProgress: ( 0 / 2 )"));
        // After Wolf, Deer and Archer the cycle returns to Wolf with its target raised from 2 to
        // 4, and a relaunch keeps both.
        foreach (string name in new[] { "Wolf", "Deer", "Archer" })
            Run("QuestManager.KilledEnemy " + name, "QuestManager.KilledEnemy " + name);
        Assert.True(Shows("QuestNameFrame: HUNT Wolf") && Shows("QuestProgress: ( 0 / 4 )"));
        Relaunch();
        Start();
        Assert.True(Shows("QuestNameFrame: HUNT Wolf") && Shows("QuestCounterFrame: (0/4)"));
    }

    [Fact]
    public void UpgradesCostGoldAndNamesAreSavedAndShown()
    {
        Start();
        // From 100 gold, one player level and one level for companion 1 leave 80. Maximum health
        // rises to 205 while current health stays at 200.
        Run("PlayerManager.AddBonusGold 100", "PlayerManager.UpgradePlayerLevel", "PlayerManager.UpgradeCompLevel 1");
        Assert.True(Shows("GoldText: 80") && Shows("PlayerLevel: ( Level 2 > 3 )") && Shows("PlayerHealth: 205") && Shows("PlayerPrice: 20"));
        Assert.True(Shows("HealthText: 200 / 205") && Shows("Comp1Health: 105") && Shows("Comp1Damage: 5.1"));
        // A name containing a space passes through whole, and the companion's name is saved under
        // CompName0.
        Run("PlayerManager.SetPlayerName Ayla Stone", "PlayerManager.SetComp0Name Bram");
        Assert.True(Shows("PlayerName: Ayla Stone") && Shows("Name: Bram"));
        Assert.Equal("Bram", PlayerPrefs.GetString("CompName0"));
        Run("PlayerManager.PlayerRandomName");
        Assert.Contains(PlayerPrefs.GetString("PlayerName"), new RandomNames().names);
    }

    [Fact]
    public void AnUpgradeIsRefusedWhenGoldIsShortAndAddGoldGivesAtLeastOne()
    {
        Start();
        // Each call adds at least one gold even for 0 or -5, so gold reads 2.
        Run("PlayerManager.AddGold 0", "PlayerManager.AddGold -5");
        Assert.True(Shows("GoldText: 2"));
        Run("PlayerManager.UpgradePlayerLevel", "PlayerManager.UpgradeCompLevel 0");
        Assert.True(Shows("GoldText: 2") && Shows("PlayerLevel: ( Level 1 > 2 )") && Shows("Comp0Level: ( Level 1 > 2 )"));
        // Both upgrades are refused, and the saved PlayerLevel 0 stands for the level shown as 1.
        Assert.Equal(0, PlayerPrefs.GetInt("PlayerLevel"));
    }

    [Fact]
    public void OptionsAreLoadedShownHiddenAndSaved()
    {
        Start();
        Assert.True(Shows("MinimapToggle: on") && Shows("Minimap") && Shows("FpsText: 50 FPS") && Shows("QualityHigh: on (locked)"));
        Run("OptionsManager.ToggleMinimap False", "OptionsManager.ToggleFPS False", "OptionsManager.ChangeSoundVolume 7", "OptionsManager.ToggleQuality 0");
        Assert.True(!Shows("Minimap") && !Shows("FpsText: 50 FPS") && Shows("QualityLow: on (locked)") && Shows("QualityHigh: off"));
        Assert.Equal(0.7f, AudioListener.volume, 3);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        // With the file deleted, the toggles alone do not write it. The later volume change writes
        // it with the toggled options too, which the relaunch shows.
        File.Delete(prefs);
        Run("OptionsManager.ToggleMinimap False", "OptionsManager.ToggleFPS False", "OptionsManager.ToggleQuality 0");
        Assert.False(File.Exists(prefs));
        Run("OptionsManager.ChangeSoundVolume 7");
        Relaunch();
        Start();
        Assert.True(Shows("MinimapToggle: off") && !Shows("Minimap") && Shows("VolumeSlider: 7") && Shows("QualityLow: on (locked)") && Shows("QualityHigh: off"));
    }

    [Fact]
    public void AnEnemyInRangeShowsItsBarAndFadesInFightMusicUntilItDies()
    {
        Start();
        // The fight music plays from an AudioSource on the player's "Range" child.
        AudioSource music = Player.Find("Range").GetComponent<AudioSource>();
        // The wolf is set 8 units from the player, away from the start area. It shows a full bar,
        // and the music starts below half volume and reaches full volume within 1 s.
        Player.position = new Vector3(0, 0, -80);
        Character("Wolf").position = Player.position + new Vector3(0, 0, 8);
        Run("wait 0.1");
        Assert.Equal(1, Bar("Wolf"));
        Assert.True(music.isPlaying && music.clip.name == "Fight0" && music.volume < 0.5f);
        Run("wait 1");
        Assert.True(music.volume >= 1);
        Kill("Wolf");
        // 2.1 s after the kill the music has stopped.
        Run("wait 2.1");
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void FightTracksCycleThroughThree()
    {
        Start();
        AudioSource music = Player.Find("Range").GetComponent<AudioSource>();
        string played = "";
        // Four enemies are brought into range one at a time and killed, so the track advances each
        // time and wraps after the third.
        foreach (Transform enemy in new[] { Character("Wolf"), Character("Wolf", 1), Character("Deer"), Character("Archer") })
        {
            enemy.position = Player.position + new Vector3(0, 0, 8);
            Run("wait 0.1");
            played += music.clip.name + " ";
            enemy.GetComponent<Enemy>().GetDamage(10000, global::Enemy.Types.Companion, Player);
        }
        Assert.Equal("Fight0 Fight1 Fight2 Fight0 ", played);
    }

    [Fact]
    public void RewardedVideosPayGoldAndInterstitialsShowEveryFiveMinutesAboveLevelOne()
    {
        Start();
        Assert.True(Shows("FreeGoldButton"));
        // A rewarded video pays 1000 gold and hides the button. After two upgrades and 3 s the
        // button is back.
        Run("AdsManager.ShowRewardedAd");
        Assert.True(Shows("GoldText: 1000") && !Shows("FreeGoldButton"));
        Run("PlayerManager.UpgradePlayerLevel", "PlayerManager.UpgradePlayerLevel", "wait 3");
        Assert.True(Shows("FreeGoldButton"));
        // About 301 s after the start at level 3, an interstitial is shown.
        Run("wait 298");
        Assert.Contains("Interstitial ad shown", output.ToString());
    }

    [Fact]
    public void NoInterstitialWhileTheSavedLevelIsOneOrLess()
    {
        Start();
        // One upgrade leaves the saved PlayerLevel at 1, so neither the five-minute timer nor
        // death shows an ad.
        Run("PlayerManager.AddBonusGold 10", "PlayerManager.UpgradePlayerLevel", "wait 301", "BaseCharacterController.GetDamage 500", "wait 3.1");
        Assert.True(Shows("DeathScreen"));
        Assert.DoesNotContain("Interstitial", output.ToString());
        Assert.DoesNotContain("Unity ad shown", output.ToString());
    }

    [Fact]
    public void LaunchedFromTheNotificationTheBonusButtonPays2500()
    {
        // A plain launch hides the bonus button and a launch from the notification shows it.
        // Claiming 2500 before starting pays it and hides the button again.
        Assert.False(Shows("BonusGoldButton"));
        Relaunch(true);
        Assert.True(Shows("BonusGoldButton"));
        Run("PlayerManager.AddBonusGold 2500");
        Start();
        Assert.True(Shows("GoldText: 2500") && !Shows("BonusGoldButton"));
    }
}
