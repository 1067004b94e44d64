/*
 * Watches the platform's internet reachability and raises OnReachabilityChanged once per change,
 * passing the new value. StartComponent records the state at start so only later transitions are
 * reported, and LateUpdate polls every frame against that recorded state.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using UnityEngine;

namespace ValroBex.Core.Managers
{
    public class NetworkManager : BaseMonoBehaviour
    {
        public bool IsReachable => Application.internetReachability != NetworkReachability.NotReachable;

        private event Action<NetworkReachability> _onReachabilityChanged;

        public event Action<NetworkReachability> OnReachabilityChanged
        {
            add
            {
                // A handler already in the invocation list is not added again, so subscribing the
                // same delegate twice still gives one call per change.
                if (_onReachabilityChanged == null || !_onReachabilityChanged.GetInvocationList().Contains(value))
                {
                    _onReachabilityChanged += value;
                }
            }
            remove => _onReachabilityChanged -= value;
        }

        private NetworkReachability _lastNetworkReachability;

        protected override void StartComponent()
        {
            base.StartComponent();

            _lastNetworkReachability = Application.internetReachability;
        }

        private void LateUpdate()
        {
            NetworkReachability currentNetworkReachability = Application.internetReachability;
            if (_lastNetworkReachability != currentNetworkReachability)
            {
                // After a change the stored value is replaced, so the following frames compare
                // against the new state and a steady state fires nothing.
                _onReachabilityChanged?.Invoke(currentNetworkReachability);
                _lastNetworkReachability = currentNetworkReachability;
            }
        }

        private async Task<double> CheckInternetSpeed()
        {
            using WebClient client = new WebClient();

            DateTime startTime = DateTime.Now;

            byte[] data = await client.DownloadDataTaskAsync("http://google.com");

            DateTime endTime = DateTime.Now;

            double speed = Math.Round((data.Length / 1024) / (endTime - startTime).TotalSeconds, 2);

            return speed;
        }
    }
}
