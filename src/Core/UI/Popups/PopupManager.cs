/*
 * Hands out popups by name. The name is looked up in the serialized mapper to find a prefab, which
 * is instantiated under this manager the first time and cached by prefab, so later calls return
 * the same instance. The generic overload fetches the typed component, resets its alpha and fades
 * it in unless asked to stay hidden, and the named accessors fix the name and type for each popup.
 */
using Sirenix.OdinInspector;

using System.Collections.Generic;

using UnityEngine;

namespace ValroBex.Core.UI.Popups
{
    public class PopupManager : MonoSingleton<PopupManager>
    {
        #region Serialized Fields

        [SerializeField]
        private PopupMapper _popupMapper;

        #endregion

        #region Public Methods

        public GameObject GetPopup(string popupName)
        {
            bool isGetPopupSuccessfull = _popupMapper.PopupDictionary.TryGetValue(popupName, out GameObject popupPrefab);

            if (!isGetPopupSuccessfull)
            {
                // An unmapped name throws instead of returning null.
                throw new System.NullReferenceException($"There is no popup named {popupName}");
            }

            // The cache is keyed by prefab, not by name, so two names mapped to one prefab share a
            // single instance.
            if (!_instantiatedPopups.ContainsKey(popupPrefab))
            {
                GameObject popup = Instantiate(popupPrefab, gameObject.transform);
                _instantiatedPopups.Add(popupPrefab, popup);
            }

            return _instantiatedPopups[popupPrefab];
        }
        
        public T GetPopup<T>(string popupName, bool hidden = false) where T : Popup
        {
            GameObject popupObject = GetPopup(popupName);

            T popup = popupObject.GetComponent<T>();

            // Alpha is set to 0 on every call, so passing hidden as true leaves even an already
            // visible popup invisible.
            popup.Alpha = 0f;

            if (!hidden)
            {
                popup.FadeInAnimation(0.2f);
            }

            return popup;
        }


        public MicrophonePermissionPopup GetMicrophonePermissionPopup(bool hidden = false)
        {
            return GetPopup<MicrophonePermissionPopup>("MicrophonePermission", hidden);
        }

        public CameraPermissionPopup GetCameraPermissionPopup(bool hidden = false)
        {
            return GetPopup<CameraPermissionPopup>("CameraPermission", hidden);
        }
        
        public ConnectionLostPopup GetConnectionLostPopup(bool hidden = false)
        {
            return GetPopup<ConnectionLostPopup>("ConnectionLostPopup", hidden);
        }
        
        public ConnectionLostPopup GetConnectionLostPopupNewLayout(bool hidden = false)
        {
            return GetPopup<ConnectionLostPopup>("ConnectionLostPopupNewLayout", hidden);
        }

        #endregion

        #region Private Fields

        private Dictionary<GameObject, GameObject> _instantiatedPopups = new Dictionary<GameObject, GameObject>();

        #endregion
    }
}
