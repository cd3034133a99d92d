/*
 * Focus and shake share the transform: the shake offset added last frame is removed before any
 * move, so the glide is computed on the unshaken position and the jitter never accumulates. Focus
 * interpolates position and orthographic size linearly from the values at the call.
 */
using UnityEngine;

/// <summary>
/// On the main camera: CameraFocus glides and zooms the camera to a target over some seconds;
/// ShakeCamera jitters it around its position.
/// </summary>
public class MoveCamera : MonoBehaviour
{
    private Vector3 _from;
    private Vector3 _to;
    private float _fromSize;
    private float _toSize;
    private float _focusTime;
    private float _focusDuration;
    private bool _focusing;

    private float _shakeAmplitude;
    private float _shakeTime;
    private float _shakeDuration;
    private bool _shakeDecay;
    private Vector3 _shakeOffset;

    public void CameraFocus(GameObject target, float size, float duration)
    {
        // Starts from the position without the current shake, and keeps the camera's own z.
        _from = transform.position - _shakeOffset;
        _to = new Vector3(target.transform.position.x, target.transform.position.y, _from.z);
        _fromSize = GetComponent<Camera>().orthographicSize;
        _toSize = size;
        _focusTime = 0;
        _focusDuration = duration;
        _focusing = true;
        // A zero or negative duration jumps straight to the target and ends focusing, so Update
        // never divides by it.
        if (duration <= 0)
            Move(1);
    }

    public void ShakeCamera(float amplitude, float duration, bool decay)
    {
        _shakeAmplitude = amplitude;
        _shakeTime = 0;
        _shakeDuration = duration;
        _shakeDecay = decay;
    }

    void Update()
    {
        if (_focusing)
        {
            _focusTime += Time.deltaTime;
            Move(Mathf.Min(1f, _focusTime / _focusDuration));
        }

        transform.position = transform.position - _shakeOffset;
        _shakeOffset = new Vector3(0, 0, 0);
        if (_shakeTime < _shakeDuration)
        {
            _shakeTime += Time.deltaTime;
            // With decay the amplitude falls linearly to zero: halfway through a duration of 1 s
            // with amplitude 0.2 it is 0.1.
            float a = _shakeDecay ? _shakeAmplitude * (1f - Mathf.Min(1f, _shakeTime / _shakeDuration)) : _shakeAmplitude;
            _shakeOffset = new Vector3(Random.Range(-a, a), Random.Range(-a, a), 0);
            transform.position = transform.position + _shakeOffset;
        }
    }

    private void Move(float t)
    {
        transform.position = _from + (_to - _from) * t + _shakeOffset;
        GetComponent<Camera>().orthographicSize = _fromSize + (_toSize - _fromSize) * t;
        if (t >= 1)
            _focusing = false;
    }
}
