using UnityEngine;

/// <summary>
/// The chest on the battle field. It plays its opening when the battle ends; the result screen
/// waits until ShowTime, the length of that animation, has passed.
/// </summary>
public class ChestView : MonoBehaviour
{
    public string WinAnim = "open";
    public string LoseAnim = "lose";
    public float ShowTime = 2f;

    private float _finishTime = -1f;

    public void StartShow(bool win)
    {
        var anim = GetComponentInChildren<Animation>();
        if (anim != null)
            anim.Play(win ? WinAnim : LoseAnim);
        _finishTime = Time.time + ShowTime;
    }

    public bool IsShowFinished()
    {
        return _finishTime >= 0 && Time.time >= _finishTime;
    }
}
