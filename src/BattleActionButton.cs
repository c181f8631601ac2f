/*
 * Wraps one battle HUD button around an IBattleAction. Each Update call recomputes the cooldown
 * fill, the enabled state and the drag flag. The touch methods test a screen point against the
 * button's 2D collider.
 */
using UnityEngine;
using UnityEngine.UI;

class BattleActionButton
{
    readonly BoxCollider2D _collider;
    Button _button;
    IBattleAction _action;
    static readonly Color SelectColor = new Color(0.443f, 1f, 0.369f);
    /// <summary>
    /// Found lazily on the first Update made while the button is active, since Update returns early
    /// for inactive buttons.
    /// </summary>
    Image _cooldown;
    Image _icon;
    UnitController _hero;

    public BattleActionButton(xButton button, IBattleAction action, UnitController hero)
    {
        _button = button.Obj;
        _collider = _button.GetComponent<BoxCollider2D>();
        _icon = _button.GetComponent<Image>();
        SetAction(action, hero);
    }

    public void SetAction(IBattleAction action, UnitController hero)
    {
        _action = action;
        _icon.sprite = ResourcesStorage.GetSprite(_action.Icon);
        _hero = hero;
    }

    public bool IsDrag { get; private set; }

    public void Update(Material grayscale)
    {
        if (!_button.gameObject.activeSelf)
            return;

        if (_cooldown == null)
            _cooldown = Helper.GetChild<Image>(_button.gameObject, "cooldown");

        // A hero who cannot move shows a full cooldown, which also keeps the button disabled.
        if (_hero != null && !_hero.CanMove())
            _cooldown.fillAmount = 1f;
        else
            _cooldown.fillAmount = _action.GetNormalizedCooldown();
        // Clickable only when the fill is within 0.001 of zero and the action's Count is above
        // zero. Enabled mirrors this so that ProcessSingleTouch ignores disabled buttons.
        _button.enabled = Helper.IsEqual(_cooldown.fillAmount, 0, 0.001f) && _action.Count > 0;
        // Any telegraph type other than None marks the action as one that is dragged rather than
        // clicked.
        IsDrag = _action.TelegraphType != StaticData.TelegraphType.None;
        Enabled = _button.enabled;

        _icon.material = Enabled ? null : grayscale;
    }

    public bool IsPointerOver(Vector2 pos)
    {
        return _collider.OverlapPoint(pos);
    }

    public bool ProcessSingleTouch(Vector2 pos)
    {
        return Enabled && _collider.OverlapPoint(pos);
    }

    public void SetSelection(bool val)
    {
        _button
            .GetComponent<Image>()
            .color = val ? SelectColor : Color.white;
    }

    public IBattleAction Action
    {
        get { return _action; }
    }

    public bool Enabled { get; private set; }

    public void SetActive(bool val)
    {
        _button.gameObject.SetActive(val);
    }
}
