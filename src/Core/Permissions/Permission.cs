using System;
using ValroBex.Foundation;

namespace ValroBex.Core.Permissions
{
    /// <summary>
    /// The device permissions. Platforms override it to ask their host app.
    /// </summary>
    public class Permission
    {
        private const string LOG_PERMISSION_SUBTYPE = "Permission";

        public virtual bool IsPermissionGranted(PermissionType permissionType)
        {
            DebugHelper.Log($"Checking if permission {permissionType} is granted.", LOG_PERMISSION_SUBTYPE);
            return true;
        }

        public virtual bool ShouldShowRational(PermissionType permissionType)
        {
            DebugHelper.Log($"Checking if the rational of permission {permissionType} should be shown.", LOG_PERMISSION_SUBTYPE);
            return true;
        }

        public virtual void RequestPermission(PermissionType permissionType, Action<bool> completionCallback)
        {
            DebugHelper.Log($"Requesting permission {permissionType}.", LOG_PERMISSION_SUBTYPE);
        }

        public virtual void OpenSettings()
        {
            DebugHelper.Log("Opening the permission settings.", LOG_PERMISSION_SUBTYPE);
        }
    }
}
