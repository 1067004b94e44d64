/*
 * Turns this object every frame to face the main camera, which is looked up once at Start.
 */
using UnityEngine;

namespace ValroBex.Foundation
{
    public class LookAtCamera : BaseMonoBehaviour
    {
        private Camera _mainCamera;
        
        protected override void StartComponent()
        {
            base.StartComponent();

            _mainCamera = Camera.main;
        }

        protected void Update()
        {
            this.transform.LookAt(_mainCamera.transform.position);
        }
    }
}
