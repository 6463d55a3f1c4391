// Plain stand-in for the audio toolkit's AudioObject (one sound being played, ending after its clip length of game time): not its code; written from how src/ calls it.
using UnityEngine;

public class AudioObject : MonoBehaviour
{
    public string audioID;
    public float clipLength;
    public float endTime;
    private bool _stopped;

    public bool IsPlaying()
    {
        return !_stopped && Time.time < endTime;
    }

    public void Stop()
    {
        if (!_stopped)
        {
            _stopped = true;
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        if (Time.time >= endTime)
        {
            Stop();
        }
    }
}
