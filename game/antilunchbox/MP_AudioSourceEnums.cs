/*
 * Defines where an audio source's clip comes from and which playback action it takes.
 */
using UnityEngine;

namespace antilunchbox 
{
    public enum ClipType
    {
        AudioClip,
        ClipFromSoundManager,
        ClipFromGroup
    }

    public enum AudioSourceAction
    {
        None,
        Play,
        PlayLoop,
        PlayCapped,
        Stop
    }
}
