/*
 * Moves one icon along a quadratic Bezier curve from a start point, through a random control
 * point, to a target, and destroys it once the duration has passed. Update does nothing until
 * PlayEffect sets the curve and starts the motion.
 */
using UnityEngine;

public class GainEffectIcon : MonoBehaviour
{
    private Vector3 TargetPosition;
    private Vector3 ThirdPosition;
    private Vector3 BeginPosition;
    private float DurationTime = 0;
    private float elapsedTime = 0f;
    private bool start = false;

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		if (start) {
			elapsedTime += Time.deltaTime;
			float progress = elapsedTime/DurationTime;

			// At progress 0.5 the weights are 0.25, 0.5 and 0.25 for begin, control and target.
			gameObject.transform.position = BeginPosition*(1-progress)*(1-progress)
											+ThirdPosition*(1-progress)*progress*2
											+TargetPosition*progress*progress;
			
			if (DurationTime < elapsedTime) {
				GameObject.Destroy(gameObject);
			}
		}
	}

	public void PlayEffect(Vector3 begin, Vector3 Target, float duration) {
        TargetPosition = Target;
        BeginPosition = begin;
        // Offsets of up to 250 units each way in x and y make each icon arc differently.
        ThirdPosition = begin + new Vector3(Random.Range(-250f, 250f), Random.Range(-250f, 250f), 0);
        DurationTime = duration;
        start = true;
	}
}
