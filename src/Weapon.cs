/*
 * Base weapon component for subclasses to extend. Fire here only plays the firing sound, through
 * its own AudioSource or the shared SFX player, and records the source. A flag set by the first
 * Fire call in a frame and cleared in LateUpdate limits the sound to once per frame, however many
 * times Fire runs.
 */
using UnityEngine;

public class Weapon : MonoBehaviour {

    [SerializeField] protected Transform origin;

	[SerializeField] protected bool m_3DSound;
	[SerializeField] protected float m_BulletVolume;
	[SerializeField] protected AudioClip m_RegularBullet;
	[SerializeField] protected AudioClip m_LastBullet;

	[SerializeField] protected SFX.SFXTypes m_SfxType;
	[SerializeField] protected SFX.SFXTypes m_FrenziedSfxType;

	[SerializeField] float m_MinimumDistance;
	public float MinimumDistance { get { return m_MinimumDistance; } }

	[SerializeField] float m_KickBackAmount;
	public float KickBackAmount { get { return m_KickBackAmount; } }

	GameObject m_Source;

	[SerializeField]
	bool i;

	bool m_PlayedAudioThisFrame;

	AudioSource aud;

	void Awake() {
		aud = GetComponent<AudioSource>();
	}

	void LateUpdate() {
		m_PlayedAudioThisFrame = false;
	}

	public virtual void Fire (Vector2 direction, GameObject source, Transform originOverride = null) {
		if (!m_PlayedAudioThisFrame) {
			m_PlayedAudioThisFrame = true;
			if (m_3DSound) {
				aud.PlayOneShot(m_RegularBullet);
			}
			else {
				SFX.instance.PlayEffect(m_SfxType);
			}
			// The source is recorded only on the first call in a frame, since later calls skip
			// this block.
			m_Source = source;
			i = !i;
		}
	}

	/// <summary>
	/// The base returns 0; subclasses may override it.
	/// </summary>
	public virtual int BulletCount() {
		return 0;
	}
}
