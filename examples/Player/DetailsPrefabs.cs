// The host's part for object details, built in code as the Unity project holds it: the streaming assets folder where
// ObjectDetails.db ships, the prefabs "UI/ObjectNameLabel" and "UI/HaloController", the scene's top tooltip, and the
// example bundle's car: a SpawnObject with a DetailsManager and the DetailsItems (collider, indicator image) its
// placeholder bundle file lists, dressed with the scene scripts of SceneScripts.
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using Stubs.Servers;
using UnityEngine;
using ValroBex.AR.SceneManager;
using ValroBex.Core.Audio;
using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.Objects;
using ValroBex.SpawnObjects;
using ValroBex.UI;

namespace Player
{
    public static class DetailsPrefabs
    {
        public static void Build(ARLessonSceneManager manager, Transform canvas)
        {
            Application.streamingAssetsPath = Path.GetFullPath(Path.Combine(SourceFolder(), "..", "..", "StreamingAssets"));
            var prefabs = new GameObject("DetailsPrefabs");
            prefabs.SetActive(false);

            var label = Node<ObjectNameLabel>(prefabs.transform, "ObjectNameLabel", Vector3.zero, 0.3f, 0.1f);
            label.gameObject.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            label.TargetLabel = Node<UILabel>(label.transform, "TargetLabel", new Vector3(0, 0.025f, 0), 0.3f, 0.05f);
            label.MotherLabel = Node<UILabel>(label.transform, "MotherLabel", new Vector3(0, -0.025f, 0), 0.3f, 0.05f);
            label.Background = Node<RoundedRectGraphic>(label.transform, "Background", Vector3.zero, 0.3f, 0.1f);
            Resources.Register("UI/ObjectNameLabel", label.gameObject);
            Resources.Register("UI/HaloController", Node<HaloController>(prefabs.transform, "HaloController", Vector3.zero, 0.06f, 0.06f).gameObject);

            var tooltip = LessonScene.Ui<UITooltipView>(canvas, "TopTooltip", 540, 1820, 900, 120);
            tooltip.Background = LessonScene.Ui<UIImage>(tooltip.transform, "Background", 540, 1820, 900, 120);
            tooltip.Label = LessonScene.Ui<UILabel>(tooltip.transform, "Label", 540, 1820, 880, 100);
            tooltip.GetComponent<CanvasGroup>().alpha = 0;
            manager.TooltipView = tooltip;

            var bundle = JObject.Parse(new HttpClient().GetStringAsync(StandInServers.BaseUrl + "/files/objects/car").Result);
            var car = new GameObject((string)bundle["asset"]);
            car.SetActive(false); // built inert, active once it is an asset
            car.AddComponent<Animator>();
            car.AddComponent<SpawnObject>();
            var details = car.AddComponent<DetailsManager>();
            details.AudioSource = car.AddComponent<EAudioSource>();
            details.DetailsItems = bundle["details"].Select(detail =>
            {
                var position = detail["position"].ToObject<float[]>();
                var item = Node<DetailsItem>(car.transform, (string)detail["text"], new Vector3(position[0], position[1], position[2]), 0.08f, 0.08f);
                item.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.08f, 0.08f, 0.08f);
                item.Text = (string)detail["text"];
                item.IndicatorImage = Node<UIImage>(item.transform, "Indicator", Vector3.zero, 0.04f, 0.04f);
                return item;
            }).ToArray();
            SceneScripts.Dress(car);
            AssetBundle.Register((string)bundle["bundle"], car);
            car.SetActive(true);
        }

        private static T Node<T>(Transform parent, string name, Vector3 localPosition, float width, float height) where T : Component
        {
            var gameObject = new GameObject(name);
            gameObject.transform.SetParent(parent, false);
            var rectTransform = gameObject.AddComponent<RectTransform>();
            rectTransform.localPosition = localPosition;
            rectTransform.sizeDelta = new Vector2(width, height);
            return gameObject.AddComponent<T>();
        }

        private static string SourceFolder([CallerFilePath] string file = "") => Path.GetDirectoryName(file);
    }
}
