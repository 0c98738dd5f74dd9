/*
 * Loads the saved minimap, FPS, volume and quality choices into their UI controls, and saves each
 * change back to PlayerPrefs. Start only reflects stored state; the handlers apply and persist
 * changes as they arrive.
 */
using UnityEngine.UI;
using UnityEngine;

public class OptionsManager : MonoBehaviour {

    [Header("MINIMAP")]
    public GameObject minimap;
    public Toggle minimapToggle;
    private bool minimapOn;
    public GameObject minimapCam;

    [Header("SOUND")]
    public Slider volumeSlider;
    public AudioClip switchSound;
    private AudioSource sounder;

    [Header("FPS")]
    public GameObject fpsText;
    public Toggle fpsToggle;
    private bool fpsOn;

    [Header("QUALITY")]
    public Toggle[] qualityToggles;
    private int activeQuality;

    private void Start() {
        sounder = GetComponent<AudioSource>();
        volumeSlider.value = PlayerPrefs.GetFloat("Volume");
        minimapOn = PlayerPrefs.GetInt("Minimap") == 1;
        if( minimapOn ) {
            minimapToggle.isOn = true;
            minimap.SetActive( true );
            minimapCam.SetActive( true );
        }
        fpsOn = PlayerPrefs.GetInt( "Fps" ) == 1;
        if (fpsOn) {
            fpsToggle.isOn = true;
            fpsText.SetActive( true );
        }

        activeQuality = PlayerPrefs.GetInt( "Quality" );
        qualityToggles[activeQuality].isOn = true;
        qualityToggles[activeQuality].interactable = false;
    }
    /// <summary>
    /// A call with the state already held returns early, with no sound and no save.
    /// </summary>
    public void ToggleMinimap(bool b ) {
        if(minimapOn == b ) {
            return;
        }
        minimapOn = b;
        PlayerPrefs.SetInt( "Minimap", minimapOn? 1:0 );
        minimap.SetActive( minimapOn );
        minimapCam.SetActive( minimapOn );
        sounder.PlayOneShot( switchSound );
    }
    public void ChangeSoundVolume(float f ) {
        // The slider value is stored as is and scaled by a tenth for the listener, so 7 gives
        // volume 0.7.
        AudioListener.volume = f/10;
        PlayerPrefs.SetFloat( "Volume",f );
    }
    public void ToggleFPS (bool b ) {
        if( fpsOn == b ) {
            return;
        }
        fpsOn = b;
        PlayerPrefs.SetInt( "Fps", fpsOn ? 1 : 0 );
        fpsText.SetActive( fpsOn );
        sounder.PlayOneShot( switchSound );
    }
    /// <summary>
    /// The chosen toggle is made non-interactable so it cannot be switched off, and the previous
    /// one is enabled again. i must be a valid index into qualityToggles and a valid quality level.
    /// </summary>
    public void ToggleQuality( int i ) {
        if( activeQuality == i ) {
            return;
        }
        qualityToggles[activeQuality].interactable = true;
        sounder.PlayOneShot( switchSound );
        activeQuality = i;
        qualityToggles[activeQuality].interactable = false;
        PlayerPrefs.SetInt( "Quality", activeQuality );
        QualitySettings.SetQualityLevel( activeQuality );
    }
}
