// Stands in for the Spine runtime's Spine.Skeleton and Spine.Skin: a tint colour and the current skin.
using System.Text.RegularExpressions;

namespace Spine
{
    public class Skeleton
    {
        public float r = 1f, g = 1f, b = 1f, a = 1f;
        public Skin skin;

        // The placeholder skeleton starts in its first skin: the first obstacle for obstacle data,
        // otherwise the first costume.
        internal Skeleton(string dataName)
        {
            skin = new Skin(dataName != null && dataName.Contains("obstacles") ? "obstacles_01" : "costume_001");
        }

        public Skin Skin { get { return skin; } }

        // The placeholder skeleton has the skins costume_001, costume_002, ... and obstacles_01, obstacles_02, ...
        public void SetSkin(string skinName)
        {
            if (skinName == null || !Regex.IsMatch(skinName, @"^(costume_\d{3}|obstacles_\d{2})$"))
                throw new System.ArgumentException("Skin not found: " + skinName, "skinName");
            skin = new Skin(skinName);
        }

        // Bones and slots are not modelled, so there is no pose to reset.
        public void SetToSetupPose()
        {
        }
    }

    public class Skin
    {
        public string name;

        internal Skin(string name)
        {
            this.name = name;
        }

        public string Name { get { return name; } }
    }
}
