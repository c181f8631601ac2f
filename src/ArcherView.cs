/*
 * Gives the archer two ability effects on top of UnitView.PlayAbility, chosen by the ability's
 * icon name. The fan ability fires five projectiles through AmmoController instances, which are
 * created when needed and reused on later casts. The shower ability places and plays an fx.
 * DoUpdate advances every stored projectile each frame after the base unit update.
 */
using System.Collections.Generic;
using UnityEngine;

class ArcherView : UnitView
{
    private readonly List<AmmoController> _arrows = new List<AmmoController>();

    public override float PlayAbility(AbilityController ability, Vector3 target, AmmoView ammoView)
    {
        var delay = base.PlayAbility(ability, target, ammoView);
        var abilModel = ability.Model;

        if (abilModel.Icon.ToLower() == "fan_of_arrows")
        {
            var vec = target - Position;
            // Every arrow's target is the same distance from the archer, TelegraphSize, in the
            // direction of the target.
            vec = vec.normalized*abilModel.TelegraphSize;
            // Five arrows fan out from -A/2 to A/2 in steps of A/4. Example: A = 60 gives -30, -15,
            // 0, 15, 30 degrees.
            var minAngle = -abilModel.TelegraphAngle/2f;
            var delAngle = abilModel.TelegraphAngle/4f;
            for (var i = 0; i < 5; ++i)
            {
                // Controllers are created only while there are fewer than five, then reused on
                // later casts.
                if(i >= _arrows.Count)
                {
                    var arrow = new AmmoController(ammoView);
                    _arrows.Add(arrow);
                }

                // Each offset is rotated about the world up axis, so all five arrows stay in the
                // horizontal plane around the archer.
                var endPos = Quaternion.AngleAxis(minAngle + delAngle*i, new Vector3(0, 1, 0))*vec + Position;
                var time = _arrows[i].DoRun(endPos, abilModel.BulletSpeed, 1f, StaticData.TrajectoryType.Direct, null, i == 0);

                // Only the first arrow's flight time is added to the returned delay.
                if (i == 0)
                    delay += time;
            }
            
        }
        else if (abilModel.Icon.ToLower() == "shower_of_arrows")
        {
            // The special1 fx is placed 15 units above the target. It starts after the current
            // delay, and the returned delay grows by a fixed 1.3 seconds.
            target.y += 15;
            _fx.SetFxPos("special1", target);
            _fx.Play("special1", 5, delay);
            delay += 1.3f;
        }

        return delay;
    }

    public override int DoUpdate(int hp, StaticData.UnitModel data, BuffList buffs)
    {
        var val = base.DoUpdate(hp, data, buffs);

        // Every stored arrow is updated each frame, including arrows from earlier casts.
        foreach (var btlArrow in _arrows)
        {
            btlArrow.DoUpdate();
        }

        return val;
    }
}
