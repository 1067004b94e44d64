/*
 * Delegates runtime permission checks and requests to a Java PermissionManager, which is built
 * with the current activity and a callback proxy. The manager is created lazily on first use.
 * Results of requestPermission come back through the proxy made in the constructor. PermissionType
 * values cross to Java as their int values, and each override runs its base method first.
 */
using ValroBex.Core.Android.Helpers;
using System;
using U3D.Threading.Tasks;
using UnityEngine;
using ValroBex.Foundation;

namespace ValroBex.Core.Permissions.Android
{
    public sealed class AndroidPermission : Permission
    {
        private const string PERMISSION_CLASS_NAME = "com.valrobex.permissions.PermissionManager";
        private const string CALLBACK_CLASS_NAME = "com.valrobex.permissions.PermissionManager$PermissionCallback";

        
        
        /// <summary>
        /// Built on first access of _androidPermissionClass, so no Java manager exists until a
        /// permission method runs.
        /// </summary>
        private Lazy<AndroidJavaObject> _lazyAndroidJavaObject;

        
        private AndroidPermissionProxy _androidPermissionProxy;

        public AndroidPermission()
        {
            _androidPermissionProxy = new AndroidPermissionProxy();
            _lazyAndroidJavaObject = new Lazy<AndroidJavaObject>(() =>
            {
                return new AndroidJavaObject(PERMISSION_CLASS_NAME, AndroidHelper.GetCurrentActivity(), _androidPermissionProxy);
            });
        }
        
        private AndroidJavaObject _androidPermissionClass
        {
            get => _lazyAndroidJavaObject.Value;
        }
        
        public override bool IsPermissionGranted(PermissionType permissionType)
        {
            bool isGranted = base.IsPermissionGranted(permissionType);
            // Reading the property for the log message forces the lazy creation of the Java
            // manager.
            DebugHelper.Log(string.Format("Current activity: {0}", _androidPermissionClass), "Permission");
            isGranted = _androidPermissionClass.Call<bool>("isPermissionGranted", (int)permissionType);
            
            return isGranted;
        }

        public override bool ShouldShowRational(PermissionType permissionType)
        {
            bool shouldShowRational = base.ShouldShowRational(permissionType);
            shouldShowRational = _androidPermissionClass.Call<bool>("shouldShowRational", (int)permissionType);
            
            return shouldShowRational;
        }

        public override void RequestPermission(PermissionType permissionType, Action<bool> completionCallback)
        {
            base.RequestPermission(permissionType, completionCallback);
            // Only one callback is held, so a second request made before the first answers
            // replaces it, and both results then reach the latest callback.
            _androidPermissionProxy.OnComplete = completionCallback;
            _androidPermissionClass.Call("requestPermission", (int)permissionType);
        }

        public override void OpenSettings()
        {
            base.OpenSettings();
            _androidPermissionClass.Call("openSettings");
        }
        
        private class AndroidPermissionProxy : AndroidJavaProxy
        {
            /// <summary>
            /// Assigned by RequestPermission; while it is still null, a result arriving from Java
            /// is dropped.
            /// </summary>
            public Action<bool> OnComplete;
            
            public AndroidPermissionProxy() : base(CALLBACK_CLASS_NAME)
            {
            }
            
            /// <summary>
            /// Java calls this through the proxy's interface. The result is handed to
            /// Task.RunInMainThread, so the C# callback runs there rather than on the calling Java
            /// thread.
            /// </summary>
            public void onComplete(bool isGranted)
            {
                Task.RunInMainThread(() => 
                {
                    OnComplete?.Invoke(isGranted);
                });
            }
        }
    }
}
