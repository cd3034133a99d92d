/*
 * Spawns a copy of the wave prefab at a random point inside the main camera's visible area about
 * every 0.03 seconds, and parents each copy under this object.
 */
using UnityEngine;

public class WaveManager : MonoBehaviour {
    public GameObject wave;  //水的預製物

    private float _plantWaveTimer;
    private float interval = 0;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        interval += Time.deltaTime;
        // Frame time adds up until it passes 0.03 s, then one wave spawns and the counter resets,
        // so at most one wave spawns per frame.
        if(interval >= 0.03f)
        {
            Vector3 viewBottomLeft = Camera.main.ScreenToWorldPoint(new Vector2(0, 0));
            Vector3 viewTopRight = Camera.main.ScreenToWorldPoint(new Vector2(Camera.main.pixelWidth, Camera.main.pixelHeight));

            Vector3 spawnPosition = new Vector3(UnityEngine.Random.Range(viewBottomLeft.x,viewTopRight.x),UnityEngine.Random.Range(viewBottomLeft.y, viewTopRight.y),299.6f);
            
            GameObject _newInstance = Instantiate(wave,  spawnPosition, gameObject.transform.rotation, gameObject.transform);

            interval = 0;
        }
        _plantWaveTimer -= Time.deltaTime;
        if (_plantWaveTimer <= 0)
        {
        }
    }
}
