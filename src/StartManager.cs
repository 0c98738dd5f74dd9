/*
 * Prepares a run. On first launch it writes default PlayerPrefs and schedules a repeating
 * notification. On every launch it applies the saved quality and volume and sets per-layer
 * culling. StartGame turns on the starter and controller, and a short delay later ActivateGame
 * enables the camera, companions, enemies and menu, then destroys this object, so starting happens
 * once per scene load.
 */
using UnityEngine;

public class StartManager : MonoBehaviour
{
    public RandomNames randomNames;
    public GameObject controller;
    public RpgCamera rpgCamera;
    public GameObject gameMenu;
    public GameObject starter;
    public GameObject enemies;
    public CameraShake cameraShake;
    public BaseCharacterController characterController;
    public AudioSource backMusic;
    public AudioClip ambiance;
    
    public GameObject bonusGold;

    public Enemy[] companions = new Enemy[2];

    // Use this for initialization
    void Start()
    {
        // A missing PlayerName key marks a first launch. Only then are defaults written and the
        // notification scheduled, so later launches keep saved progress.
        if( !PlayerPrefs.HasKey( "PlayerName" ) ) {
            PlayerPrefs.SetString( "PlayerName", randomNames.names[Random.Range( 0, randomNames.names.Length )] );
            PlayerPrefs.SetInt( "PlayerLevel", 0 );

            PlayerPrefs.SetString( "CompName0", randomNames.names[Random.Range( 0, randomNames.names.Length )] );
            PlayerPrefs.SetInt( "CompLevel0", 0 );

            PlayerPrefs.SetString( "CompName1", randomNames.names[Random.Range( 0, randomNames.names.Length )] );
            PlayerPrefs.SetInt( "CompLevel1", 0 );

            PlayerPrefs.SetInt( "Gold", 0 );

            PlayerPrefs.SetInt( "Minimap", 1 );
            PlayerPrefs.SetInt( "Quest", 0 );
            PlayerPrefs.SetFloat( "Volume", 10 );
            PlayerPrefs.SetFloat( "Zoom", 7 );
            PlayerPrefs.SetInt( "Shake", 1 );
            PlayerPrefs.SetInt( "Fps", 1 );
            PlayerPrefs.SetInt( "Quality", 2 );
            PlayerPrefs.SetInt( "Effects", 1 );
            ScheduleRepeated();
        }

        QualitySettings.SetQualityLevel( PlayerPrefs.GetInt( "Quality" ) );
        AudioListener.volume = PlayerPrefs.GetFloat( "Volume" ) / 10;

        // The bonus-gold object is shown only when the notification plugin reports callback data.
        if( Assets.SimpleAndroidNotifications.NotificationManager.GetNotificationCallback() != null ) {
            bonusGold.SetActive(true);
        }
    }

    public void StartGame() {

        starter.SetActive( true );
        Invoke( "ActivateGame", 0.15f );
        controller.SetActive( true );
    }
    private void ActivateGame() {
        backMusic.clip = ambiance;
        backMusic.Play();
        companions[0].enabled = true;
        companions[1].enabled = true;
        rpgCamera.enabled = true;
        characterController.enabled = true;
        gameMenu.SetActive( true );
        enemies.SetActive( true );
        cameraShake.enabled = true;
        // Removing the manager once the game is active means StartGame cannot run twice.
        Destroy(gameObject);
    }

    private void Awake() {
        Camera mainCam = Camera.main;
        float[] distances = new float[32];
        // Of the 32 layers, only 0, 15 and 16 get a 200-unit cull distance; the zeros leave the
        // rest at the camera's far clip plane.
        distances[0] = 200;
        distances[15] = 200;
        distances[16] = 200;
        mainCam.layerCullDistances = distances;

    }
    private void ScheduleRepeated() {
        // Cancelling first leaves only one repeating schedule.
        Assets.SimpleAndroidNotifications.NotificationManager.CancelAll();

        // First shown twelve hours after scheduling, then repeated every twelve hours at inexact
        // times.
        Assets.SimpleAndroidNotifications.Data.NotificationParams notificationParams = new Assets.SimpleAndroidNotifications.Data.NotificationParams {
            Id = Assets.SimpleAndroidNotifications.Helpers.NotificationIdHandler.GetNotificationId(),
            Delay = System.TimeSpan.FromHours( 12 ),
            Title = "Get Free 2500 Gold !",
            Message = "Play now and get free 2500 gold !",
            Ticker = "Play now and get free 2500 gold !",
            Sound = false,
            Vibrate = false,
            Light = false,
            SmallIcon = Assets.SimpleAndroidNotifications.Enums.NotificationIcon.Coin,
            SmallIconColor = new Color( 0f, 0.5f, 0f ),
            LargeIcon = "app_icon",
            ExecuteMode = Assets.SimpleAndroidNotifications.Enums.NotificationExecuteMode.Inexact,
            Repeat = true,
            RepeatInterval = System.TimeSpan.FromHours( 12 ),
            CallbackData = "CallBack"
        };

        Assets.SimpleAndroidNotifications.NotificationManager.SendCustom( notificationParams );
    }
}
