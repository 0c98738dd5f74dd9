/*
 * The game's scene, built in code with the values a designer would set in the editor. Art and
 * sound are blank named placeholders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Root of the UI tree that Host.Show prints; replaced on each Build.
    /// </summary>
    public static Transform canvas;
    /// <summary>
    /// Built in order Player, Companion0, Companion1, Archer, Wolf, Wolf, Deer, Bear, which is the
    /// minimap order Show prints; cleared at the start of Build so a reload does not list old
    /// objects.
    /// </summary>
    public static List<Transform> characters = new List<Transform>();
    /// <summary>The UI controls' own part of a click, as wired in the editor: the control takes the value it passes on.</summary>
    public static Dictionary<string, Action<string>> controls = new Dictionary<string, Action<string>>();

    /// <summary>
    /// Parenting keeps local values, so position is relative to the parent; activity is set last,
    /// and an object made inactive stays off until a script switches it on.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3), bool active = true, string tag = "Untagged")
    {
        GameObject g = new GameObject(name) { tag = tag };
        if (parent)
            g.transform.SetParent(parent, false);
        g.transform.localPosition = position;
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// The setter runs at once, so every field is filled before Build returns and the first frame
    /// starts.
    /// </summary>
    static T Add<T>(GameObject g, Action<T> set = null) where T : Component, new()
    {
        T c = g.AddComponent<T>();
        if (set != null)
            set(c);
        return c;
    }

    static Text Label(string name, Transform parent, string text = "") { return Add<Text>(Make(name, parent), t => t.text = text); }
    /// <summary>An effect whose animation switches it off after the given time.</summary>
    static GameObject Effect(string name, Transform parent, float length)
    {
        // Built inactive, so it shows only when a script switches it on, starting from its Play
        // state.
        GameObject g = Make(name, parent, default(Vector3), false);
        Add<Animator>(g, a => { a.entry = "Play"; a.states.Add(new AnimatorState { name = "Play", length = length, deactivates = true }); });
        return g;
    }

    static Toggle Switch(string name, Transform parent) { return Add<Toggle>(Make(name, parent)); }
    static AudioClip Clip(string name) { return new AudioClip { name = name }; }
    /// <summary>
    /// One-clip arrays for the sound fields that take an array.
    /// </summary>
    static AudioClip[] Clips(string name) { return new[] { Clip(name) }; }

    /// <summary>
    /// E.g. State("Melee1", null, 1f, "MeleeAttack", 0.5f) gives a 1 second state with no tag,
    /// whose event MeleeAttack has eventTime 0.5.
    /// </summary>
    static AnimatorState State(string name, string tag = null, float length = 0, string eventName = null, float eventTime = 0)
    {
        return new AnimatorState { name = name, tag = tag, length = length, eventName = eventName, eventTime = eventTime };
    }

    /// <summary>
    /// Companions are tagged Companion and all others Enemy; each gets a child Detector whose
    /// trigger sphere has radius detectRadius and a Minimap child, and is added to characters.
    /// </summary>
    static Enemy MakeEnemy(string name, Vector3 position, Transform parent, Enemy.Types type, float maxHealth, float damage, float runSpeed, float wanderRadius, float detectRadius)
    {
        GameObject g = Make(name, parent, position, true, type == Enemy.Types.Companion ? "Companion" : "Enemy");
        Add<NavMeshAgent>(g);
        Add<Animator>(g, a =>
        {
            a.entry = "Idle";
            // Idle is the only state tagged Can Hit.
            a.states.AddRange(new[] { State("Idle", "Can Hit"), State("Melee1", null, 1f, "MeleeAttack", 0.5f), State("Melee2", null, 1.2f, "MeleeAttack", 0.6f),
                State("Ranged1", null, 1f, "RangedAttack", 0.5f), State("Ranged2", null, 1.2f, "RangedAttack", 0.6f), State("Hit", null, 0.4f) });
            a.entryBehaviours.Add(new EnemyAttackFinisher());
        });
        Add<AudioSource>(g);
        Add<CapsuleCollider>(g);
        Enemy enemy = Add<Enemy>(g, e =>
        {
            e.type = type;
            e.maxHealth = maxHealth;
            e.damage = damage;
            e.runSpeed = runSpeed;
            e.wanderRadius = wanderRadius;
            // Every character made here starts able to melee; the archer switches it off after.
            e.canMeleeAttack = true;
            e.attackSounds = Clips(name + "Attack");
            e.deathSounds = Clips(name + "Death");
            e.reactionSounds = Clips(name + "Reaction");
        });
        Add<EnemyDetector>(Make("Detector", g.transform));
        // Find returns the Detector just made, the only child with that name.
        Add<SphereCollider>(g.transform.Find("Detector").gameObject, s => { s.isTrigger = true; s.radius = detectRadius; });
        Make("Minimap", g.transform);
        characters.Add(g.transform);
        return enemy;
    }

    public static void Build()
    {
        characters.Clear();
        // Layer 8 is named Ground to match ground.layer below.
        LayerMask.names[8] = "Ground";

        // Prefabs, kept inactive.
        GameObject sliderPrefab = Make("HealthSlider", null, default(Vector3), false);
        // The slider goes on the same prefab object, inside the setter, so HealthSlider.slider is
        // set before the name label is added.
        HealthSlider healthSlider = Add<HealthSlider>(sliderPrefab, h => h.slider = Add<Slider>(sliderPrefab));
        healthSlider.nameText = Label("Name", sliderPrefab.transform);
        // Prefabs are inactive roots outside the canvas and reach scripts only through the fields
        // set below.
        GameObject combatText = Effect("CombatText", null, 1);
        Label("Text", combatText.transform);
        GameObject hitEffect = Effect("HitEffect", null, 0.5f);
        Add<ParticleSystem>(hitEffect);
        GameObject gold = Make("Gold", null, default(Vector3), false, "Collect");
        // Gold is tagged Collect and picked up through a trigger of radius 1.
        Add<SphereCollider>(gold, s => { s.isTrigger = true; s.radius = 1; });
        Collectable goldPrefab = Add<Collectable>(gold);
        ParticleSystem collectEffect = Add<ParticleSystem>(Make("CollectEffect", null, default(Vector3), false));
        ParticleSystem levelUpEffect = Add<ParticleSystem>(Make("LevelUpEffect", null, default(Vector3), false));
        GameObject projectile = Make("Arrow", null, default(Vector3), false);
        Add<Rigidbody>(projectile);
        Add<SphereCollider>(projectile, s => { s.isTrigger = true; s.radius = 0.3f; });
        Add<Projectile>(projectile, p => { p.speed = 20; p.disableTimer = 3; });
        // Order must match each quest's iconNumber, since MapIconCreator indexes iconPrefabs by
        // it: 0 Wolf, 1 Deer, 2 Archer.
        GameObject[] icons = { Make("WolfIcon", null, default(Vector3), false), Make("DeerIcon", null, default(Vector3), false), Make("ArcherIcon", null, default(Vector3), false) };

        // The canvas and every UI element the scripts name.
        canvas = Make("Canvas").transform;
        // Starter, the joystick controller, the bonus gold button and the game menu are hidden at
        // launch; StartManager receives them.
        GameObject starter = Make("Starter", canvas, default(Vector3), false);
        GameObject controller = Make("Controller", canvas, default(Vector3), false);
        Make("Joystick", controller.transform);
        Make("JumpButton", controller.transform);
        Make("AttackButton", controller.transform);
        GameObject bonusGold = Make("BonusGoldButton", canvas, default(Vector3), false);
        GameObject damageEffect = Effect("DamageEffect", canvas, 0.3f);
        Transform menu = Make("GameMenu", canvas, default(Vector3), false).transform;
        Text healthText = Label("HealthText", menu);
        Slider healthBar = Add<Slider>(Make("HealthBar", menu));
        Text goldText = Label("GoldText", menu);
        GameObject questFrame = Make("QuestFrame", menu);
        Animator questAnimator = Add<Animator>(questFrame, a => a.entry = "Idle");
        Text questNameFrame = Label("QuestNameFrame", questFrame.transform);
        Text questCounterFrame = Label("QuestCounterFrame", questFrame.transform);
        GameObject freeGoldButton = Make("FreeGoldButton", menu, default(Vector3), false);
        GameObject minimap = Make("Minimap", menu, default(Vector3), false);
        // Built active so Label can set its text, then hidden; OptionsManager gets the object.
        GameObject fpsText = Label("FpsText", menu, "50 FPS").gameObject;
        fpsText.SetActive(false);

        Transform upgrades = Make("UpgradePanel", menu).transform;
        Text playerNameText = Label("PlayerName", upgrades);
        InputField playerNameInput = Add<InputField>(Make("PlayerNameInput", upgrades));
        Text levelText = Label("PlayerLevel", upgrades), playerHealth = Label("PlayerHealth", upgrades);
        Text playerDamage = Label("PlayerDamage", upgrades), playerPrice = Label("PlayerPrice", upgrades);
        // Index 0 and 1 match the Comp0 and Comp1 names and the companions array order.
        InputField[] compInputs = new InputField[2];
        Text[] compLevels = new Text[2], compHealths = new Text[2], compDamages = new Text[2], compPrices = new Text[2];
        for (int i = 0; i < 2; i++)
        {
            compInputs[i] = Add<InputField>(Make("Comp" + i + "NameInput", upgrades));
            compLevels[i] = Label("Comp" + i + "Level", upgrades);
            compHealths[i] = Label("Comp" + i + "Health", upgrades);
            compDamages[i] = Label("Comp" + i + "Damage", upgrades);
            compPrices[i] = Label("Comp" + i + "Price", upgrades);
        }
        Transform questPanel = Make("QuestPanel", menu).transform;
        Image questImage = Add<Image>(Make("QuestImage", questPanel));
        Text questName = Label("QuestName", questPanel), questProgress = Label("QuestProgress", questPanel), questGold = Label("QuestGold", questPanel);
        Transform options = Make("OptionsPanel", menu).transform;
        Toggle minimapToggle = Switch("MinimapToggle", options), fpsToggle = Switch("FpsToggle", options);
        Slider volumeSlider = Add<Slider>(Make("VolumeSlider", options));
        // Low, medium, high: the ToggleQuality argument indexes this order.
        Toggle[] qualityToggles = { Switch("QualityLow", options), Switch("QualityMedium", options), Switch("QualityHigh", options) };
        GameObject notif = Make("QuestNotice", canvas, default(Vector3), false);
        Text notifText = Label("PrizeText", notif.transform);
        GameObject deathScreen = Make("DeathScreen", canvas, default(Vector3), false);

        // The world.
        GameObject ground = Make("Ground", null, new Vector3(0, -0.5f, 0));
        ground.layer = 8;
        // A 1000 by 1000 box, 1 high, centred at y = -0.5, so its top is at y = 0, where
        // CharacterMovement stops falls.
        Add<BoxCollider>(ground, b => b.size = new Vector3(1000, 1, 1000));
        GameObject cameraObject = Make("Main Camera", null, new Vector3(0, 4, -7), true, "MainCamera");
        cameraObject.transform.rotation = Quaternion.LookRotation(new Vector3(0, -0.5f, 1));
        Add<Camera>(cameraObject);
        // The follow camera, shake and player controller start disabled; StartManager gets
        // references to them.
        RpgCamera rpgCamera = Add<RpgCamera>(cameraObject, c => c.enabled = false);
        CameraShake cameraShake = Add<CameraShake>(cameraObject, c => c.enabled = false);
        GameObject minimapCamera = Make("MinimapCamera", null, new Vector3(0, 100, 0), false);
        AudioSource music = Add<AudioSource>(Make("Music"));

        GameObject player = Make("Player", null, Vector3.zero, true, "Player");
        Add<CapsuleCollider>(player);
        Add<CharacterMovement>(player);
        Add<AudioSource>(player);
        BaseCharacterController character = Add<BaseCharacterController>(player, c =>
        {
            c.enabled = false;
            c.healthText = healthText;
            c.healthSlider = healthBar;
            c.attackSounds = Clips("Swing");
            c.deathSounds = Clips("PlayerDeath");
            c.collectSound = Clip("Coin");
            c.damageEffect = damageEffect;
        });
        GameObject model = Make("Model", player.transform);
        Add<Animator>(model, a =>
        {
            a.entry = "Idle";
            // Both attacks are tagged Attack and carry a MeleeAttack event; Attack0 lasts 0.6
            // seconds with eventTime 0.3.
            a.states.AddRange(new[] { State("Idle", "Can Hit"), State("Attack0", "Attack", 0.6f, "MeleeAttack", 0.3f), State("Attack1", "Attack", 0.7f, "MeleeAttack", 0.35f), State("Hit", null, 0.3f) });
        });
        Add<PlayerAttacker>(model);
        GameObject damager = Make("Damager", player.transform, new Vector3(0, 1, 1.25f));
        // Centred 1.25 ahead at height 1 and 2.5 deep, the box reaches from the player to 2.5
        // ahead; its collider starts disabled.
        Add<BoxCollider>(damager, b => { b.isTrigger = true; b.enabled = false; b.size = new Vector3(1.5f, 2, 2.5f); });
        Add<Damager>(damager);
        GameObject range = Make("Range", player.transform);
        // A 15 radius trigger around the player, with a silent audio source and three fight clips
        // for SliderEnabler.
        Add<SphereCollider>(range, s => { s.isTrigger = true; s.radius = 15; });
        Add<AudioSource>(range, s => s.volume = 0);
        Add<SliderEnabler>(range, s => s.fightMusics = new[] { Clip("Fight0"), Clip("Fight1"), Clip("Fight2") });
        characters.Add(player.transform);

        // Arguments after the type are maxHealth, damage, runSpeed, wanderRadius and detectRadius:
        // here 100, 5, 10, 12 and 8.
        Enemy[] companions = { MakeEnemy("Companion0", new Vector3(2, 0, -2), null, Enemy.Types.Companion, 100, 5, 10, 12, 8),
            MakeEnemy("Companion1", new Vector3(-2, 0, -2), null, Enemy.Types.Companion, 100, 5, 10, 12, 8) };
        // Both companion scripts start disabled.
        foreach (Enemy companion in companions)
            companion.enabled = false;

        // Each wild enemy is active itself, but this parent is inactive, so Show lists them as off
        // at launch.
        GameObject enemies = Make("Enemies", null, default(Vector3), false);
        Enemy archer = MakeEnemy("Archer", new Vector3(18, 0, 22), enemies.transform, Enemy.Types.Brave, 80, 6, 6, 20, 18);
        // The archer attacks only at range, firing Arrow from its Ranged child 1.5 up and 0.6
        // ahead.
        archer.canRangedAttack = true;
        archer.canMeleeAttack = false;
        archer.projectilePrefab = projectile;
        // Friends are matched by name, so this covers both wolves, and each wolf below lists
        // Archer back.
        archer.friends.Add("Wolf");
        Make("Ranged", archer.transform, new Vector3(0, 1.5f, 0.6f));
        // The archer sits fourth; all five go to DeathManager. The deer is a Coward with 0 damage;
        // the bear is far off at z = 200.
        Enemy[] wild = { MakeEnemy("Wolf", new Vector3(-3, 0, 25), enemies.transform, Enemy.Types.Brave, 100, 8, 8, 8, 10),
            MakeEnemy("Wolf", new Vector3(3, 0, 27), enemies.transform, Enemy.Types.Brave, 100, 8, 8, 8, 10),
            MakeEnemy("Deer", new Vector3(-20, 0, 10), enemies.transform, Enemy.Types.Coward, 50, 0, 9, 12, 12), archer,
            MakeEnemy("Bear", new Vector3(0, 0, 200), enemies.transform, Enemy.Types.Brave, 300, 15, 7, 10, 10) };
        wild[0].friends.Add("Archer");
        wild[1].friends.Add("Archer");

        // StartManager before the GameController, so the defaults are written before the managers read them.
        StartManager startManager = Add<StartManager>(Make("StartManager"), s =>
        {
            s.controller = controller;
            s.rpgCamera = rpgCamera;
            s.gameMenu = menu.gameObject;
            s.starter = starter;
            s.enemies = enemies;
            s.cameraShake = cameraShake;
            s.characterController = character;
            s.backMusic = music;
            s.ambiance = Clip("Ambiance");
            s.bonusGold = bonusGold;
            s.companions = companions;
        });

        GameObject game = Make("GameController", null, default(Vector3), true, "GameController");
        Add<AudioSource>(game);
        // Shared by PlayerManager and StartManager; StartManager gets it at the end, as it is
        // built before this object.
        RandomNames names = Add<RandomNames>(game);
        // PoolManager gets the health slider, hit effect and combat text prefabs, plus the canvas.
        Add<PoolManager>(game, p => { p.healthSliderPrefab = healthSlider; p.canvas = canvas; p.hitEffect = hitEffect; p.combatText = combatText; });
        Add<DeathManager>(game, d =>
        {
            d.deathScreen = deathScreen;
            d.deathSound = Clip("DeathScreen");
            d.goldPrefab = goldPrefab;
            d.collectEffectPrefab = collectEffect;
            d.allEnemies.AddRange(wild);
        });
        Add<QuestManager>(game, q =>
        {
            // Quest positions are the wolves', deer's and archer's spawn points, and iconNumber
            // picks from icons above.
            q.quests = new[] {
                new QuestManager.Quests { progressName = "Wolf", image = new Sprite { name = "WolfImage" }, positions = new[] { new Vector3(-3, 0, 25), new Vector3(3, 0, 27) }, iconNumber = 0 },
                new QuestManager.Quests { progressName = "Deer", image = new Sprite { name = "DeerImage" }, positions = new[] { new Vector3(-20, 0, 10) }, iconNumber = 1 },
                new QuestManager.Quests { progressName = "Archer", image = new Sprite { name = "ArcherImage" }, positions = new[] { new Vector3(18, 0, 22) }, iconNumber = 2 } };
            q.questImage = questImage;
            q.questName = questName;
            q.questProgress = questProgress;
            q.questGold = questGold;
            q.questNameFrame = questNameFrame;
            q.questCounterFrame = questCounterFrame;
            q.questSound = Clip("Quest");
            q.animQuest = questAnimator;
            q.notifText = notifText;
            q.notif = notif;
        });
        Add<PlayerManager>(game, p =>
        {
            p.playerNameText = playerNameText;
            p.playerNameInput = playerNameInput;
            p.playerPriceText = playerPrice;
            p.randomNames = names;
            p.healthText = playerHealth;
            p.levelText = levelText;
            p.damageText = playerDamage;
            p.compNameInputs = compInputs;
            p.compHealthTexts = compHealths;
            p.compDamageTexts = compDamages;
            p.compPriceTexts = compPrices;
            p.compLevelTexts = compLevels;
            p.goldText = goldText;
            p.levelUpParticlePrefab = levelUpEffect;
            p.buySound = Clip("Buy");
            p.noBuySound = Clip("NoBuy");
            p.randomSound = Clip("Random");
            p.collectSound = Clip("Coin");
        });
        Add<MapIconCreator>(game, m => m.iconPrefabs = icons);
        // The upgrade, quest and options panels, closed together by PlayerDead.
        Add<PanelManager>(game, p => p.panels = new[] { upgrades.gameObject, questPanel.gameObject, options.gameObject });
        Add<AdsManager>(game, a => { a.interstitialId = "interstitial"; a.freeGoldButton = freeGoldButton; });
        Add<OptionsManager>(game, o =>
        {
            o.minimap = minimap;
            o.minimapToggle = minimapToggle;
            o.minimapCam = minimapCamera;
            o.volumeSlider = volumeSlider;
            o.switchSound = Clip("Switch");
            o.fpsText = fpsText;
            o.fpsToggle = fpsToggle;
            o.qualityToggles = qualityToggles;
        });
        // Set only now, since RandomNames did not exist when StartManager was built.
        startManager.randomNames = names;

        // Keys match a command's first word; assigning by key replaces the last Build's handlers
        // instead of adding more. bool.Parse accepts true or false in any case.
        controls["OptionsManager.ToggleMinimap"] = a => minimapToggle.isOn = bool.Parse(a);
        controls["OptionsManager.ToggleFPS"] = a => fpsToggle.isOn = bool.Parse(a);
        controls["OptionsManager.ChangeSoundVolume"] = a => volumeSlider.value = float.Parse(a, System.Globalization.CultureInfo.InvariantCulture);
        // Every quality toggle is cleared first, so "1" leaves only QualityMedium on; a number
        // outside 0 to 2 throws, and Run prints the error.
        controls["OptionsManager.ToggleQuality"] = a =>
        {
            foreach (Toggle t in qualityToggles)
                t.isOn = false;
            qualityToggles[int.Parse(a)].isOn = true;
        };
        controls["PlayerManager.SetPlayerName"] = a => playerNameInput.text = a;
        controls["PlayerManager.SetComp0Name"] = a => compInputs[0].text = a;
        controls["PlayerManager.SetComp1Name"] = a => compInputs[1].text = a;
        // The button is hidden whatever the argument.
        controls["PlayerManager.AddBonusGold"] = a => bonusGold.SetActive(false);
    }
}
