using HedgehogTeam.EasyTouch;
using Jalnetro.AR;
using Jalnetro.Characters;
using Jalnetro.Resources;
using Kudan.AR;
using RenreVan;
using UnityEngine;
using CharacterController = Jalnetro.AR.CharacterController;

namespace Example
{
    /// <summary>
    /// The AR scenes. Each has "ARCamera" (tagged MainCamera, at the origin, 30° down) and "EasyTouch"; the floor
    /// lies 1.5 below the camera (the Kudan stand-in's floor), a box 20 wide.
    /// "ar": the camera holds KudanTracker, KudanAdapter and the background quad "Background"; the floor "Floor";
    /// "MarkerlessDriver" (MarkerlessTransformDriver) holds "CharacterController" (the user is created under it; its
    /// centre has a box collider to drag by) and "ARRoot" (holding "MyCharacter", the ScenarioPlayer's character);
    /// "CharacterSpawner" (both templates), "ScenarioPlayer", "LensHome", the resource objects, and the scenarios
    /// "ar_scenario_wave" and "ar_scenario_jump" (with sound) that the game's other code would have loaded for
    /// ARPlay. No "DoubleScenarioPlayer": double AR destroys the user that the AR adapters follow, so it runs in
    /// "slam". "ar-debug": the same with ARDebugAdapter on the camera instead of Kudan.
    /// "renrevan": KudanTracker on the camera, the floor "Target", "markless" (MarkerlessTransformDriver) holding
    /// "RotateParent" (box collider, the model "Model" in it), the hint "TapHint", "UI" (MYUIController) and
    /// "ModelController".
    /// "slam": the detected plane "Plane", "SlamHome" > "RotateHome" > "ScaleHome" > "SlamCharacter" (female,
    /// AssembleJalnetroSlamCharacter, a box collider standing on the anchor), "SlmARManager", the players as in
    /// "ar" (ScenarioPlayer with the SLAM character) and "DoubleScenarioPlayer" (double AR under "ScaleHome"; its
    /// double character prefab: AssembleDoubleCharacter with "L_Character", "R_Character" and the self and other
    /// characters of each sex): there no AR adapter needs the user that WillStartDoubleAR destroys.
    /// </summary>
    public static class ARScenes
    {
        [Scene("ar")]
        private static void Kudan()
        {
            Build(false);
        }

        [Scene("ar-debug")]
        private static void KudanDebug()
        {
            Build(true);
        }

        public static void Build(bool debug)
        {
            DownloadScenes.AssetObjects();
            GameObject camera = Camera();
            GameObject background = Art.Child(camera.transform, "Background");
            background.AddComponent<MeshFilter>().mesh = Art.Mesh("quad");
            BoxCollider floor = Floor("Floor");

            var driver = new GameObject("MarkerlessDriver");
            driver.transform.position = new Vector3(0, -1.5f, 2.6f);
            MarkerlessTransformDriver transDriver = driver.AddComponent<MarkerlessTransformDriver>();
            if (debug)
            {
                camera.AddComponent<ARDebugAdapter>();
            }
            else
            {
                camera.AddComponent<KudanTracker>();
                KudanAdapter adapter = camera.AddComponent<KudanAdapter>();
                adapter.transDriver = transDriver;
                Art.Set(adapter, "cameraBG", background.transform);
                Art.Set(adapter, "plane", floor);
            }

            new GameObject("EasyTouch").AddComponent<EasyTouch>();
            Characters.Spawner(Avatar(Sex.male, "MaleTemplate"), Avatar(Sex.female, "FemaleTemplate"));
            Art.Child(driver.transform, "CharacterController").AddComponent<CharacterController>();

            GameObject root = Art.Child(driver.transform, "ARRoot");
            Character mine = Characters.Template(Sex.female);
            mine.name = "MyCharacter";
            mine.transform.SetParent(root.transform, false);
            Players(mine, null);
            ARBundles.Scenario("ar_scenario_wave", 2f, true);
            ARBundles.Scenario("ar_scenario_jump", 1f, true);
        }

