/*
 * Drives an effects test scene: it collects every UnitView in the scene once, advances each of
 * them every frame with one shared model and buff list, and shows frame rate and heap use in a
 * child text named "fps". The public methods play an animation, effects, or both on all units at
 * once.
 */
using UnityEngine;
using UnityEngine.UI;

internal class SfxTestScene : MonoBehaviour
{
    private Text _fps;
    private int _frameCount;
    private float _dt;
    private UnitView[] _units;
    private readonly StaticData.UnitModel _model = new StaticData.UnitModel();
    private readonly BuffList _buffs = new BuffList();
    
    private void Awake()
    {
        // Keeps the list from an earlier call instead of searching again.
        if (_units != null) return;
        _units = FindObjectsOfType<UnitView>();
    }

    void Update()
    {
        if (_fps == null) _fps = Helper.GetChild<Text>(gameObject, "fps");

        _frameCount++;
        _dt += Time.deltaTime;
        // Averages over windows just over half a second. For example, 30 frames in 0.52 s shows
        // about 58, and subtracting 0.5 carries the extra 0.02 s into the next window.
        if (_dt > 0.5)
        {
            var fps = _frameCount / _dt;
            // Heap bytes are integer-divided twice by 1024 to give whole megabytes.
            _fps.text = "FPS:" + fps.ToString("####") + "  Mem:" + (Profiler.usedHeapSize / 1024 / 1024);
            _frameCount = 0;
            _dt -= 0.5f;
        }

        foreach (var unitView in _units)
        {
            // All units share the same model and buff list instances.
            unitView.DoUpdate(1000, _model, _buffs);
        }
    }

    public void PlayAttack()
    {
        foreach (var unitView in _units)
        {
            unitView.PlayAnim("attack1_0");
            unitView.PlayFx("attack", 7f, 0.2f);
        }
    }

    public void PlayAbility1()
    {
        foreach (var unitView in _units)
        {
            unitView.PlayAnim("ability1");
            unitView.PlayFx("ability1", 7f, 0.3f);
        }
    }

    public void PlayAbility2()
    {
        foreach (var unitView in _units)
        {
            unitView.PlayAnim("ability2");
            unitView.PlayFx("onhit1", 7f, 0.3f);
        }
    }

    public void PlayAbility3()
    {
        foreach (var unitView in _units)
        {
            unitView.PlayAnim("ability3");
            unitView.PlayFx("ability3", 7f, 0.3f);
        }
    }

    public void PlayBuff()
    {
        foreach (var unitView in _units)
        {
            unitView.PlayFx("buff", 7f, 0.3f);
        }
    }

    public void PlayCurse()
    {
        foreach (var unitView in _units)
        {
            unitView.PlayFx("curse", 37f, 0.3f);
        }
    }

    public void PlayStun()
    {
        foreach (var unitView in _units)
        {
            unitView.PlayAnim("throw");
            unitView.PlayFx("stun", 7f, 0.3f);
        }
    }

    public void PlayBleed()
    {
        foreach (var unitView in _units)
        {
            unitView.PlayFx("special1", 7f, 0.3f);
        }
    }

    public void PlayPoison()
    {
        foreach (var unitView in _units)
        {
            unitView.PlayFx("aura", 7f, 0.3f);
        }
    }

    public void PlaySlow()
    {
        foreach (var unitView in _units)
        {
            // Two effects play at once on each unit.
            unitView.PlayFx("berserc", 7f, 0.3f);
            unitView.PlayFx("vampiric", 7f, 0.3f);
        }
    }
}
