/*
 * Switches the scene's enemies and companions on or off by their distance from the player. It also
 * handles any character's death and pools the gold dropped by kills. A check repeats every two
 * seconds over allEnemies, which PlayerManager fills with the two companions. ThisDead reports a
 * death to the slider UI, the quest counter and every enemy added through AddThis. When the player
 * dies it also stops the companions and schedules the death screen. Pickups turn into player gold
 * through PlayCollectEffect.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeathManager : MonoBehaviour {

    private Transform player;
    private QuestManager questManager;

    public GameObject deathScreen;

    private SliderEnabler sliderEnabler;
    public AudioClip deathSound;

    private PlayerManager playerManager;

    public Collectable goldPrefab;

    private List<Enemy> activeEnemies = new List<Enemy>();

    public List<Enemy> allEnemies = new List<Enemy>();
    /// <summary>
    /// Ordinary enemies are switched on inside 175 units and active ones off beyond it. Dead ones
    /// are cleared only beyond 215, so a body at 190 units stays shown until the player moves
    /// further off.
    /// </summary>
    private float enableDisableRange = 175f;
    private float disableRange = 215f;
    public Enemy[] companions = new Enemy[2];

    public ParticleSystem collectEffectPrefab;
    private ParticleSystem collectEffect;

    private List<Collectable> goldPool = new List<Collectable>();
    private Vector3 goldOffset = new Vector3( 0, 1.5f, 0 );
	
	private void Start () {
        questManager = GetComponent<QuestManager>();
        playerManager = GetComponent<PlayerManager>();
        player = GameObject.FindGameObjectWithTag( "Player" ).transform;
        sliderEnabler = player.GetComponentInChildren<SliderEnabler>();

        collectEffect = Instantiate( collectEffectPrefab );

        InvokeRepeating( "CheckEnemyMood", 0, 2f );
    }

    /// <summary>
    /// Companions are turned back on whenever passive and hidden only when dead and out of range. A
    /// dead ordinary enemy past disableRange is hidden and reset to Passive, so a later pass that
    /// finds the player within 175 units shows it again.
    /// </summary>
    private void CheckEnemyMood() {
        for( int i = 0; i < allEnemies.Count; i++ ) {
            float distance = Vector3.Distance( player.position, allEnemies[i].transform.position );
            if( allEnemies[i].type == Enemy.Types.Companion ) {
                if( allEnemies[i].mood == Enemy.Mood.Passive ) {
                    if( !allEnemies[i].gameObject.activeInHierarchy ) {
                        allEnemies[i].gameObject.SetActive( true );
                    }
                } else if( allEnemies[i].mood == Enemy.Mood.Dead && distance > enableDisableRange ) {
                    allEnemies[i].gameObject.SetActive( false );
                }
            } else {
                if( allEnemies[i].mood == Enemy.Mood.Passive ) {
                    if( distance < enableDisableRange ) {
                        allEnemies[i].gameObject.SetActive( true );
                    }
                } else if( allEnemies[i].mood == Enemy.Mood.Active ) {
                    if( distance > enableDisableRange ) {
                        allEnemies[i].gameObject.SetActive( false );
                    }
                } else if( allEnemies[i].mood == Enemy.Mood.Dead && distance > disableRange ) {
                    allEnemies[i].gameObject.SetActive( false );
                    allEnemies[i].mood = Enemy.Mood.Passive;
                }
            }
        }
    }   
    public void AddThis(Enemy e ) {
        activeEnemies.Add( e );
    }
    public void RemoveThis( Enemy e ) {
        activeEnemies.Remove( e );
    }
    /// <summary>
    /// t is the character that died, and f becomes the value of its gold drop. When killedByPlayer
    /// is true, the quest counter receives the dead object's name, so quest matching depends on
    /// that name.
    /// </summary>
    public void ThisDead(Transform t, bool killedByPlayer, float f ) {
        if( t.CompareTag("Player")) {
            companions[0].CompanionStop();
            companions[1].CompanionStop();
            Invoke( "EnableDeathScreen", 3f );
            GetComponent<PanelManager>().PlayerDead();
        }
        sliderEnabler.EnemyDead( t );
        if( killedByPlayer ) {
            questManager.KilledEnemy( t.name );
            SpawnGold( t.position, f );
        }
        // Every enemy added through AddThis is told which character died, including when it was
        // the player.
        for( int i = 0; i < activeEnemies.Count; i++ ) {
            activeEnemies[i].ThisEnemyDead( t );
        }
    }
    private void EnableDeathScreen() {
        deathScreen.SetActive( true );
        GetComponent<AdsManager>().ShowDeadAds();
        GetComponent<AudioSource>().PlayOneShot( deathSound );
    }
    #region Collect effect
    public void SpawnGold( Vector3 pos, float f ) {
        Collectable pooledGold = GetPooledGold();
        // The drop appears 1.5 units above the death position, and f is stored in the pickup's
        // maxHealth.
        pooledGold.transform.position = pos + goldOffset;
        pooledGold.maxHealth = f;
        pooledGold.gameObject.SetActive( true );
    }
    /// <summary>
    /// Returns the first inactive pickup, or instantiates one and adds it for reuse. The pool only
    /// grows, so a pickup is recycled only after it has been deactivated.
    /// </summary>
    private Collectable GetPooledGold() {
        for( int i = 0; i < goldPool.Count; i++ ) {
            if( !goldPool[i].gameObject.activeInHierarchy ) {
                return goldPool[i];
            }
        }
        Collectable gold = Instantiate( goldPrefab );
        goldPool.Add( gold );
        return gold;
    }
    public void PlayCollectEffect( Vector3 pos,float f ) {
        collectEffect.transform.position = pos;
        collectEffect.Play();
        // Gold is f/50 truncated, so 120 gives 2. Values under 50 give 0, which AddGold raises to
        // 1.
        playerManager.AddGold((int)(f/50));
    }
    #endregion
}