        [Scene("renrevan")]
        private static void RenreVan()
        {
            KudanTracker tracker = Camera().AddComponent<KudanTracker>();
            GameObject target = Floor("Target").gameObject;
            var markless = new GameObject("markless");
            markless.AddComponent<MarkerlessTransformDriver>();
            markless.transform.position = new Vector3(0, -1.5f, 2f);
            GameObject rotateParent = Art.Child(markless.transform, "RotateParent");
            BoxCollider box = rotateParent.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 0.5f, 0);
            box.size = new Vector3(0.4f, 1f, 0.4f);
            Art.Child(rotateParent.transform, "Model").AddComponent<MeshFilter>().mesh = Art.Mesh("model");
            GameObject tap = new GameObject("TapHint");
            tap.SetActive(false);
            new GameObject("EasyTouch").AddComponent<EasyTouch>();

            MYUIController ui = new GameObject("UI").AddComponent<MYUIController>();
            ui._kudanTracker = tracker;
            ui._markerlessTracking = markless.AddComponent<TrackingMethodMarkerless>();
            ui.tap = tap;
            ui.rotateParent = rotateParent;
            ModelController model = new GameObject("ModelController").AddComponent<ModelController>();
            model._kudanTracker = tracker;
            model.markless = markless;
            model.rotateParent = rotateParent;
            model.Plane = target;
        }

        [Scene("slam")]
        private static void Slam()
        {
            Camera();
            GameObject plane = Floor("Plane").gameObject;
            var home = new GameObject("SlamHome");
            home.transform.position = new Vector3(0, -1.49f, 3f);
            GameObject rotate = Art.Child(home.transform, "RotateHome");
            GameObject scale = Art.Child(rotate.transform, "ScaleHome");
            Character character = Characters.Template(Sex.female);
            character.name = "SlamCharacter";
            character.transform.SetParent(scale.transform, false);
            AssembleJalnetroSlamCharacter assemble = character.gameObject.AddComponent<AssembleJalnetroSlamCharacter>();
            assemble._Character = character;
            assemble.MysSex = Sex.female;
            // Scaled 50 by the character: a box 1 wide and 2 high standing on the anchor.
            BoxCollider box = character.gameObject.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 0.02f, 0);
            box.size = new Vector3(0.02f, 0.04f, 0.02f);

            SlmARManager manager = new GameObject("SlmARManager").AddComponent<SlmARManager>();
            manager.Plane = plane;
            manager.targetSlamHome = home;
            manager.targetRotateHome = rotate;
            manager.targetScaleHome = scale;
            Players(character, scale);
        }

        /// <summary>
        /// "ScenarioPlayer" (playing with mine), "LensHome" and, given a root, "DoubleScenarioPlayer" (playing under it).
        /// </summary>
        private static void Players(Character mine, GameObject doubleRoot)
        {
            new GameObject("ScenarioPlayer").AddComponent<ScenarioPlayer>().MyCharacter = mine;
            if (doubleRoot != null)
            {
                DoubleScenarioPlayer doublePlayer = new GameObject("DoubleScenarioPlayer").AddComponent<DoubleScenarioPlayer>();
                doublePlayer.arRootObj = doubleRoot;
                doublePlayer.doubleCharacterPre = Art.Prefab(PackageScenes.DoubleCharacter().gameObject);
            }
            new GameObject("LensHome").AddComponent<LensHome>();
        }

        private static GameObject Camera()
        {
            var camera = new GameObject("ARCamera") { tag = "MainCamera" };
            camera.transform.rotation = Quaternion.Euler(30, 0, 0);
            camera.AddComponent<UnityEngine.Camera>();
            return camera;
        }

        private static BoxCollider Floor(string name)
        {
            var floor = new GameObject(name);
            floor.transform.position = new Vector3(0, -1.5f, 0);
            floor.transform.localScale = new Vector3(20, 0.02f, 20);
            return floor.AddComponent<BoxCollider>();
        }

        /// <summary>A character template whose centre has a box collider (the drag starts on it).</summary>
        private static GameObject Avatar(Sex sex, string name)
        {
            Character character = Characters.Template(sex);
            character.name = name;
            character.characterCenter.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 2f, 0.5f);
            return character.gameObject;
        }
    }
}
