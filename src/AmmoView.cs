/*
 * Shows a projectile's sound and impact: PlaySound needs the AudioSource cached in Awake, and
 * DoHit hides the bullet and returns a wait time.
 */
using UnityEngine;

public class AmmoView : MonoBehaviour
{
	private AudioSource _sound;

	public GameObject Bullet;

	public Transform FlyParent;

	public ParticleSystem Hit;

	private void Awake()
	{
		if (!(_sound == null))
		{
			return;
		}
		_sound = GetComponent<AudioSource>();
	}

	public void PlaySound(AudioClip clip)
	{
		if (clip != null && _sound != null)
		{
			_sound.clip = clip;
			_sound.Play();
		}
	}

	public float DoHit(bool playHitFx)
	{
		if (Bullet != null)
		{
			Bullet.SetActive(false);
		}
		if (playHitFx && Hit != null)
		{
			Hit.gameObject.SetActive(true);
			return Hit.duration;
		}
		// Fallback wait when no hit effect plays.
		return 0.5f;
	}
}
