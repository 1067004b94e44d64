/*
 * Gives each subclass type one component instance, held in a static field per closed generic type.
 * Instance first searches the loaded scenes for an existing component, and if there is none it
 * creates a GameObject named after the type and adds one. It then calls Awake so setup has run
 * before the caller uses the instance. Destroying the instance clears the field, so the next read
 * finds or builds a new one.
 */
namespace ValroBex.Foundation
{
    using UnityEngine;

    public abstract class AutoMonoSingleton<T> : BaseMonoBehaviour, ISingleton where T : AutoMonoSingleton<T>
    {
        [SerializeField] private bool _isPersistantThroughScenes;
        
        private static T s_instance;

        protected AutoMonoSingleton() { }

        public bool IsPersistentThroughScenes
        {
            get => _isPersistantThroughScenes;
            set => _isPersistantThroughScenes = value;
        }

        public static T Instance
        {
            get
            {
                if (!s_instance)
                {
                    s_instance = (T)FindObjectOfType(typeof(T));
                    
                    if (!s_instance)
                    {
                        var gameObject = new GameObject(typeof(T).Name);
                        s_instance = gameObject.AddComponent<T>();
                    }

                    // Awake returns early after its first run, so when Unity also sends Awake,
                    // AwakeComponent still runs only once.
                    s_instance.Awake();
                }
                
                return s_instance;
            }
        }

        protected override void AwakeComponent()
        {
            base.AwakeComponent();

            if (IsPersistentThroughScenes)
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
