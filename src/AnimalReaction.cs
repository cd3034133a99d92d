/*
 * ShowEmotion starts a countdown that Update lowers each frame; the frame it reaches zero hides
 * EmotionRoot.
 */
using UnityEngine;

/// <summary>
/// Emotion bubble over a creature: ShowEmotion shows EmotionRoot for ShowSeconds.
/// </summary>
public class AnimalReaction : MonoBehaviour
{
    public GameObject EmotionRoot;
    public EmotionType CurrentEmotion;
    public float ShowSeconds = 2f;

    private float _timer;

    public void ShowEmotion(EmotionType emotion)
    {
        CurrentEmotion = emotion;
        EmotionRoot.SetActive(true);
        // A call while the bubble shows restarts the full ShowSeconds countdown.
        _timer = ShowSeconds;
    }

    void Update()
    {
        if (_timer > 0)
        {
            _timer -= Time.deltaTime;
            if (_timer <= 0)
            {
                EmotionRoot.SetActive(false);
            }
        }
    }
}
