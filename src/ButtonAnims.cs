/*
 * A Button subclass whose own Image is made invisible, so it only catches pointer events while an
 * animated child shows the button. Entering or pressing drives the child to its down state and
 * exiting or releasing drives it back up; both an Animator "state" float and legacy Animation
 * clips are supported, and either may be absent. Release also plays the chosen click sound, and a
 * static flag records the latest press state across all such buttons. The PaintTo methods swap the
 * sprite of the animated child's Image.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

[RequireComponent(typeof(Image))]
internal class ButtonAnims : Button
{
    /// <summary>
    /// Shared by every ButtonAnims instance: any button's enter or press sets it, and exit,
    /// release, enable or disable clears it, so it reflects whichever button fired last.
    /// </summary>
    public static bool IsTouched;
    private Animator   _animator;
    private Animation  _anims;
    private Image      _color;
    private ClickSound _click;

    protected override void Awake()
    {
        base.Awake();
        // Skips the lookups when an Animator is already cached, so a repeated Awake keeps the
        // existing references.
        if (_animator != null) return;
        _animator = GetComponentInChildren<Animator>();
        _anims = GetComponentInChildren<Animation>();
        Image img = GetComponent<Image>();
        // Alpha 0 keeps this Image as a hit target for pointer events while drawing nothing; the
        // visible graphic is the animated child.
        img.color = new Color(1, 1, 1, 0);
        ClickSoundChoice cs = GetComponent<ClickSoundChoice>();
        // Without a ClickSoundChoice on the same object, releases play ClickSound.Simple.
        _click = cs != null ? cs.Click : ClickSound.Simple;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        // On a non-interactable button the base handler still runs, but the animation and
        // IsTouched are left unchanged.
        if (!interactable) return;
        if (_animator != null) _animator.SetFloat("state", 2);
        if (_anims != null && _anims.enabled) _anims.Play("btn_down");
        IsTouched = true;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        if (!interactable) return;
        if (_animator != null) _animator.SetFloat("state", 2);
        if (_anims != null && _anims.enabled) _anims.Play("btn_down");
        IsTouched = true;
    }

    protected override void OnEnable()
    {
        // Enable and disable reset to the up state whatever interactable is, so a button hidden
        // while pressed comes back unpressed.
        base.OnEnable();
        if (_animator != null) _animator.SetFloat("state", 0);
        if (_anims != null && _anims.enabled) _anims.Play("btn_up");
        IsTouched = false;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (_animator != null) _animator.SetFloat("state", 0);
        if (_anims != null && _anims.enabled) _anims.Play("btn_up");
        IsTouched = false;
    }


    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        if (!interactable) return;
        if (_animator != null) _animator.SetFloat("state", 0);
        if (_anims != null && _anims.enabled) _anims.Play("btn_up");
        IsTouched = false;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        if (!interactable) return;
        if (_animator != null) _animator.SetFloat("state", 0);
        if (_anims != null && _anims.enabled) _anims.Play("btn_up");
        // The sound plays on every release of an interactable button, not only when the release
        // completes a click.
        ScreenManager.PlayClickSound(_click);
        IsTouched = false;
    }

    public void DisableAnims()
    {
        // Afterwards every pointer handler skips its animation step, and CheckColorImage can only
        // use an Image it had already cached.
        _anims = null;
        _animator = null;
    }

    private void CheckColorImage()
    {
        // Looks the Image up once and caches it; when both an Animation and an Animator exist, the
        // Animator's Image wins because it is assigned second.
        if (_color == null)
        {
            if (_anims != null) _color = _anims.GetComponent<Image>();
            if (_animator) _color = _animator.GetComponent<Image>();
        }
    }

    public void PaintToGrey()
    {
        CheckColorImage();
        // If no Image was found on the animated child, the sprite stays as it is.
        if (_color != null) _color.sprite = ResourcesStorage.GetSprite("GUI/bnt_grey");
    }

    public void PaintToGreen()
    {
        CheckColorImage();
        if (_color != null) _color.sprite = ResourcesStorage.GetSprite("GUI/btn_green");
    }

    public void PaintToRed()
    {
        CheckColorImage();
        if (_color != null) _color.sprite = ResourcesStorage.GetSprite("GUI/btn_red");
    }

    public void PaintToBlue()
    {
        CheckColorImage();
        if (_color != null) _color.sprite = ResourcesStorage.GetSprite("GUI/btn_blue");
    }
}
