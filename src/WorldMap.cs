using UnityEngine;

/// <summary>
/// Holds a material reference and has no behaviour of its own.
/// </summary>
public class WorldMap : MonoBehaviour {
    public Material _shader01;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
    void OnGUI()
    {
    }
}
