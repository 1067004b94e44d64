using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;

namespace ValroBex.Core
{
    /// <summary>
    /// Class that encapsulates basic <see cref="MonoBehaviour"/> functionalities, and handles MonoBehaviour methods Awake, Start and OnDestroy.
    /// Subclasses must override methods <see cref="AwakeComponent"/> <see cref="StartComponent"/> and <see cref="DestroyComponent"/> instead of
    /// the ones of MonoBehaviour, since the the methods inside children are not instance methods and get overriden if you use 'Awake' or 'Destroy'.
    /// </summary>
    public abstract class BaseMonoBehaviour : SerializedMonoBehaviour
    {
        protected bool _isAwaken = false;

        protected void Awake()
        {
            if (_isAwaken)
                return;

            _isAwaken = true;
            AwakeComponent();
        }

        protected void Start()
        {
            StartComponent();
        }

        protected void OnDestroy()
        {
            DestroyComponent();
        }

        protected virtual void AwakeComponent()
        { }

        protected virtual void StartComponent()
        { }

        protected virtual void DestroyComponent()
        { }

        [NotNull]
        public List<T> GetComponentsInChildrenAndAwake<T>() where T : AbstractSceneObject
        {
            var components = GetComponentsInChildren<T>().ToList();

            // GetComponentInChildren returns itself as well when it is of the type, so we remove it from the list.
            components.Remove(this as T);
            components.ForEach(component => component.Awake());

            return components;
        }

        [CanBeNull]
        public T GetComponentInChildrenAndAwake<T>() where T : AbstractSceneObject
        {
            var component = GetComponentInChildren<T>();
            component?.Awake();

            return component;
        }
    }
}
