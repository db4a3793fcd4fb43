/*
 * Plays the menu music and button clicks from clips held by StayBackground on this object's
 * AudioSource, skipping any clip that is missing.
 */
using UnityEngine;

public class SoundController : YaSingleMono<SoundController>
{
	public bool isMenu = false;
	private AudioSource myAudio;
	private void Start ()
	{
		myAudio = GetComponent<AudioSource>();
		// Only a source marked as menu starts background music.
		if (isMenu == true)
		{
			if (YaSingleMono<StayBackground>.Instance.bgm != null)
			{
				myAudio.clip = YaSingleMono<StayBackground>.Instance.bgm;
				myAudio.Play();
			}
		}
	}

	public void PlayButton01()
	{
		if (YaSingleMono<StayBackground>.Instance.button01 != null)
		{
			myAudio.PlayOneShot(YaSingleMono<StayBackground>.Instance.button01);
		}
	}

	public void PlayButton02()
	{
		if (YaSingleMono<StayBackground>.Instance.button02 != null)
		{
			myAudio.PlayOneShot(YaSingleMono<StayBackground>.Instance.button02);
		}
	}
}
