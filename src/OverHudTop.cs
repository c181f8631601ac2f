/*
 * Draws a unit's overhead HUD: an optional title, a shield and level badge, and floating damage
 * and heal numbers. Numbers use a pool of clones of the hidden damage label, each with a timer in
 * _times that Update counts down. A label rises while its timer is above -0.5 and starts fading
 * when the timer drops below zero. It then drifts slower until the timer falls to -10, and it can
 * be reused once below -3.
 */
using System.Collections.Generic;
using StaticData;
using UnityEngine;
using UnityEngine.UI;

class OverHudTop : MonoBehaviour
{
	private Text _title;
	private Text _damage;
	private Image _shield;
	private Image _level;
    private List<Text> _damages = new List<Text>();
    private List<float> _times = new List<float>();

	public void Awake()
	{
		_title = Helper.GetChild<Text>(gameObject, "title");
		_damage = Helper.GetChild<Text>(gameObject, "damage");
		_shield = Helper.GetChild<Image>(gameObject, "shield");
		_level = Helper.GetChild<Image>(gameObject, "level");
		_title.enabled = false;
		_damage.enabled = false;
	}

    public void SetTitle(string txt)
    {
        _title.enabled = !string.IsNullOrEmpty(txt);
        if (_title.enabled)
            _title.text = txt;
    }

    /// <summary>
    /// Returns the first label whose timer is below -3. Otherwise, once three labels exist, it
    /// overwrites label 0; otherwise it clones a new label.
    /// </summary>
    private int GetLabelIdx()
    {
        for(int i = 0; i < _times.Count; ++i)
        {
            // A label set to -1 when its fade starts reaches -3 about two seconds later.
            if (_times[i] < -3f)
            {
                return i;
            }
        }

        if (_damages.Count > 2)
        {
            return 0;
        }

        var d = Helper.Clone<Text>(_damage.gameObject, null);
        _damages.Add(d);
        // A new label starts at -1, but the caller sets its timer to 1.5 right away.
        _times.Add(-1);

        return _times.Count - 1;
    }

    public void ShowDamage(int val)
    {
        var idx = GetLabelIdx();

        _damages[idx].text = Helper.Signed(val);
        _damages[idx].enabled = true;
        _damages[idx].color = Color.red;
        // Each number stays up for 1.5 seconds, fades in over 0.5, and starts from the template
        // label's position.
        _times[idx] = 1.5f;
        _damages[idx].CrossFadeAlpha(1f, 0.5f, false);
        _damages[idx].transform.position = _damage.transform.position;
    }

    public void ShowHeal(int val)
    {
        var idx = GetLabelIdx();

        _damages[idx].text = Helper.Signed(val);
        _damages[idx].enabled = true;
        _damages[idx].color = Color.green;
        _times[idx] = 1.5f;
        _damages[idx].CrossFadeAlpha(1f, 0.5f, false);
        _damages[idx].transform.position = _damage.transform.position;
    }

	public void SetShield(UnitType type, int level)
	{
        // Standart units hide the shield and level. Other types load the sprite named after the
        // enum value plus "2", for example "GUI/Shields/Hero2".
        if (type == UnitType.Standart)
        {
            _shield.enabled = false;
            _level.gameObject.SetActive(false);
        }
        else
        {
            _shield.sprite = ResourcesStorage.GetSprite("GUI/Shields/" + type+"2");
            Helper.GetChild<Text>(_level.gameObject, "txt_lvl").text = level.ToString();
        }
	}

    public void Update()
    {
        for(int i = 0; i < _times.Count; ++i)
        {
            // Active phase: rises at 0.8 per second, and on crossing zero the timer jumps to -1
            // and a half-second fade-out begins.
            if (_times[i] > -0.5f)
            {
                _times[i] -= Time.deltaTime;
                if (_times[i] < 0f)
                {
                    _times[i] = -1f;
                    _damages[i].CrossFadeAlpha(0f, 0.5f, false);
                }
                var pos = _damages[i].transform.position;
                pos.y += 0.8f * Time.deltaTime;
                _damages[i].transform.position = pos;
            }
            else if (_times[i] > -10)
            {
                var pos = _damages[i].transform.position;
                pos.y += 0.4f * Time.deltaTime;
                _damages[i].transform.position = pos;
                _times[i] -= Time.deltaTime;
            }
        }
    }
}
