/*
 * Spawns bursts of flying energy or coin icons as children of this object. Each icon sets off from
 * the given position toward the matching counter location, with its own random flight time and
 * size.
 */
using UnityEngine;

public class GainEffectArea : MonoBehaviour
{
    public GameObject EnergyEffectPrefab;
    public GameObject CoinEffectPrefab;

    public GameObject EnergyLocation;
    public GameObject CoinLocation;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PlayGainEnergyEffect(Vector3 pos, int count)
    {
        // Each of the count icons gets a random duration between 1.5 and 2.5 seconds and a random
        // scale, so a burst spreads out; a count of zero or less spawns nothing.
        for (int i = 0; i < count; ++i) {
            GameObject newEffect = Instantiate(EnergyEffectPrefab, gameObject.transform);
            newEffect.GetComponent<GainEffectIcon>().PlayEffect(pos, EnergyLocation.gameObject.transform.position, Random.Range(1.5f,2.5f));
            float scale = Random.Range(0.8f,1.2f);
            newEffect.gameObject.transform.localScale = new Vector3(scale, scale, 1);
        }
    }

    public void PlayGainCoinEffect(Vector3 pos, int count)
    {
        for (int i = 0; i < count; ++i) {
            GameObject newEffect = Instantiate(CoinEffectPrefab, gameObject.transform);
            newEffect.GetComponent<GainEffectIcon>().PlayEffect(pos, CoinLocation.gameObject.transform.position, Random.Range(1.5f,2.5f));
            // Coins can grow larger than energy icons (0.8 to 1.4 against 0.8 to 1.2); z stays 1,
            // so only the on-screen size varies.
            float scale = Random.Range(0.8f,1.4f);
            newEffect.gameObject.transform.localScale = new Vector3(scale, scale, 1);
        }
    }
}
