/*
 * Gives each subclass one shared instance per type, created on demand. Instance reuses a live
 * cached object, else finds one in the scene, else builds a GameObject named after T to host a new
 * one, then calls its Awake. AwakeComponent can keep it across scene loads, and DestroyComponent
 * clears the cache so the next access searches again.
 */
using UnityEngine;

public abstract class AutoMonoSingleton<T> : ValroBex.Core.BaseMonoBehaviour, ISingleton where T : AutoMonoSingleton<T>
{
    [SerializeField]
    private bool _isPersistantThroughScenes;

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
            // Unity's bool check treats a destroyed component as missing, so a stale reference
            // also triggers the search.
            if (!s_instance)
            {
                s_instance = FindObjectOfType(typeof(T)) as T;
                if (!s_instance)
                {
                    GameObject instanceGameObject = new GameObject(typeof(T).Name);
                    s_instance = instanceGameObject.AddComponent<T>();
                }

                s_instance.Awake();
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
