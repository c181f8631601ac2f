/*
 * Shows one arena captain slot. Setup takes a hero JSON node and either draws the captain's
 * portrait, level, name and clan, or resets the slot to an empty portrait with the lock shown
 * according to the locked flag.
 */
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using utils;

// ReSharper disable once CheckNamespace
internal class ArenaCapItem : MonoBehaviour
{
    private Image _icon, _clan, _lock, _shadow;
    private Text _level;
    private Text _nick, _clanName;
    private int _user;
    public JSONNode Hero { get; private set; }

    private void Awake()
    {
        // ReSharper disable once CompareOfFloatsByEqualityOperator
        if (_icon != null)
            return;

        // ReSharper disable once PossibleNullReferenceException
        _icon = Helper.GetChild<Image>(gameObject, "ico");
        _clan = Helper.GetChild<Image>(gameObject, "clan");
        _lock = Helper.GetChild<Image>(gameObject, "lock");
        _shadow = Helper.GetChild<Image>(gameObject, "shadow");
        _level = Helper.GetChild<Text>(gameObject, "txt_lvl");
        _nick = Helper.GetChild<Text>(gameObject, "txt_name");
        _clanName = Helper.GetChild<Text>(gameObject, "txt_name_clan");
    }

    public void OnClick()
    {
        if (_user == 0)
            return;
    }

    /// <summary>
    /// Hero is stored even for empty slots. A null node, or one whose Captain is 0, takes the empty
    /// branch, and only there does locked decide the lock icon; a non-null node hides it first.
    /// </summary>
    public void Setup(JSONNode data, bool locked)
    {
        Hero = data;

        int c = 0;
        if (data != null)
        {
            _lock.enabled = false;
           c = data.GetInt("Captain", 0);
        }

        if ( c > 0)
        {
            // Captain is a key into DataStorage.Units, and the level shown is that unit's Level
            // rather than a value from the node.
            var unit = DataStorage.Units[data.GetInt("Captain", 0)];
            _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + unit.Prefub);

            _nick.text = data.GetKey("Name", string.Empty);
            _clanName.text = data.GetKey("Clan", string.Empty);
            // The clan badge shows only when the clan name is non-empty.
            _clan.gameObject.SetActive(!string.IsNullOrEmpty(_clanName.text));
            _shadow.gameObject.SetActive(true);
            _level.text = unit.Level.ToString();
            // _user keeps the hero's ID and is reset to 0 for empty slots, which OnClick checks.
            _user = data.GetInt("ID", 0);
        }
        else
        {
            _lock.enabled = locked;
            _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/empty");
            _user = 0;
            _level.text = string.Empty;
            _nick.text = string.Empty;
            _clan.gameObject.SetActive(false);
            _shadow.gameObject.SetActive(false);
            
        }

    }
}
