/*
 * Holds the names, levels, derived health and damage of the player and two companions, plus the
 * gold balance, and mirrors each in the UI and PlayerPrefs. Awake loads everything, finds the two
 * companions and registers them with DeathManager before that component's Start begins its
 * distance checks. Upgrades go through RemoveGold, which charges the level's price; only then does
 * the level rise and the stats get recomputed. Gold from pickups and quests arrives through
 * AddGold.
 */
using UnityEngine.UI;
using UnityEngine;

public class PlayerManager : MonoBehaviour {

    [Header("PLAYER")]
    public Text playerNameText;
    public InputField playerNameInput;
    public Text playerPriceText;
    public RandomNames randomNames;
    public Text healthText;
    public Text levelText;
    public Text damageText;
    private string playerName;
    private int level;
    private int health;
    private float damage;
    #region Variables
    [Header("COMPANION")]
    public InputField[] compNameInputs;
    public Text[] compHealthTexts;
    public Text[] compDamageTexts;
    public Text[] compPriceTexts;
    public Text[] compLevelTexts;
    #endregion
    private BaseCharacterController playerController;

    [Header("GOLD")]
    public Text goldText;
    private int gold;

    [Header("EFFECT")]
    public ParticleSystem levelUpParticlePrefab;
    private ParticleSystem levelUpParticle;

    private AudioSource sounder;
    public AudioClip buySound;
    public AudioClip noBuySound;
    public AudioClip randomSound;
    public AudioClip collectSound;

    /// <summary>
    /// Stats grow linearly with level: player health is 200 + 5·level and damage 10 + 0.1·level, so
    /// level 3 gives 215 and 10.3. Companions use the same steps from 100 and 5.
    /// </summary>
    private int startingHealth = 200;
    private int healthPerLevel = 5;
    private float startingDamage = 10f;
    private float damagePerLevel = 0.1f;
    private string[] compNames = new string[2];
    private int compStartingHealth = 100;
    private float compStartingDamage = 5f;
    private int[] compLevels = new int[2];
    private int[] compHealths = new int[2];
    private float[] compDamages = new float[2];
    private Enemy[] comps = new Enemy[2];

    /// <summary>
    /// Each upgrade costs (level + 1) × 10, so going up from level 3 costs 40.
    /// </summary>
    private int upgradeValue = 10;

    private void Awake() {
        sounder = GetComponent<AudioSource>();

        // At least two objects must carry the Companion tag. The order the search returns decides
        // which companion is index 0 for names, levels and UI.
        GameObject[] gameObjects = GameObject.FindGameObjectsWithTag( "Companion" );
        comps[0] = gameObjects[0].GetComponent<Enemy>();
        comps[1] = gameObjects[1].GetComponent<Enemy>();
        DeathManager dm = GetComponent<DeathManager>();
        dm.allEnemies.Add( comps[0] );
        dm.companions[0] = comps[0];
        dm.allEnemies.Add( comps[1] );
        dm.companions[1] = comps[1];

        playerController = GameObject.FindGameObjectWithTag( "Player" ).GetComponent<BaseCharacterController>();
        levelUpParticle = Instantiate( levelUpParticlePrefab );

        playerName = PlayerPrefs.GetString( "PlayerName" );
        level = PlayerPrefs.GetInt( "PlayerLevel" );
        playerNameText.text = playerName;
        playerNameInput.text = playerName;
        SetPlayerDetails();
        // SetPlayerDetails has already pushed health and damage to the controller before it
        // applies starting health.
        playerController.SetStartingHealth();

        for( int i = 0; i < 2; i ++) {
            compNames[i] = PlayerPrefs.GetString( "CompName" + i );
            compLevels[i] = PlayerPrefs.GetInt( "CompLevel" + i );
            compNameInputs[i].text = compNames[i];
            comps[i].SetFirstDetails( GetComponent<PoolManager>(), dm );
            comps[i].SetCompanionName( compNames[i] );
            // first is true on load; upgrades pass false to SetCompanionHealth.
            SetCompDetails( i ,true);
        }

        gold = PlayerPrefs.GetInt( "Gold" );
        SetGoldText();
    }

