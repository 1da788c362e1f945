/*
 * Plays the named clip at this object's position when enabled, after delay seconds if delay is
 * positive. It skips playing while its last clip is still going, and on disable it cancels a
 * pending play and stops the clip.
 */
using UnityEngine;
using System;

namespace Ire
{
public class PlayAudio : MonoBehaviour
{
    public string audioName = String.Empty;
    public float delay = 0.1f;
    public bool stopOnDisable = true;

    AudioObject audioObject;

    void OnEnable()
    {
        if (delay > 0.0f)
            Invoke("Play", delay);
        else
            Play();
    }

    void OnDisable()
    {
        if (stopOnDisable)
        {
            Stop();
        }
    }

    public void Play()
    {
        if (isPlaying())
            return;

        audioObject = AudioController.Play(audioName, transform.position);
    }

    public void Stop()
    {        
        if (IsInvoking("Play"))
            CancelInvoke("Play");

        if (audioObject != null)
            audioObject.Stop();
    }

    bool isPlaying()
    {
        return audioObject != null && audioObject.IsPlaying();
    }
}
}
