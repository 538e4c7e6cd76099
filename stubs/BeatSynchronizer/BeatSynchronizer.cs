// Stand-in for the beat-synchronizer asset: PatternCounter holds the beat pattern and the track's
// AudioSource, BeatSynchronizer starts the track. Beats are judged by the host (HUD.AddScore).
using System;
using UnityEngine;
using SynchronizerData;

[Serializable]
public class BeatSequence
{
	public BeatValue[] beats;
}

public class PatternCounter : MonoBehaviour
{
	public AudioSource audioSource;
	public BeatValue[] beatValues;
	public BeatSequence[] beatSequence;

	static PatternCounter instance;

	public static PatternCounter Manager
	{
		get
		{
			if (instance == null)
				instance = (PatternCounter)FindObjectOfType(typeof(PatternCounter));
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
	}
}

public class BeatSynchronizer : MonoBehaviour
{
	static BeatSynchronizer instance;

	public static BeatSynchronizer Manager
	{
		get
		{
			if (instance == null)
				instance = (BeatSynchronizer)FindObjectOfType(typeof(BeatSynchronizer));
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		PlayTrack();
	}

	public void PlayTrack()
	{
		audio.Play();
	}
}
