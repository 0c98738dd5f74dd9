/*
 * Tracks enemies inside this trigger, showing their sliders and playing fight music while at least
 * one is present. The first enemy to enter starts the next of three tracks and fades it in. When
 * the last enemy leaves, or EnemyDead removes it, the music fades out and stops. StopAllCoroutines
 * before each fade stops a fade-in and a fade-out from running together, and each new fade resumes
 * from the current volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SliderEnabler : MonoBehaviour
{
    AudioSource sounder;
    int currentSound;
    public AudioClip[] fightMusics = new AudioClip[3];

    void Start ( )
    {
        sounder = GetComponent<AudioSource> ( );
    }

    List<Transform> detecteds = new List<Transform> ( );
    void OnTriggerEnter ( Collider other )
    {
        if ( other.CompareTag ( "Enemy" ) )
        {
            other.GetComponent<Enemy> ( ).EnableSlider ( );
            detecteds.Add ( other.transform );
            if ( detecteds.Count == 1 )
            {
                sounder.clip = fightMusics[currentSound];
                sounder.Play ( );
                StopAllCoroutines ( );
                StartCoroutine ( "FadeIn" );
                // The index cycles through 0, 1 and 2 regardless of the array's length.
                currentSound++;
                if ( currentSound == 3 )
                {
                    currentSound = 0;
                }
            }
        }
    }

    void OnTriggerExit ( Collider other )
    {
        if ( other.CompareTag ( "Enemy" ) )
        {
            other.GetComponent<Enemy> ( ).DisableSlider ( );
            detecteds.Remove ( other.transform );
            if ( detecteds.Count == 0 )
            {
                StopAllCoroutines ( );
                StartCoroutine ( "FadeOut" );
            }
        }
    }

    public void EnemyDead ( Transform t )
    {
        if ( detecteds.Contains ( t ) )
        {
            detecteds.Remove ( t.transform );
            if ( detecteds.Count == 0 )
            {
                StopAllCoroutines ( );
                StartCoroutine ( "FadeOut" );
            }
        }
    }

    IEnumerator FadeIn ( )
    {
        while ( sounder.volume < 1 )
        {
            // Volume rises one unit per second, so going from silence to full takes one second,
            // while the fade-out takes two.
            sounder.volume += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator FadeOut ( )
    {
        while ( sounder.volume > 0 )
        {
            sounder.volume -= Time.deltaTime / 2;
            yield return null;
        }
        sounder.Stop ( );
    }
}
