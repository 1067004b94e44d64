using System.IO;
using System.Linq;
using UnityEngine;
using ValroBex.AR.SceneManager;
using ValroBex.Objects;
using ValroBex.SpawnObjects;
using Xunit;

namespace Tests
{
    // The details of the car the example lesson spawns: words from ObjectDetails.db, discovered by the camera's ray.
    public class DetailsTests
    {
        // The example lesson with the assistant placed, once the car and its details manager stand.
        private static DetailsManager SpawnedDetails(out ARLessonSceneManager manager)
        {
            var scene = manager = SceneRun.Open("host-lesson.json");
            SceneRun.PlaceFemale(scene);
            DetailsManager details = null;
            SceneRun.RunUntil(() => (details = Object.FindObjectOfType<DetailsManager>()) && scene.TooltipView.Alpha == 1);
            return details;
        }

        [Fact]
        public void CameraAtAnItemShowsItsDatabaseWordAndCountsItOnce()
        {
            var details = SpawnedDetails(out var manager);
            var plays = 0;
            details.AudioSource.AudioClipDidPlay += clip => plays++;
            var door = details.DetailsItems.Single(item => item.Text == "Door");
            var camera = Camera.main.transform;
            var start = camera.position;

            camera.position = door.transform.position - camera.forward * 0.6f;
            SceneRun.RunUntil(() => plays == 2); // the word, then the success sound
            camera.position = start;
            SceneRun.RunUntil(() => door.GetComponentInChildren<ObjectNameLabel>().transform.localScale == Vector3.zero);
            camera.position = door.transform.position - camera.forward * 0.6f;
            SceneRun.RunUntil(() => plays == 3);
            EngineHost.Run(2);

            var label = door.GetComponentInChildren<ObjectNameLabel>();
            Assert.Equal(("Door", "Tür"), (label.TargetLabel.Text, label.MotherLabel.Text));
            Assert.Equal(3, plays);
            Assert.Equal(new[] { door }, details.DetailsItems.Where(item => item.WasDiscovered));
            Assert.Equal("Entdeckte Teile (1/3)", manager.TooltipView.Label.Text);
        }

        [Fact]
        public void TapOnTheObjectBeforeAnyItemWasSeenPlaysNothing()
        {
            var details = SpawnedDetails(out _);
            var plays = 0;
            details.AudioSource.AudioClipDidPlay += clip => plays++;
            var camera = Camera.main.transform;
            camera.position = details.DetailsItems[0].transform.position - camera.forward * 0.6f + new Vector3(0.5f, 0, 0); // close, looking past it
            SceneRun.RunUntil(() => details.IsInteractable);

            details.OnClickInteractable.Invoke(details);
            EngineHost.Run(1);
            Assert.Equal(0, plays);
        }

        [Fact]
        public void ObjectDetailsDatabaseIsCopiedFromAPlainStreamingAssetsFolder()
        {
            EngineHost.Reset();
            string persistent = Application.persistentDataPath;
            Application.persistentDataPath = Directory.CreateTempSubdirectory("details-db").FullName;
            Application.streamingAssetsPath = Path.Combine(SceneRun.DataFolder(), "..", "..", "StreamingAssets");
            new DBManager().CloseConnection();
            Assert.Equal(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "ObjectDetails.db")),
                File.ReadAllBytes(Path.Combine(AssetBundleHelper.GetARResourcePath(), "ObjectDetails.db")));
            Directory.Delete(Application.persistentDataPath, true);
            Application.persistentDataPath = persistent;
        }
    }
}
