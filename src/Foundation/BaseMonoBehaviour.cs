/*
 * Routes Unity's Awake, Start and OnDestroy messages into the overridable AwakeComponent,
 * StartComponent and DestroyComponent hooks. A flag makes Awake run its setup at most once per
 * component. The child lookup helpers call Awake on each component they find, so a parent can set
 * up its children before Unity does.
 */
namespace  ValroBex.Foundation
{
    using System.Collections.Generic;
    using System.Linq;
    using Sirenix.OdinInspector;
    
    public abstract class BaseMonoBehaviour : SerializedMonoBehaviour
    {
        /// <summary>
        /// Set on the first Awake call, whether it comes from Unity or from a helper here; later
        /// calls return without running AwakeComponent again.
        /// </summary>
        protected bool _isAwaken;
        
        protected BaseMonoBehaviour() { }

        protected void Awake()
        {
            if (_isAwaken)
            {
                return;
            }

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

        protected virtual void AwakeComponent() { }
        protected virtual void StartComponent() { }
        protected virtual void DestroyComponent() { }

        public List<T> GetComponentsInChildrenAndAwake<T>() where T : BaseMonoBehaviour
        {
            var components = GetComponentsInChildren<T>().ToList();
            
            components.ForEach(component =>
            {
                component.Awake();
            });

            return components;
        }

        public T GetComponentInChildrenAndAwake<T>() where T : BaseMonoBehaviour
        {
            var component = GetComponentInChildren<T>();

            component?.Awake();

            return component;
        }
    }
}
