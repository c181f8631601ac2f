/*
 * Drives an overlay where a character head speaks a localized message from a chosen bottom corner.
 * The caller picks the character with SetPers, the text and corner with SetMessage, and whether a
 * full-screen dark button is shown with SetDarkMode. Up to two pointer arrows can track target
 * transforms, given either in world space (projected through the main camera) or directly as UI
 * positions; Update repositions them every frame. SetArrow sets the world or UI mode for both
 * arrows, so SetArrow2 uses whatever the last SetArrow chose. DoHidePers plays the exit animation
 * for the current side.
 */
using System.Collections.Generic;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

internal partial class SpokenHead : GuiScreen
{
    public GameObject          Soldier;
    public GameObject          SoldierShadow;
    public GameObject          BarKing;
    public GameObject          BarKingShadow;
    public GameObject          Rifleman;
    public GameObject          RiflemanShadow;
    public GameObject          Voodoo;
    public GameObject          VoodooShadow;
    public GameObject          Arrow;
    public GameObject          Arrow2;
    public Material OutlineBody;
    public Material OutlineSword;
    /// <summary>
    /// Anchored to the bottom-left or bottom-right corner by SetMessage.
    /// </summary>
    public RectTransform       Head;
    public RectTransform       Container;

    /// <summary>
    /// Set only by SetArrow, yet read for both arrows.
    /// </summary>
    private bool               _isWorld;
    private Text               _msg;
    private Button             _dark;
    private Animator           _pers;
    private HeadPos            _headPos;
    private Vector3            _headPosition;
    private Vector3            _bubblePosition;
    private Transform          _arrowObj;
    private Vector3            _arrowOffset;
    private Transform          _arrow2Obj;
    private Vector3            _arrow2Offset;
    /// <summary>
    /// Head and shadow objects are matched to a character by GameObject name in SetPers, so their
    /// names must equal the strings callers pass.
    /// </summary>
    private readonly List<GameObject> _heads = new List<GameObject>();
    private readonly List<GameObject> _shadows = new List<GameObject>();

    public SpokenHead()
    {
        IsOver = true;
    }

    public BattleController Controller { get; set; }

    protected override void OnStart()
    {
        base.OnStart();
        _heads.Add(Soldier);
        _heads.Add(BarKing);
        _heads.Add(Rifleman);
        _heads.Add(Voodoo);
        _msg = this.GetChild<Text>("txt_msg");
        _dark = this.GetChild<Button>("dark");
        _pers = this.GetChild<Animator>("head");
        _shadows.Add(SoldierShadow);
        _shadows.Add(BarKingShadow);
        _shadows.Add(RiflemanShadow);
        _shadows.Add(VoodooShadow);
    }

    public override void OnBtnClick(Button btn)
    {
        base.OnBtnClick(btn);
        // Forwards any button click routed to this screen to OnDarkClick when a handler is
        // attached, whichever button it was.
        if (OnDarkClick != null) OnDarkClick();
    }

    public void SetPers(string pers)
    {
        Visible = true;
        // Clearing the first arrow's target stops Update from moving it until SetArrow is called
        // again.
        _arrowObj = null;
        foreach (GameObject g in _heads)
        {
            // Exactly the head and shadow whose name equals pers stay active; an unknown name
            // hides them all.
            g.SetActive(g.name == pers);
        }
        foreach (GameObject g in _shadows)
        {
            g.SetActive(g.name == pers);
        }
    }

