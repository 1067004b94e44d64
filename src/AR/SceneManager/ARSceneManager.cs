/*
 * Extends the generic scene manager for AR scenes. On wake it looks up the scene's AR input
 * module. When the app pauses or resumes to or from the background, it pauses or resumes the
 * shared AR session after the base handling runs.
 */
using ValroBex.AR.Platform;
using ValroBex.Core;
using ValroBex.Core.Audio;
using ValroBex.Core.InputSystem.InputModule;
using ValroBex.Core.SceneManager;
using ValroBex.InputSystem.InputModule.AR;
using UnityEngine;
using Debug = System.Diagnostics.Debug;
using ValroBex.Foundation;

namespace ValroBex.AR.SceneManager
{
    public class ARSceneManager<T> : AbstractSceneManager<T> where T : ARSceneManager<T>
    {
        public ARInputModule InputModule;

        protected override void AwakeComponent()
        {
            base.AwakeComponent();
            // Takes the first active ARInputModule found and stays null if the scene has none.
            InputModule = FindObjectOfType<ARInputModule>();
        }

        protected override void OnPause(bool isBackground)
        {
            base.OnPause(isBackground);

            DebugHelper.Log($"On pause {isBackground}");
            if (isBackground)
            {
                MonoSingleton<ARSessionManager>.Instance?.ARSession?.PauseSession();
            }

        }

        protected override void OnResume(bool isBackground)
        {
            base.OnResume(isBackground);

            DebugHelper.Log($"On resume {isBackground}");
            if (isBackground)
            {
                MonoSingleton<ARSessionManager>.Instance?.ARSession?.ResumeSession();
            }

        }
    }
}
