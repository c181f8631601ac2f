/*
 * Fills equipment slots for a smithy view: a filled slot shows a model's icon, name and quality
 * marker, and an empty slot shows a placeholder for its type. QualityNode holds three marker
 * images and enables the one matching a quality index. ItemWithQuality creates that node in
 * DoAwake, which must run before SetupQuality. SmithyItem calls DoAwake from its Awake, and each
 * Setup overload passes a quality, or -1 to hide the marker.
 */
using System;
using StaticData;
using UnityEngine;
using UnityEngine.UI;

class QualityNode
{
    private readonly GameObject _view;
    /// <summary>
    /// The images are named quallity1 to quallity3, so index i matches quality value i.
    /// </summary>
    private readonly Image[] _quality = new Image[3];

    public QualityNode(GameObject view)
    {
        _view = view;

        if (_view != null)
        {
            for (int i = 0; i < _quality.Length; ++i)
            {
                _quality[i] = Helper.GetChild<Image>(_view, "quallity" + (i + 1));
            }
        }
    }

    public void Setup(int quality)
    {
        if (_view == null)
        {
            return;
        }

        // A negative quality hides the whole marker. Quality 1 shows it with only quallity2
        // enabled, and 3 or more shows it with no image enabled.
        _view.SetActive(quality >= 0); 

        for (int i = 0; i < _quality.Length; ++i)
        {
            _quality[i].enabled = quality == i;
        }
    }
}

class ItemWithQuality : MonoBehaviour
{
    private QualityNode _quality;

    public void DoAwake()
    {
        var quality = Helper.GetChild<Image>(gameObject, "quallity");
        // A missing marker child gives a null view, and Setup then returns at once.
        _quality = new QualityNode(quality != null ? quality.gameObject : null);
    }

    public void SetupQuality(int quality)
    {
        _quality.Setup(quality);
    }
}

class SmithyItem : ItemWithQuality
{
    private Image _icon;
    private Image _info;
    private Text _name;
    private EquipModel _equip;
    private EquipType _type;
    private Toggle _toggle;
    
    public Action<SmithyItem> OnInfo;

    void Awake()
    {
        if (_icon != null)
        {
            return;
        }

        _icon = Helper.GetChild<Image>(gameObject, "icon");
        _info = Helper.GetChild<Image>(gameObject, "info");
        _name = Helper.GetChild<Text>(gameObject, "txt_name");

        _toggle = GetComponent<Toggle>();

        DoAwake();
    }

    public void Setup(EquipModel model)
    {
        _equip = model;
        _type = _equip.Type;

        if (_name != null)
        {
            _name.text = StaticData.Language.Get(model.Title);
        }

        _icon.sprite = ResourcesStorage.GetSprite("GUI/Equips/" + model.Icon);
 
        if (_info != null)
        {
            _info.enabled = true;
        }

        if (_toggle != null)
        {
            _toggle.interactable = true;
        }

        SetupQuality(model.Quality);
    }


    public void Setup(EquipType type)
    {
        _equip = null;
        _type = type;

        if (_name != null)
        {
            _name.text = string.Empty;
        }

        // Any type other than None, Armor or MainHand gets the OffHand placeholder.
        if (type == EquipType.None)
        {
            _icon.sprite = ResourcesStorage.GetSprite("GUI/Equips/empty");
        }
        else if (type == EquipType.Armor)
        {
            _icon.sprite = ResourcesStorage.GetSprite("GUI/Equips/Armor");
        }
        else if (type == EquipType.MainHand)
        {
            _icon.sprite = ResourcesStorage.GetSprite("GUI/Equips/MainHand");
        }
        else
        {
            _icon.sprite = ResourcesStorage.GetSprite("GUI/Equips/OffHand");
        }

        if (_info != null)
        {
            _info.enabled = false;
        }

        // An empty slot can't be toggled, and OnSelect ignores it because _equip is null.
        if (_toggle != null)
        {
            _toggle.interactable = false;
        }

        SetupQuality(-1);
    }

    public void OnSelect()
    {
        if (OnInfo != null && _equip != null)
        {
            OnInfo(this);
        }
    }

    public EquipModel Equip
    {
        get { return _equip; }
    }

    public EquipType Type
    {
        get { return _type; }
    }

    /// <summary>
    /// Reads and writes the Toggle found in Awake.
    /// </summary>
    public bool IsOn
    {
        get { return _toggle.isOn; }
        set { _toggle.isOn = value; }
    }
}