    public void SetMessage(string txt, HeadPos pos)
    {
        _headPos = pos;
        _msg.text = Language.Get(txt);
        // An empty or null text hides the head, its shadows and, below, the speech bubble.
        _pers.gameObject.SetActive(!string.IsNullOrEmpty(txt));
        if (string.IsNullOrEmpty(txt))
        {
            foreach (GameObject s in _shadows)
            {
                s.SetActive(false);
            }
        }
        switch (_headPos)
        {
            case HeadPos.LeftBottom:
                Head.anchorMin = Vector2.zero;
                Head.anchorMax = Vector2.zero;
                Container.transform.localScale = new Vector3(1,1,1);
                _msg.transform.localScale = new Vector3(1,1,1);
                Head.anchoredPosition = Vector2.zero;
                if (_pers.gameObject.activeSelf) _pers.SetFloat("dir", 0);
                foreach (GameObject s in _shadows)
                {
                    s.transform.localScale = new Vector3(2.9f, 2.9f, 1);
                }
                break;
            case HeadPos.RightBottom:
                // Vector2.right is (1,0), anchoring the head to the bottom-right corner.
                Head.anchorMin = Vector2.right;
                Head.anchorMax = Vector2.right;
                // The container is mirrored on X for the right side, and the message text is given
                // the same -1 X scale.
                Container.transform.localScale = new Vector3(-1, 1, 1);
                _msg.transform.localScale = new Vector3(-1, 1, 1);
                Head.anchoredPosition = Vector2.zero;
                // Animator "dir" is 0 for the left entrance and 1 for the right; DoHidePers uses 2
                // and 3 for the matching exits.
                if (_pers.gameObject.activeSelf) _pers.SetFloat("dir", 1);
                foreach (GameObject s in _shadows)
                {
                    // Shadows keep their 2.9 size but are mirrored to match the right-side head.
                    s.transform.localScale = new Vector3(-2.9f, 2.9f, 1);
                }
                break;
        }
        _msg.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(txt));
    }

    public void SetDarkMode(DarkMode mode)
    {
        _dark.gameObject.SetActive(mode == DarkMode.FullScreen);
    }

    public void SetArrow(Transform obj, float offset, ArrowSide side, bool isWorld)
    {
        // Setting the first arrow always hides the second; call SetArrow2 afterwards to show both.
        Arrow2.SetActive(false);
        _arrowObj = obj;
        // The arrow shows only with a target and a side other than None.
        Arrow.SetActive(_arrowObj != null && (side != ArrowSide.None));
        _isWorld = isWorld;
        if (Arrow.activeSelf)
        {
            Animator anim = Arrow.GetComponentInChildren<Animator>();
            if (side == ArrowSide.Top)
            {
                if (anim != null) anim.SetFloat("dir", 0);
                _arrowOffset = Vector3.up*offset;
            }
            else if (side == ArrowSide.Right)
            {
                if (anim != null) anim.SetFloat("dir", 1);
                _arrowOffset = Vector3.right*offset;
            }
            else if (side == ArrowSide.LeftTop)
            {
                if (anim != null) anim.SetFloat("dir", 2);
                // The left-top offset is diagonal, so its length is offset*√2, not offset.
                _arrowOffset = new Vector3(-1, 1, 0) * offset;
            }
            else if (side == ArrowSide.Bottom)
            {
                if (anim != null) anim.SetFloat("dir", 3);
                _arrowOffset = -Vector3.up * offset;
            }
        }
        if (!_isWorld)
        {
            // UI offsets are scaled against a 1600-pixel reference height; e.g. offset 100 on an
            // 800-pixel-high screen becomes 50.
            _arrowOffset *= (Screen.height/1600f);
        }
        // Positions the arrow at once instead of waiting for the next frame's Update.
        Update();
    }

    public void SetArrow2(Transform obj, float offset, ArrowSide side)
    {
        _arrow2Obj = obj;
        Arrow2.SetActive(_arrow2Obj != null && (side != ArrowSide.None));
        if (Arrow2.activeSelf)
        {
            if (side == ArrowSide.Top)
            {
                // Unlike SetArrow, this assumes Arrow2 has an Animator in its children.
                Arrow2.GetComponentInChildren<Animator>().SetFloat("dir", 0);
                _arrow2Offset = Vector3.up * offset;
            }
            else if (side == ArrowSide.Right)
            {
                Arrow2.GetComponentInChildren<Animator>().SetFloat("dir", 1);
                _arrow2Offset = Vector3.right * offset;
            }
            else if (side == ArrowSide.LeftTop)
            {
                Arrow2.GetComponentInChildren<Animator>().SetFloat("dir", 2);
                _arrow2Offset = new Vector3(-1, 1, 0) * offset;
            }
            else if (side == ArrowSide.Bottom)
            {
                Arrow2.GetComponentInChildren<Animator>().SetFloat("dir", 3);
                _arrow2Offset = -Vector3.up * offset;
            }
        }
        if (!_isWorld)
        {
            // Uses the mode chosen by the last SetArrow call, not a value passed here.
            _arrow2Offset *= (Screen.height / 1600f);
        }
        Update();
    }

    public void SetArrowVisible(bool vis = false)
    {
        // Called with no argument it hides the arrow.
        Arrow.SetActive(vis);
    }

    public void SetArrow2Visible(bool vis = false)
    {
        Arrow2.SetActive(vis);
    }

    private void Update()
    {
        if (Arrow.activeSelf && _arrowObj != null)
        {
            if (_isWorld)
            {
                // World targets are projected to screen pixels; z is cleared so the UI arrow stays
                // on the canvas plane.
                Vector3 pos = Camera.main.WorldToScreenPoint(_arrowObj.position);
                pos.z = 0;
                Arrow.transform.position = pos + _arrowOffset;
            }
            else
            {
                // UI targets are already in screen space and are used directly.
                Vector3 pos = _arrowObj.position;
                pos.z = 0;
                Arrow.transform.position = pos + _arrowOffset;
            }
        }
        if (Arrow2.activeSelf && _arrow2Obj != null)
        {
            if (_isWorld)
            {
                Vector3 pos = Camera.main.WorldToScreenPoint(_arrow2Obj.position);
                pos.z = 0;
                Arrow2.transform.position = pos + _arrow2Offset;
            }
            else
            {
                Vector3 pos = _arrow2Obj.position;
                pos.z = 0;
                Arrow2.transform.position = pos + _arrow2Offset;
            }
        }
    }

    public void DoHidePers()
    {
        if (_pers.gameObject.activeSelf)
        {
            switch (_headPos)
            {
                case HeadPos.LeftBottom:
                    // Exit directions: 2 for a head on the left, 3 for one on the right; nothing
                    // plays when the head is hidden.
                    _pers.SetFloat("dir", 2);
                    break;
                case HeadPos.RightBottom:
                    _pers.SetFloat("dir", 3);
                    break;
            }
        }
    }
}
