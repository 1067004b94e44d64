/*
 * Base for singletons whose component must already be in a scene. Instance searches the scene for
 * a T on first access and caches it; if none exists it logs an error and throws
 * NullReferenceException instead of creating one. AwakeComponent can keep the object across scene
 * loads, and DestroyComponent clears the cache so a later access searches again.
 */
using System;
using Sirenix.OdinInspector;
using ValroBex.Foundation;

namespace ValroBex.Core
{
    /// <summary>
    /// It doesn't destroy previous instances automatically, the component has to be on the scene.
    /// </summary>
    public abstract class MonoSingleton<T> : BaseMonoBehaviour, ISingleton where T : BaseMonoBehaviour
    {
        [ShowInInspector] private bool _isPersistantThroughScenes = false;

        public bool IsPersistantThroughScenes
        {
            get { return _isPersistantThroughScenes; }
            set { _isPersistantThroughScenes = value; }
        }

        private static T s_instance;

        public static T Instance
        {
            get
            {
                // Unity's overloaded bool check treats a destroyed object as missing, so the cache
                // is refreshed after scene changes.
                if (!s_instance)
                {
                    T foundInstance = FindObjectOfType(typeof(T)) as T;

                    if (foundInstance == null)
                    {
                        DebugHelper.LogError(typeof(T), $"An instance of {typeof(T)} is needed in the scene.");
                        throw new NullReferenceException();
                    }

                    s_instance = foundInstance;
                }

                return s_instance;
            }
        }

        protected override void AwakeComponent()
        {
            base.AwakeComponent();
            if (IsPersistantThroughScenes)
            {
                DontDestroyOnLoad(this);
            }
        }

        protected override void DestroyComponent()
        {
            base.DestroyComponent();
            s_instance = null;
        }
    }
}
