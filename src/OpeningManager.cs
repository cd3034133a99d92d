using UnityEngine;

/// <summary>
/// The opening shown to a new player. It ends after OpeningLength seconds, or at once on a tap or
/// Skip, and hands over to the tutorial (EGS_Newbie).
/// </summary>
public class OpeningManager : MonoBehaviour
{
    public float OpeningLength = 10f;

    // Seconds played; below zero while not playing.
    private float timer = -1f;

    public void PlayOpening()
    {
        gameObject.SetActive(true);
        timer = 0f;
        Singleton<GameController>.Instance.CurrentControlState = ControlState.EGS_Opening;
    }

    void Update()
    {
        if (timer < 0f)
            return;
        timer += Time.deltaTime;
        if (timer >= OpeningLength)
            Skip();
    }

    void OnMouseUp()
    {
        Skip();
    }

    public void Skip()
    {
        if (timer < 0f)
            return;
        timer = -1f;
        Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_None;
        // GameController calls DestroyOpening on entering EGS_Newbie.
        Singleton<GameController>.Instance.CurrentGameState = GameState.EGS_Newbie;
    }

    public void DestroyOpening()
    {
        Destroy(gameObject);
    }
}
