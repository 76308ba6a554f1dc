/*
 * Plays background music as an endless chain of randomly chosen clips, scheduled back to back on
 * the audio DSP clock so there are no gaps between them.
 */
using UnityEngine;
using System;

public class BGMusicPlayer : MonoBehaviour {

		private double nextEventTime;
		public bool Running;
		public AudioSource AudioSrc = new AudioSource();
		public AudioClip[] Clips = new AudioClip[2];
		private float volume = 0.7f; 
		private int currentlyPlaying;
		private int flip;

	void Start () {

		// The first clip is scheduled 0.3 seconds of DSP time after start.
		nextEventTime = AudioSettings.dspTime + 0.3f;
		Running = true;
		//get the volume from settings
		volume = IniFileManager.instance.getMusicVolume();
	}

	void Update () {
		if (Clips [0] == null || AudioSrc == null) {
			return;
		}
		if (!Running) {
			AudioSrc.Stop ();
			return;
		}
		
		if (!AudioSrc.isPlaying) {
			AudioSrc.Play();
			AudioSrc.volume = volume;
			currentlyPlaying = 0;
			flip = currentlyPlaying;
		}

		double time = AudioSettings.dspTime; 
		//Time -> dsp time; nextEventTime -> time of sceduled cries ->
		//game time at the begining;
		if (time + 1 > nextEventTime) {
			//pick another sound
			do{ flip = UnityEngine.Random.Range(0,Clips.Length);
			}  while (Clips.Length > 1 && flip == currentlyPlaying );
			currentlyPlaying = flip;
			AudioSrc.clip = Clips[flip];
			
			AudioSrc.volume = volume;
			
			AudioSrc.PlayScheduled(nextEventTime);
			//next sound
			nextEventTime += Clips[flip].length;
		}
	}
}
