/*
 * Defines damage kinds and a weapon's static stats: burst timing and counts, a distance band,
 * trajectory and shot types, base damage and area damage each with a random part, sound, icon,
 * title, dispersion and bullet speed. FromJson builds a model from a JSONNode. It reads each field
 * under a key of the same name and passes a fallback value with each read.
 */
using utils;

namespace StaticData {
    public enum DamageType {
        Pierce,
        Chop,
        Crush,
        Fire,
        Heal,
        Ack,
        Kinetic,
        None,
        Weapon,
        Truth
    }

    public class WeaponModel {
        public int ID;
        public float BurstDelayMin = 1;
        public float BurstDelayMax = 2;
        public int BurstMin;
        public int BurstMax;
        public float MinDistance;
        public float MaxDistance = 0.5f;
        public TrajectoryType TrajectoryType = TrajectoryType.Direct;
        public string ShotSound = string.Empty;
        public ShotType ShotType = ShotType.Direct;
        public DamageType DamageType = DamageType.Pierce;
        public WeaponType Type = WeaponType.Sword;
        public int Damage;
        public int AoEDamage;
        public int AoEDamageRandom;
        public int DamageRandom;
        public string Icon;
        public string EffectType = string.Empty;
        public string Title;
        public float Dispersion;
      public float BulletSpeed;
        public float AoERange;

        public static WeaponModel FromJson(JSONNode data) {
            // Null input gives null, not a model with defaults.
            if (data == null) {
                return null;
            }
            var dest = new WeaponModel();
            dest.ID = data.GetInt("ID", 0);
            // Here the fallbacks match the field initializers, 1 and 2, so these values agree with
            // a directly constructed model.
            dest.BurstDelayMin = data.GetFloat("BurstDelayMin", 1f);
            dest.BurstDelayMax = data.GetFloat("BurstDelayMax", 2f);
            dest.BurstMin = data.GetInt("BurstMin", 0);
            dest.BurstMax = data.GetInt("BurstMax", 0);
            dest.MinDistance = data.GetFloat("MinDistance", 0f);
            dest.MaxDistance = data.GetFloat("MaxDistance", 0.5f);
            dest.TrajectoryType = data.GetEnum("TrajectoryType", TrajectoryType.Direct);
            dest.ShotType = data.GetEnum("ShotType", ShotType.Direct);
            dest.DamageType = data.GetEnum("DamageType", DamageType.Pierce);
            // The Type fallback is WeaponType.None rather than the Sword initializer, so a parsed
            // model can differ from a bare new WeaponModel.
            dest.Type = data.GetEnum("Type", WeaponType.None);
            // Damage falls back to 1, while the field itself starts at 0.
            dest.Damage = data.GetInt("Damage", 1);
            dest.AoEDamage = data.GetInt("AoEDamage", 0);
            dest.AoEDamageRandom = data.GetInt("AoEDamageRandom", 0);
            dest.DamageRandom = data.GetInt("DamageRandom", 0);
            dest.ShotSound = data.GetKey("ShotSound", string.Empty);
            // Icon and Title fall back to empty strings, whereas their fields start as null on a
            // directly built model.
            dest.Icon = data.GetKey("Icon", string.Empty);
            dest.EffectType = data.GetKey("EffectType", string.Empty);
            dest.Title = data.GetKey("Title", string.Empty);
            dest.Dispersion = data.GetFloat("Dispersion", 0f);
            dest.BulletSpeed = data.GetFloat("BulletSpeed", 0f);
            dest.AoERange = data.GetFloat("AoERange", 0f);
            return dest;
        }
    }
}