    private string GetRandomName() {
        return randomNames.names[Random.Range( 0, randomNames.names.Length )];
    }
    public void SetPlayerName(string s ) {
        playerName = s;
        PlayerPrefs.SetString( "PlayerName", playerName );
        playerNameText.text = playerName;
    }
    /// <summary>
    /// Unlike SetPlayerName, this also writes the name into playerNameInput so the field shows the
    /// random pick.
    /// </summary>
    public void PlayerRandomName() {
        playerName = GetRandomName();
        playerNameText.text = playerName;
        playerNameInput.text = playerName;
        PlayerPrefs.SetString( "PlayerName", playerName );
        sounder.PlayOneShot( randomSound );
    }
    public void UpgradePlayerLevel() {
        bool b = RemoveGold(GetUpgradeValue( level ));
        if( b ) {
            level++;
            PlayerPrefs.SetInt( "PlayerLevel", level );
            SetPlayerDetails();
            SendLevelUpEffect(playerController.transform);
        }
    }
    /// <summary>
    /// One particle instance is shared. It is reparented to the target with its local offset kept,
    /// so a new level-up moves the effect off the previous character.
    /// </summary>
    private void SendLevelUpEffect(Transform t) {
        levelUpParticle.transform.SetParent( t,false );
        levelUpParticle.Play();
    }
    private void SetPlayerDetails() {
        health = startingHealth + (level * healthPerLevel);
        healthText.text = health.ToString();
        damage = startingDamage + (level * damagePerLevel);
        damageText.text = damage.ToString("F1");
        playerController.SetStats( health, damage );
        playerPriceText.text = GetUpgradeValue( level ).ToString();
        // Levels are stored from zero and shown one higher, so stored level 0 reads ( Level 1 > 2
        // ).
        levelText.text = "( Level "+(level+1) + " > "+(level+2) + " )";
    }
    public void SetComp0Name(string s ) {
        compNames[0] = s;
        PlayerPrefs.SetString( "CompName0",compNames[0] );
        comps[0].SetCompanionName( compNames[0] );
    }
    public void SetComp1Name(string s) {
        compNames[1] = s;
        PlayerPrefs.SetString( "CompName1", compNames[1] );
        comps[1].SetCompanionName( compNames[1]);
    }
    public void CompRandomName( int i) {
        compNames[i] = GetRandomName();
        compNameInputs[i].text = compNames[i];
        PlayerPrefs.SetString( "CompName" + i, compNames[i] );
        comps[i].SetCompanionName( compNames[i]);
        sounder.PlayOneShot( randomSound );
    }
    public void UpgradeCompLevel(int i ) {
        bool b = RemoveGold( GetUpgradeValue( compLevels[i] ) );
        if( b ) {
            compLevels[i]++;
            PlayerPrefs.SetInt( "CompLevel" + i, compLevels[i] );
            SetCompDetails( i,false );
            SendLevelUpEffect( comps[i].transform );
        }
    }
    private void SetCompDetails( int i , bool first) {
        compHealths[i] = compStartingHealth + (compLevels[i] * healthPerLevel);
        compHealthTexts[i].text = compHealths[i].ToString();
        compDamages[i] = compStartingDamage + ( compLevels[i] * damagePerLevel );
        compDamageTexts[i].text = compDamages[i].ToString("F1");
        comps[i].SetCompanionDamage( compDamages[i] );
        compPriceTexts[i].text = GetUpgradeValue(compLevels[i]).ToString();
        compLevelTexts[i].text = "( Level "+(compLevels[i]+1) +" > "+(compLevels[i]+2) +" )";
        comps[i].SetCompanionHealth(compHealths[i] , first );
    }

    /// <summary>
    /// Gold is taken and saved only when the balance covers the whole amount. Otherwise nothing
    /// changes and the refusal sound plays; callers act on the returned flag.
    /// </summary>
    private bool RemoveGold(int amount ) {
        if( gold >= amount ) {
            gold -= amount;
            PlayerPrefs.SetInt( "Gold", gold);
            SetGoldText();
            sounder.PlayOneShot( buySound );
            return true;
        } else {
            sounder.PlayOneShot( noBuySound );
            return false;
        }
    }
    public void AddGold(int amount) {
        // Any amount below 1, including zero or negative, is raised to 1, so every call adds at
        // least one gold.
        if( amount < 1) {
            amount = 1;
        }
        gold += amount;
        PlayerPrefs.SetInt( "Gold", gold );
        SetGoldText();
    }

    private void SetGoldText() {
        goldText.text = gold.ToString();
    }
    private int GetUpgradeValue( int i ) {
        return ( i + 1) * upgradeValue;
    }
    /// <summary>
    /// Adds through AddGold, so the minimum of one applies, and also plays the collect sound.
    /// </summary>
    public void AddBonusGold(int i) {
        AddGold( i );
        sounder.PlayOneShot( collectSound );
    }
}
