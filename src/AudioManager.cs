using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the game's sounds and music. Each sound is the clip Resources/sounds/&lt;name&gt;; sounds go
/// through one AudioSource, music through another that loops. Both follow the player's sound and
/// music settings. Sits on the managers object of LoginScene.
/// </summary>
public class AudioManager : MonoBehaviour {
	public static AudioManager instance = null;

	private AudioSource mSoundSource;
	private AudioSource mMusicSource;

	void Awake () {
		instance = this;
		mSoundSource = gameObject.AddComponent<AudioSource>();
		mMusicSource = gameObject.AddComponent<AudioSource>();
		mMusicSource.loop = true;
	}

	void Start () {
		// DBHandler wakes on the same object, so its settings are read once every Awake has run.
		if (DBHandler.instance != null) {
			SetSoundMute(!DBHandler.instance.soundOn);
			SetMusicMute(!DBHandler.instance.musicOn);
		}
	}

	public void SetSoundMute (bool mute) {
		mSoundSource.mute = mute;
	}

	public void SetMusicMute (bool mute) {
		mMusicSource.mute = mute;
	}

	/// <summary>
	/// Plays the sound now; nothing while sounds are muted.
	/// </summary>
	private void PlaySound (string name) {
		if (mSoundSource.mute) {
			return;
		}
		AudioClip clip = Resources.Load<AudioClip>("sounds/" + name);
		if (clip != null) {
			mSoundSource.PlayOneShot(clip);
		}
	}

	private IEnumerator PlaySoundAfter (float delay, string name) {
		yield return new WaitForSeconds(delay);
		PlaySound(name);
	}

	private void PlayMusic (string name) {
		mMusicSource.clip = Resources.Load<AudioClip>("sounds/" + name);
		mMusicSource.Play();
	}

	public void PlayButtonSound () { PlaySound("button"); }
	public void PlayPopWindowSoundWithDelay (float delay) { StartCoroutine(PlaySoundAfter(delay, "pop_window")); }
	/// <summary>
	/// Star 1..3 filling on the score bar.
	/// </summary>
	public void PlayInGameStar (int star) { PlaySound("ingame_star" + star); }
	/// <summary>
	/// Star 1..3 shown on the level-complete panel.
	/// </summary>
	public void PlayLevelCompleteStar (int star) { PlaySound("complete_star" + star); }
	public void PlayVictoryMusic () { PlayMusic("victory"); }
	public void PlayHeartFullSound () { PlaySound("heart_full"); }

	public void PlayElectricSound () { PlaySound("electric"); }
	public void PlayBombSound () { PlaySound("bomb"); }
	public void PlayLineBlastSound () { PlaySound("line_blast"); }
	public void PlayCrossLineBlastSound () { PlaySound("cross_line_blast"); }
	public void PlayColorBombSound () { PlaySound("color_bomb"); }
	public void PlaySuperBombSound () { PlaySound("super_bomb"); }

	public void PlayMiceHappySound () { PlaySound("mice_happy"); }
	public void PlayRestMoveToPropSound () { PlaySound("rest_move_to_prop"); }
	public void PlayRotateWheelSound () { PlaySound("rotate_wheel"); }
	public void PlayRabbit1Sound () { PlaySound("rabbit1"); }
	public void PlayBeeSwimSound () { PlaySound("bee_swim"); }
	public void PlayLandedSound () { PlaySound("landed"); }

	public void PlayNetBreakSound () { PlaySound("net_break"); }
	public void PlayBeeGlueSound () { PlaySound("bee_glue"); }
	public void PlayBoxBreakSound () { PlaySound("box_break"); }
	public void PlayChocolateBreakSound () { PlaySound("chocolate_break"); }
	/// <summary>
	/// Ice of that many layers breaking (only 1 is used).
	/// </summary>
	public void PlayIceBreakSound (int layer) { PlaySound("ice_break" + layer); }
}
