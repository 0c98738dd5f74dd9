/*
 * Supplies reusable health sliders, hit effects and floating combat texts, creating new ones only
 * when every pooled one is active. An object goes back to its pool simply by being deactivated,
 * and pools never shrink. UI pieces are parented under the canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour
{
    public HealthSlider healthSliderPrefab;
    public Transform canvas;
    private List<HealthSlider> healthSliderPool = new List<HealthSlider>();

    public GameObject hitEffect;
    private List<GameObject> hitEffectPool = new List<GameObject>();

    public GameObject combatText;
    private List<GameObject> combatTextPool = new List<GameObject>();

    public HealthSlider GetPooledHealthSlider() {
        for( int i = 0; i < healthSliderPool.Count; i++ ) {
            if( !healthSliderPool[i].gameObject.activeInHierarchy ) {
                return healthSliderPool[i];
            }
        }
        HealthSlider h = Instantiate( healthSliderPrefab );
        // false keeps the prefab's local layout rather than its world position under the canvas.
        h.transform.SetParent( canvas, false );
        healthSliderPool.Add( h );
        return h;
    }
    public void SendHitEffect( Vector3 pos, float height, bool sendDamage ,float amount ) {
        GameObject hitEffectObj = GetPooledHitEffect();
        // The hit effect lands within ±0.3 units horizontally and at 70–90% of height, so repeated
        // hits on one target are spread a little. The damage number sits at full height.
        Vector3 enemyPos = pos + new Vector3( Random.Range( -0.3f, 0.3f ), height * Random.Range( 0.7f, 0.9f ), Random.Range( -0.3f, 0.3f ) );
        hitEffectObj.transform.position = enemyPos;
        hitEffectObj.SetActive( true );

        if (sendDamage) {
            GameObject textObj = GetPooledCombatText();
            textObj.transform.position = pos + new Vector3( 0, height, 0 );
            // amount uses default float formatting, so 12.5 shows as 12.5 and 12 as 12.
            textObj.GetComponentInChildren<Text>().text = amount.ToString();
            textObj.SetActive( true );
        }
    }
    private GameObject GetPooledHitEffect() {
        for( int i = 0; i < hitEffectPool.Count; i++ ) {
            if( !hitEffectPool[i].activeInHierarchy) {
                return hitEffectPool[i];
            }
        }
        GameObject g = Instantiate(hitEffect);
        hitEffectPool.Add( g );
        return g;
    }
    public GameObject GetPooledCombatText() {
        for( int i = 0; i < combatTextPool.Count; i++ ) {
            if( !combatTextPool[i].gameObject.activeInHierarchy ) {
                return combatTextPool[i];
            }
        }
        GameObject o = Instantiate( combatText );
        o.transform.SetParent( canvas, false );
        combatTextPool.Add( o );
        return o;
    }
}
