// Builds Assets/Scenes/SampleScene.unity as the saved scene holds it: the level from left to right,
// the camera, the audio settings and the settings overlay. Serialized references go through
// SceneField.Set, as Unity's scene loading would fill them.
using System;
using System.IO;
using JamProject.Features.Audio.Settings.View;
using JamProject.Features.Gameplay.Ending.Bootstrap;
using JamProject.Features.Gameplay.Monster.Bootstrap;
using JamProject.Features.Gameplay.Monster.Config;
using JamProject.Features.Gameplay.Monster.View;
using JamProject.Features.Gameplay.Player.Bootstrap;
using JamProject.Features.Gameplay.Player.Config;
using JamProject.Features.Gameplay.Player.View;
using UnityEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace JamProject.Example
{
    public static class SampleScene
    {
        public const string Path = "Assets/Scenes/SampleScene.unity";
        public const string MonsterPrefabPath = "Assets/Prefabs/Monster.prefab";

        // The shipped input actions, copied beside the program by the game's project.
        public static string PlayerControlsFile =>
            System.IO.Path.Combine(AppContext.BaseDirectory, "Gameplay", "Player", "Input", "PlayerControls.inputactions");

        private static readonly Vector2 PlayerSize = new Vector2(0.6f, 1.4f);

        public static void Build()
        {
            new GameObject("Audio Settings Controller").AddComponent<AudioSettingsController>();

            BuildGround();
            GameObject player = BuildPlayer(new Vector3(0f, PlayerSize.y * 0.5f, 0f));
            BuildCrowbarPickup(new Vector3(4f, 0.8f, 0f));

            AudioClip boxHit = Placeholders.Clip("wooden box hit", 0.4f);
            AudioClip boxBreak = Placeholders.Clip("wooden box break", 0.9f);
            BuildWoodenBox("Wooden Box 1", new Vector3(8f, 0.5f, 0f), boxHit, boxBreak);
            BuildWoodenBox("Wooden Box 2", new Vector3(10f, 0.5f, 0f), boxHit, boxBreak);

            BuildChaseTrigger(new Vector3(16f, 2f, 0f), BuildMonsterPrefab());
            BuildLedge(new Vector3(24f, 0.5f, 0f));
            BuildChoiceGroup(new Vector3(30f, 0f, 0f));
            BuildTorch(new Vector3(40f, 1f, 0f));
            BuildEndTrigger(new Vector3(60f, 3f, 0f));
            BuildCamera(player.transform);
            BuildSettingsOverlay();
        }

        private static void BuildGround()
        {
            // Long enough for the ending's camera pan (x 16.6 to 404.3) to pass over ground.
            var ground = new GameObject("Ground", typeof(BoxCollider2D));
            ground.transform.position = new Vector3(200f, -0.5f, 0f);
            ground.GetComponent<BoxCollider2D>().size = new Vector2(440f, 1f);
            Placeholders.AddSprite(ground, "ground", 440f, 1f, new Color(0.16f, 0.13f, 0.1f, 1f));
        }

        private static GameObject BuildPlayer(Vector3 position)
        {
            var player = new GameObject("Player", typeof(Rigidbody2D), typeof(CapsuleCollider2D));
            player.tag = "Player";
            player.transform.position = position;
            Rigidbody2D body = player.GetComponent<Rigidbody2D>();
            CapsuleCollider2D capsule = player.GetComponent<CapsuleCollider2D>();
            capsule.size = PlayerSize;

            var visualRoot = new GameObject("Visual");
            visualRoot.transform.SetParent(player.transform, false);
            SpriteRenderer playerSprite = Placeholders.AddSprite(visualRoot, "player", PlayerSize.x, PlayerSize.y, new Color(0.75f, 0.72f, 0.68f, 1f));

            var weapon = new GameObject("Weapon");
            weapon.transform.SetParent(player.transform, false);
            var crowbar = new GameObject("Crowbar");
            crowbar.transform.SetParent(weapon.transform, false);
            crowbar.transform.localPosition = new Vector3(-0.28f, 0f, 0f);
            SpriteRenderer crowbarSprite = Placeholders.AddSprite(crowbar, "crowbar", 0.15f, 0.8f, new Color(0.45f, 0.45f, 0.5f, 1f));
            crowbarSprite.enabled = false;
            PlayerWeaponView weaponView = weapon.AddComponent<PlayerWeaponView>();
            SceneField.Set(weaponView, "_crowbarRenderer", crowbarSprite);

            var lanternPivot = new GameObject("Lantern Pivot");
            lanternPivot.transform.SetParent(player.transform, false);
            lanternPivot.transform.localPosition = new Vector3(0.35f, 0.1f, 0f);
            var lantern = new GameObject("Lantern");
            lantern.transform.SetParent(lanternPivot.transform, false);
            lantern.transform.localPosition = new Vector3(0f, -0.25f, 0f);
            SpriteRenderer lanternSprite = Placeholders.AddSprite(lantern, "lantern", 0.2f, 0.3f, new Color(1f, 0.85f, 0.5f, 1f));
            var glow = new GameObject("Lantern Glow");
            glow.transform.SetParent(lanternPivot.transform, false);
            glow.transform.localPosition = new Vector3(0f, -0.25f, 0f);
            SpriteRenderer glowSprite = Placeholders.AddSprite(glow, "lantern glow", 1.2f, 1.2f, new Color(1f, 0.75f, 0.4f, 0.35f));
            Light2D lanternLight = lanternPivot.AddComponent<Light2D>();
            lanternLight.intensity = 1f;
            lanternLight.pointLightOuterRadius = 4f;
            PlayerLanternFlicker flicker = lanternPivot.AddComponent<PlayerLanternFlicker>();
            SceneField.Set(flicker, "_lanternRenderer", lanternSprite);
            SceneField.Set(flicker, "_glowRenderer", glowSprite);
            SceneField.Set(flicker, "_light", lanternLight);

            PlayerMovementView movementView = player.AddComponent<PlayerMovementView>();
            SceneField.Set(movementView, "_rigidbody", body);
            SceneField.Set(movementView, "_collider", capsule);
            SceneField.Set(movementView, "_spriteRenderer", playerSprite);
            SceneField.Set(movementView, "_visualRoot", visualRoot.transform);
            SceneField.Set(movementView, "_lanternPivot", lanternPivot.transform);
            SceneField.Set(movementView, "_weaponView", weaponView);

            PlayerBootstrap bootstrap = player.AddComponent<PlayerBootstrap>();
            SceneField.Set(bootstrap, "_movementConfig", ScriptableObject.CreateInstance<PlayerMovementConfig>());
            SceneField.Set(bootstrap, "_movementView", movementView);
            SceneField.Set(bootstrap, "_inputActions", LoadPlayerControls());
            SceneField.Set(bootstrap, "_weaponView", weaponView);

            PlayerCursorAimView aimView = player.AddComponent<PlayerCursorAimView>();
            SceneField.Set(aimView, "_movementView", movementView);
            return player;
        }

        private static InputActionAsset LoadPlayerControls()
        {
            string file = PlayerControlsFile;
            if (!File.Exists(file))
            {
                Debug.LogError($"The player's input actions are missing: {file}");
                return null;
            }

            return InputActionAsset.FromJson(File.ReadAllText(file));
        }

        private static void BuildCrowbarPickup(Vector3 position)
        {
            var pickup = new GameObject("Crowbar Pickup", typeof(CircleCollider2D));
            pickup.transform.position = position;
            CircleCollider2D trigger = pickup.GetComponent<CircleCollider2D>();
            trigger.isTrigger = true;
            trigger.radius = 0.6f;
            Placeholders.AddSprite(pickup, "crowbar", 0.15f, 0.8f, new Color(0.45f, 0.45f, 0.5f, 1f));
            pickup.AddComponent<CrowbarPickup>();
        }

        private static void BuildWoodenBox(string name, Vector3 position, AudioClip hitSound, AudioClip destroySound)
        {
            var box = new GameObject(name, typeof(BoxCollider2D));
            box.transform.position = position;
            box.GetComponent<BoxCollider2D>().size = Vector2.one;
            SpriteRenderer sprite = Placeholders.AddSprite(box, "wooden box", 1f, 1f, Color.white);
            WoodenBoxBootstrap bootstrap = box.AddComponent<WoodenBoxBootstrap>();
            SceneField.Set(bootstrap, "_spriteRenderer", sprite);
            SceneField.Set(bootstrap, "_hitSound", hitSound);
            SceneField.Set(bootstrap, "_destroySound", destroySound);
        }

        // The prefab is assembled under an inactive holder so none of it wakes, saved as an asset,
        // and the scene copy is removed: only the chase ever instantiates it.
        private static GameObject BuildMonsterPrefab()
        {
            var holder = new GameObject("Monster Prefab Template");
            holder.SetActive(false);
            int monsterLayer = LayerMask.NameToLayer("Monster");

            var monster = new GameObject("Monster", typeof(Rigidbody2D), typeof(CapsuleCollider2D));
            monster.transform.SetParent(holder.transform, false);
            monster.layer = monsterLayer;
            Rigidbody2D body = monster.GetComponent<Rigidbody2D>();
            CapsuleCollider2D capsule = monster.GetComponent<CapsuleCollider2D>();
            // A low, crawling creature: it fits under a player standing on the 1-unit ledge.
            capsule.size = new Vector2(1.2f, 0.8f);

            var visual = new GameObject("Monster Sprite");
            visual.transform.SetParent(monster.transform, false);
            visual.layer = monsterLayer;
            SpriteRenderer sprite = Placeholders.AddSprite(visual, "monster", 1.3f, 0.9f, new Color(0.1f, 0.08f, 0.1f, 1f));

            MonsterMovementView view = monster.AddComponent<MonsterMovementView>();
            SceneField.Set(view, "_rigidbody", body);
            SceneField.Set(view, "_collider", capsule);
            SceneField.Set(view, "_spriteRenderer", sprite);

            MonsterBootstrap bootstrap = monster.AddComponent<MonsterBootstrap>();
            SceneField.Set(bootstrap, "_config", ScriptableObject.CreateInstance<MonsterConfig>());
            SceneField.Set(bootstrap, "_view", view);
            SceneField.Set(bootstrap, "_whisperClip", Placeholders.Clip("monster whisper", 1.5f));
            SceneField.Set(bootstrap, "_screechClip", Placeholders.Clip("monster screech", 2f));

            GameObject prefab = PrefabUtility.SaveAsPrefabAsset(monster, MonsterPrefabPath);
            Object.DestroyImmediate(holder);
            return prefab;
        }

        private static void BuildChaseTrigger(Vector3 position, GameObject monsterPrefab)
        {
            var trigger = new GameObject("Monster Chase Trigger", typeof(BoxCollider2D), typeof(AudioSource));
            trigger.transform.position = position;
            BoxCollider2D box = trigger.GetComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1f, 6f);
            MonsterChaseSequence chase = trigger.AddComponent<MonsterChaseSequence>();
            SceneField.Set(chase, "_monsterPrefab", monsterPrefab);
            SceneField.Set(chase, "_whimsicalClip", Placeholders.Clip("whimsical", 8f));
            SceneField.Set(chase, "_chaseClip", Placeholders.Clip("chase", 60f));
        }

        // A platform the player can stand on; the monster passes through its layer.
        private static void BuildLedge(Vector3 position)
        {
            var ledge = new GameObject("Ledge", typeof(BoxCollider2D));
            ledge.layer = LayerMask.NameToLayer("MonsterPassThrough");
            ledge.transform.position = position;
            ledge.GetComponent<BoxCollider2D>().size = new Vector2(2f, 1f);
            Placeholders.AddSprite(ledge, "ledge", 2f, 1f, new Color(0.3f, 0.25f, 0.2f, 1f));
        }

        private static void BuildChoiceGroup(Vector3 position)
        {
            var group = new GameObject("14 - CHOICE 1 - UP IS CORRECT");
            group.transform.position = position;
            var barrier = new GameObject("Low Barrier", typeof(BoxCollider2D));
            barrier.transform.SetParent(group.transform, false);
            barrier.transform.localPosition = new Vector3(0f, 0.4f, 0f);
            barrier.GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.8f);
            Placeholders.AddSprite(barrier, "barrier", 0.4f, 0.8f, new Color(0.3f, 0.25f, 0.2f, 1f));
        }

        private static void BuildTorch(Vector3 position)
        {
            var torch = new GameObject("Torch", typeof(CircleCollider2D));
            torch.transform.position = position;
            CircleCollider2D safeZone = torch.GetComponent<CircleCollider2D>();
            safeZone.isTrigger = true;
            safeZone.radius = 2.5f;
            Placeholders.AddSprite(torch, "torch", 0.2f, 1f, new Color(0.9f, 0.55f, 0.2f, 1f));
            Light2D light = torch.AddComponent<Light2D>();
            light.intensity = 1.2f;
            light.pointLightOuterRadius = 5f;
            ParticleSystem fire = torch.AddComponent<ParticleSystem>();
            TorchBootstrap bootstrap = torch.AddComponent<TorchBootstrap>();
            SceneField.Set(bootstrap, "_safeZoneCollider", safeZone);
            SceneField.Set(bootstrap, "_light", light);
            SceneField.Set(bootstrap, "_fireParticles", fire);
        }

        private static void BuildEndTrigger(Vector3 position)
        {
            var end = new GameObject("End Trigger", typeof(BoxCollider2D));
            end.transform.position = position;
            BoxCollider2D box = end.GetComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1f, 8f);
            EndTriggerBootstrap bootstrap = end.AddComponent<EndTriggerBootstrap>();
            SceneField.Set(bootstrap, "_rainyWindowClip", Placeholders.Clip("rainy window reflections", 180f));
        }

        private static void BuildCamera(Transform player)
        {
            var cameraObject = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener));
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(player.position.x, player.position.y + 1.8f, -10f);
            Camera camera = cameraObject.GetComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 5f;
            camera.backgroundColor = new Color(0.02f, 0.03f, 0.06f, 1f);
            if (Program.CursorCamera)
            {
                SceneField.Set(cameraObject.AddComponent<PlayerCursorCameraFollow>(), "_target", player);
                return;
            }

            VerticalCameraFollow2D follow = cameraObject.AddComponent<VerticalCameraFollow2D>();
            SceneField.Set(follow, "target", player);
        }

        // The controller's audio settings reference is left empty: at Start it takes the running
        // AudioSettingsController.Instance, which is the menu's one when the level is reached from
        // the menu (this scene's own controller then removes itself as a duplicate).
        private static void BuildSettingsOverlay()
        {
            var canvasObject = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            canvasObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            CanvasScaler scaler = canvasObject.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            scaler.matchWidthOrHeight = 0.5f;

            var eventSystem = new GameObject("EventSystem", typeof(EventSystem));
            eventSystem.AddComponent<InputSystemUIInputModule>().AssignDefaultActions();

            var menu = new GameObject("Settings Menu", typeof(RectTransform));
            menu.transform.SetParent(canvasObject.transform, false);
            var menuRect = menu.GetComponent<RectTransform>();
            menuRect.anchorMin = Vector2.zero;
            menuRect.anchorMax = Vector2.one;
            menuRect.offsetMin = Vector2.zero;
            menuRect.offsetMax = Vector2.zero;
            SettingsMenuController controller = menu.AddComponent<SettingsMenuController>();

            GameObject panelPrefab = Resources.Load<GameObject>("AudioSettingsPanel");
            if (panelPrefab == null)
            {
                Debug.LogError("The settings panel prefab is missing; run Tools/Jam Project/Settings System Generator first.");
                return;
            }

            GameObject panel = Object.Instantiate(panelPrefab, menu.transform, false);
            panel.name = "Settings Panel";
            SceneField.Set(controller, "_settingsPanel", panel);
            SceneField.Set(controller, "_settingsView", panel.GetComponent<SettingsMenuView>());
        }
    }
}
