/*
 * Provides a world-space label with a target-language line, a mother-language line and a rounded
 * background, alongside a small struct pairing a name with its phonetic form. Each frame it
 * compares the camera distance with the distance captured at Start. When enabled, it shrinks the
 * label toward MinScale and lowers it by up to YDelta as the camera approaches. The scale or
 * height in place when UpdateScale or UpdateYPosition is turned on becomes the far-end value.
 */
using ValroBex.Core.InputSystem.Components.UI;
using ValroBex.InputSystem.Components.WorldObjects.AR;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ValroBex.SpawnObjects
{
    public struct ObjectName
    {
        public string TargetName;
        public string PhoneticName;

        public ObjectName(string targetName, string phoneticName)
        {
            TargetName = targetName;
            PhoneticName = phoneticName;
        }
    }

    public class ObjectNameLabel : ARSceneObject
    {
        public Vector3 MinScale = new Vector3(0.25f, 0.25f, 0.25f);
        public float YDelta = 0.1f;
        public UILabel TargetLabel;
        public UILabel MotherLabel;
        public RoundedRectGraphic Background;

        public float MinDistanceToCamera = 0;

        private float _initialDistance;
        private float _initialPositionOnY;

        private bool _updateScale;
        private bool _updatePosition;
        private bool _isAlwaysOnTop = true;
        private bool _isMotherActive;

        private Vector3 _initialScale;
        private Material _alwaysOnTopMaterial;

        public bool UpdateYPosition
        {
            get => _updatePosition;
            set
            {
                if (value)
                {
                    _initialPositionOnY = transform.localPosition.y;
                }
                _updatePosition = value;
            }
        }

        public bool UpdateScale
        {
            get => _updateScale;
            set
            {
                if (value)
                {
                    _initialScale = transform.localScale;
                }
                _updateScale = value;
            }
        }

        public bool IsAlwaysOnTop
        {
            get
            {
                return _isAlwaysOnTop;
            }

            set
            {
                // Turning off saves the target label's material only if it was on, so repeated off
                // calls do not overwrite it with null. Turning on restores that material to all
                // three graphics.
                if (!value)
                {
                    if (_isAlwaysOnTop)
                    {
                        _alwaysOnTopMaterial = TargetLabel.Material;
                    }
                    TargetLabel.Material = null;
                    MotherLabel.Material = null;
                    Background.material = null;
                }
                else
                {
                    TargetLabel.Material = _alwaysOnTopMaterial;
                    MotherLabel.Material = _alwaysOnTopMaterial;
                    Background.material = _alwaysOnTopMaterial;
                }

                _isAlwaysOnTop = value;
            }
        }

        public bool IsMotherActive
        {
            get => _isMotherActive;

            set
            {
                MotherLabel.gameObject.SetActive(value);
                _isMotherActive = value;
            }
        }

        private void Awake()
        {
            // Replaces any assigned TargetLabel with the first UILabel found in the children.
            TargetLabel = GetComponentInChildren<UILabel>();
        }

        private void Start()
        {
            // The distance at Start is the far end of the range, so a fraction of 1 maps to it.
            _initialDistance = Vector3.Distance(Camera.main.transform.position, Transform.position);
        }

        private void Update()
        {
            var distance = Vector3.Distance(Camera.main.transform.position, Transform.position);
            // With MinDistanceToCamera 0, initial distance 2 and current distance 1, the fraction
            // is 0.5. Scale is then halfway between MinScale and the initial scale, and height is
            // YDelta/2 below the start.
            var distanceFraction = (distance - MinDistanceToCamera) / (_initialDistance - MinDistanceToCamera);

            // Outside 0..1, whether farther than at Start or closer than the minimum, the last
            // scale and height stay unchanged.
            if ( distanceFraction > 0 && distanceFraction < 1)
            {
                if (UpdateScale)
                {
                    transform.localScale = (_initialScale - MinScale) * distanceFraction + MinScale;
                }

                if (UpdateYPosition)
                {
                    transform.localPosition = new Vector3(transform.localPosition.x, _initialPositionOnY + YDelta * distanceFraction - YDelta, transform.localPosition.z);
                }
            }
        }
    }
}
