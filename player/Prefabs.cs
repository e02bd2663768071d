// The prefabs that the game loads with Resources.Load, built in code as the original prefabs held them
// (inventory.md 1.1): the component the code takes with GetComponent, its serialized fields, and the children
// the code reads by index.
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace GamePlayer
{
    static class Prefabs
    {
        public static void Register()
        {
            Resources.RegisterPrefab("Area", Area);
            Resources.RegisterPrefab("Cheeze", Cheeze);
            Resources.RegisterPrefab("SeedPrefab", Seed);
            Resources.RegisterPrefab("MenuUpgradePanel", () => Panel<MenuUpgradePanel>("MenuUpgradePanel", 600f, 160f));
            Resources.RegisterPrefab("MenuAchievementPanel", () => Panel<MenuAchievementPanel>("MenuAchievementPanel", 600f, 150f));
            Resources.RegisterPrefab("MenuCollectionChz", () => Panel<MenuCollectionChz>("MenuCollectionChz", 154f, 154f));
            Resources.RegisterPrefab("MenuCollectionArtifact", () => Panel<MenuCollectionArtifact>("MenuCollectionArtifact", 680f, 130f));
            Resources.RegisterPrefab("CostumeItem", () => Panel<CostumeItem>("CostumeItem", 200f, 260f));
            Resources.RegisterPrefab("minigame/Minigame_02", Minigame02);
        }

        /// <summary>A plot: Area with a BoxCollider2D on layer "Area" (GameController raycasts for it), its
        /// labels on a small world canvas, the item sprites and the deco skeleton.</summary>
        static GameObject Area()
        {
            var go = Kit.Obj("Area");
            go.layer = LayerMask.NameToLayer("Area");
            go.AddComponent<BoxCollider2D>().size = new Vector2(2.2f, 3f);
            var area = go.AddComponent<global::Area>();
            Kit.Obj("canvas", go.transform, true).transform.localScale = new Vector3(0.01f, 0.01f, 1f);
            Kit.Fill(area);
            // MenuAdventurePick reads advItem's children 0..3: name tag, house, deco, floor icons.
            foreach (string name in new[] { "nametag", "house", "deco", "floor" }) Kit.Make<Image>(name, area.advItem);
            return go;
        }

        /// <summary>A pet: Cheeze with its SkeletonAnimation and Renderer, and the notify and interact skeletons.</summary>
        static GameObject Cheeze()
        {
            var go = Kit.Obj("Cheeze");
            go.AddComponent<MeshRenderer>();
            var skeleton = go.AddComponent<SkeletonAnimation>();
            var cheeze = go.AddComponent<global::Cheeze>();
            cheeze.spine = skeleton;
            Kit.Fill(cheeze);
            return go;
        }

        /// <summary>A flying seed: Seed with its arc (300 units high, 0.5 s long), a child Image and a child Text
        /// whose CanvasGroup is textGroup.</summary>
        static GameObject Seed()
        {
            var go = Kit.Obj("SeedPrefab", null, true);
            var seed = go.AddComponent<global::Seed>();
            seed.height = 3f;
            seed.delay = 0.5f;
            Kit.Make<Image>("image", go.transform);
            seed.textGroup = Kit.Make<CanvasGroup>("text", go.transform);
            seed.textGroup.gameObject.AddComponent<Text>();
            return go;
        }

        /// <summary>A menu row or cell: a RectTransform of that size and the behaviour, filled.</summary>
        static GameObject Panel<T>(string name, float width, float height) where T : MonoBehaviour
        {
            var panel = Kit.Make<T>(name, null, ui: true);
            ((RectTransform)panel.transform).sizeDelta = new Vector2(width, height);
            Controls.WirePrefab(panel.gameObject);
            return panel.gameObject;
        }

        /// <summary>The fruit-juggling minigame: the pet, three fruits (Rigidbody2D, Image, BoxCollider2D) that start
        /// hidden, their arrows and fever effects, a floor whose CollisionRepoter reports fruits that fall, and the
        /// side walls.</summary>
        static GameObject Minigame02()
        {
            var game = Kit.Make<Minigame_02>("Minigame_02", null, fill: false, ui: true);
            game.itemGroup = Kit.Make<RectTransform>("itemGroup", game.transform);
            game.itemGroup.sizeDelta = new Vector2(720f, 1280f);
            game.itemArray = new RectTransform[3];
            for (int i = 0; i < 3; i++)
            {
                var item = Kit.Make<Image>("item_" + i, game.itemGroup, active: false);
                item.rectTransform.sizeDelta = new Vector2(80f, 80f);   // a tap within a fruit's width hits it
                item.gameObject.AddComponent<Rigidbody2D>();
                item.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(80f, 80f);
                game.itemArray[i] = item.rectTransform;
            }
            var floor = Kit.Obj("floor", game.itemGroup, true);
            floor.transform.localPosition = new Vector3(0f, -660f, 0f);
            floor.AddComponent<BoxCollider2D>().size = new Vector2(720f, 40f);
            floor.AddComponent<CollisionRepoter>().receivedObject = game.gameObject;
            foreach (float x in new[] { -380f, 380f })   // the screen's sides keep the fruits in play
            {
                var wall = Kit.Obj(x < 0 ? "wallLeft" : "wallRight", game.itemGroup, true);
                wall.transform.localPosition = new Vector3(x, 0f, 0f);
                wall.AddComponent<BoxCollider2D>().size = new Vector2(40f, 4000f);
            }
            game.chz = Kit.Make<SkeletonAnimation>("chz", game.transform);
            game.chz.transform.localPosition = new Vector3(0f, -450f, 1f);
            Kit.Fill(game);
            foreach (RectTransform effect in game.effectArray) effect.gameObject.AddComponent<Animator>();
            return game.gameObject;
        }
    }
}
