/*
 * Shows a smoothed frame time in milliseconds and frames per second; each frame moves the average
 * a tenth of the way toward the latest frame time.
 */
using UnityEngine;

public class DebugInfo : MonoBehaviour
{
    public UnityEngine.UI.Text _fpsDisplay;

    float deltaTime = 0.0f;

    void Update()
    {
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        _fpsDisplay.text = text;
    }
}
