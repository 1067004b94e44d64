using ValroBex.Core.Permissions.Android;

using System;

using UnityEngine;

namespace ValroBex.Core.Permissions
{
    /// <summary>
    /// PermissionHelper.
    /// </summary>
    public static class PermissionHelper
    {
        #region Public Methods

        /// <summary>
        /// Checks whether the specified permission type is granted.
        /// </summary>
        /// <returns><c>true</c>, if permission granted was ised, <c>false</c> otherwise.</returns>
        /// <param name="permissionType">Permission type.</param>
        public static bool IsPermissionGranted(PermissionType permissionType)
        {
            return s_lazyPermissionImplementation.Value.IsPermissionGranted(permissionType);
        }

        /// <summary>
        /// Checks whether the specified permission type should shows its rational.
        /// </summary>
        /// <returns><c>true</c>, it should, <c>false</c> otherwise.</returns>
        /// <param name="permissionType">Permission type.</param>
        public static bool ShouldShowRational(PermissionType permissionType)
        {
            return s_lazyPermissionImplementation.Value.ShouldShowRational(permissionType);
        }

        /// <summary>
        /// Request a permission type and do the completion callback when it is finished.
        /// </summary>
        /// <param name="permissionType">Permission type.</param>
        /// <param name="completionCallback">Completion callback. Notifies when permission request is done.</param>
        public static void RequestPermission(PermissionType permissionType, Action<bool> completionCallback)
        {
            s_lazyPermissionImplementation.Value.RequestPermission(permissionType, completionCallback);
        }

        /// <summary>
        /// Opens the device settings screens so the user can change permissions.
        /// </summary>
        public static void OpenSettings()
        {
            s_lazyPermissionImplementation.Value.OpenSettings();
        }

        #endregion

        #region Private Fields

        private static Lazy<Permission> s_lazyPermissionImplementation = new Lazy<Permission>(() =>
        {
            Permission permission = null;

#if UNITY_EDITOR
            permission = new Android.AndroidPermission();
#elif UNITY_IOS
            permission = new Android.AndroidPermission();
#elif UNITY_ANDROID
            permission = new Android.AndroidPermission();
#endif

            return permission;
        });

        #endregion
    }
}
