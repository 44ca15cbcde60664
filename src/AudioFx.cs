/*
 * Plays a sound effect on this object's AudioSource when an AUDIOFXCORRECT or AUDIOFXWRONG message
 * arrives. Start must cache that source before either handler runs.
 */
using UnityEngine;
using com.ootii.Messages;

public class AudioFx : MonoBehaviour {

	/// <summary>
	/// Static, so every instance shares the source cached by the most recent Start.
	/// </summary>
	private static AudioSource audioFx;
	private static AudioClip correctFx;
	private static AudioClip wrongFx;
 

	// Use this for initialization
	void Start () {
		audioFx = gameObject.GetComponent<AudioSource>();
        MessageDispatcher.AddListener("AUDIOFXCORRECT", OnplayCorrectAudio, true);
        MessageDispatcher.AddListener("AUDIOFXWRONG", OnplayWrongAudio, true);
	}
	
	void OnDisable () {
        MessageDispatcher.RemoveListener("AUDIOFXCORRECT", OnplayCorrectAudio, true);
        MessageDispatcher.RemoveListener("AUDIOFXWRONG", OnplayWrongAudio, true);
	}

    void OnplayCorrectAudio(IMessage rMessage)
    {
        // The clip is loaded again on every message, and assigning it then calling Play restarts
        // any effect still sounding.
        correctFx = Resources.Load("audio/fx/correct", typeof(AudioClip)) as AudioClip;
        audioFx.clip = correctFx;
        audioFx.Play();
    }

    void OnplayWrongAudio(IMessage rMessage)
    {
        wrongFx = Resources.Load("audio/fx/mini-wrong", typeof(AudioClip)) as AudioClip;
        audioFx.clip = wrongFx;
        audioFx.Play();
    }



}
