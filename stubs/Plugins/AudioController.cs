// Plain stand-in for the audio toolkit's AudioController (plays audio items by id and keeps the volumes, no sound device): not its code; written from how src/ calls it.
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
    private static readonly Dictionary<string, float> _categoryVolumes = new Dictionary<string, float>();
    private static float _globalVolume = 1f;
    private static AudioObject _music;

    public static AudioObject Play(string audioID)
    {
        return Spawn(audioID, 0f, null);
    }

    public static AudioObject Play(string audioID, Transform parentObj)
    {
        return Spawn(audioID, 0f, parentObj);
    }

    public static AudioObject PlayScheduled(string audioID, double dspTime, Vector3 worldPosition)
    {
        AudioObject audio = Spawn(audioID, (float)(dspTime - AudioSettings.dspTime), null);
        audio.transform.position = worldPosition;
        return audio;
    }

    public static AudioObject PlayMusic(string audioID)
    {
        if (_music != null)
        {
            _music.Stop();
        }
        _music = Spawn(audioID, 0f, null);
        _music.endTime = float.PositiveInfinity;
        return _music;
    }

    public static bool IsPlaying(string audioID)
    {
        foreach (AudioObject audio in Object.FindObjectsOfType<AudioObject>())
        {
            if (audio.audioID == audioID && audio.IsPlaying())
            {
                return true;
            }
        }
        return false;
    }

    public static void Stop(string audioID)
    {
        foreach (AudioObject audio in Object.FindObjectsOfType<AudioObject>())
        {
            if (audio.audioID == audioID)
            {
                audio.Stop();
            }
        }
    }

    public static void SetGlobalVolume(float volume)
    {
        _globalVolume = volume;
    }

    public static float GetGlobalVolume()
    {
        return _globalVolume;
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        _categoryVolumes[name] = volume;
    }

    public static float GetCategoryVolume(string name)
    {
        float volume;
        return _categoryVolumes.TryGetValue(name, out volume) ? volume : 1f;
    }

    private static AudioObject Spawn(string audioID, float delay, Transform parentObj)
    {
        GameObject go = new GameObject("AudioObject " + audioID);
        if (parentObj != null)
        {
            go.transform.position = parentObj.position;
            go.transform.parent = parentObj;
        }
        AudioObject audio = go.AddComponent<AudioObject>();
        audio.audioID = audioID;
        // In this stub every item gets a fixed two-second length and no sound plays; the toolkit
        // instead plays the clip configured for the id, with that clip's length.
        audio.clipLength = 2f;
        audio.endTime = Time.time + Mathf.Max(0f, delay) + audio.clipLength;
        return audio;
    }
}
