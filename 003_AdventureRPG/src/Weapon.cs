/*
 * Holds the stats of one weapon: damage values, clip size and remaining rounds, firing delay,
 * sound cue name, model, zoom and prices. The only logic is the ammo decrement and the zoom
 * adjustment; every other member just reads or writes a field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AdventureRPG
{
    /// <summary>
    /// Nearly every stat has a public setter, so a shared instance can be changed at runtime by any
    /// holder.
    /// </summary>
    public class Weapon
    {
        int damage;
        int headShotDamage;

        int clipSize;
        int bulletsInClip;

        int shotDelay;

        string name;
        string audioCue;

        Model model;

        float zoomFactor;

        bool isAutomatic;
        int clipCost;
        int weaponCost;

        /// <summary>
        /// Arguments are positional and several share a type, so swapping dmg and hShotDmg or
        /// ammoCost and wCost still compiles.
        /// </summary>
        public Weapon(int dmg, int hShotDmg, int size, string nme, Model mod, int delay, string cue, int ammoCost, int wCost, bool auto)
        {
            damage = dmg;
            headShotDamage = hShotDmg;
            clipSize = size;
            // A new weapon starts with a full clip.
            bulletsInClip = size;
            name = nme;
            model = mod;
            // Zoom is not a constructor argument; each weapon starts at 4.0.
            zoomFactor = 4.0f;
            isAutomatic = auto;
            shotDelay = delay;

            audioCue = cue;

            clipCost = ammoCost;
            weaponCost = wCost;
        }

        public int WeaponCost
        {
            get { return weaponCost; }
            set { weaponCost = value; }
        }

        public string AudioCue
        {
            get { return audioCue; }
        }

        public int ClipCost
        {
            get { return clipCost; }
            set { clipCost = value; }
        }


        public int ShotDelay
        {
            get { return shotDelay; }
            set { shotDelay = value; }
        }


        public int Damage
        {
            get { return damage; }
            set { damage = value; }
        }

        public int HeadShotDamage
        {
            get { return headShotDamage; }
            set { headShotDamage = value; }
        }

        public bool IsAutomatic
        {
            get { return isAutomatic; }
            set { isAutomatic = value; }
        }

        public int ClipSize
        {
            get { return clipSize; }
            set { clipSize = value; }
        }

        public int BulletsInClip
        {
            get { return bulletsInClip; }
            set { bulletsInClip = value; }
        }

        /// <summary>
        /// Subtracts one with no lower bound, so a call at zero leaves the count at -1.
        /// </summary>
        public void DecBulletsInClip()
        {
            bulletsInClip -= 1;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public Model Model
        {
            get { return model; }
            set { model = value; }
        }

        public float ZoomFactor
        {
            get { return zoomFactor; }
            set { zoomFactor = value; }
        }

        /// <summary>
        /// Adds delta without clamping, so 4.0 with a delta of -0.5 gives 3.5, and repeated calls
        /// can push it to zero or below.
        /// </summary>
        public void changeZoomFactor(float delta)
        {
            zoomFactor += delta;
        }
    }
}
