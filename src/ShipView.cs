/*
 * Drives a ship object's sound, effects and animation, and hides its cannonball children. Awake
 * caches the AudioSource and FxSwitcher on the same object. PlaySound and PlayFx then skip
 * silently when those components are absent.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ShipView : MonoBehaviour {

    public List<Transform> Guns = new List<Transform>();

    private void Awake() {
        if (_sound != null) {
            return;
        }
        _sound = GetComponent<AudioSource>();
        _fx = GetComponent<FxSwitcher>();
    }

    public void PlaySound(AudioClip clip) {
        // A null clip or a missing or disabled source leaves current playback untouched.
        if (clip != null && _sound != null && _sound.enabled) {
            _sound.clip = clip;
            _sound.Play();
        }
    }

    private AudioSource _sound;
    private FxSwitcher _fx;

    public void PlayFx(string fxName, float lifeTime, float delay) {
        if (_fx != null) {
            _fx.Play(fxName, lifeTime, delay);
        }
    }

    public void PlayAnim(string clip) {
        // Looked up on every call, on this object or its children.
        var anim = GetComponentInChildren<Animation>();
        if (anim != null) {
            anim.Play(clip);
        }
    }

    /// <summary>
    /// Each name is handled on its own, so a missing first ball does not stop the second from
    /// hiding.
    /// </summary>
    public void HideBalls() {
        var view = Helper.GetChild<AmmoView>(gameObject, "cannonball0");
        if (view != null) {
            view.gameObject.SetActive(false);
        }

        view = Helper.GetChild<AmmoView>(gameObject, "cannonball1");
        if (view != null) {
            view.gameObject.SetActive(false);
        }
    }
}
