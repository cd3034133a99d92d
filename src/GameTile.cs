/*
 * A tile component holding one public coordinate vector; Start and Update are empty.
 */
using UnityEngine;

public class GameTile : MonoBehaviour {

	public Vector3 Coordinate;
	
	void Start () {
		
	}
	
	
	void Update () {

	}
}
