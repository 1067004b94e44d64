/*
 * Watches Unity's internet reachability through shared static state. StartChecking makes a
 * one-second, auto-reset System.Timers.Timer, whose Elapsed handler hops to the main thread and
 * compares the current ConnectionType with the last one seen. IsConnected is updated and
 * OnConnectionLost or OnConnectionEstablished is raised only when the type changes. StopChecking
 * disables and drops the timer, and StartChecking calls it first when a timer already exists.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using ValroBex.Foundation;

namespace ValroBex.Core.Networking
{
    public static class ConnectionChecker
    {
        public static Action OnConnectionLost;
        public static Action OnConnectionEstablished;

        private static bool _isStarted;
        
        private static List<Action> _connectionEstablisedListeners;

        /// <summary>
        /// Starts true and is written by the main-thread checks.
        /// </summary>
        public static bool IsConnected = true;

        private static ConnectionType _lasConnectionType;
        private static ConnectionType _currentConnectionType;
        
        private static Timer _timer;

        /// <summary>
        /// Creates a timer only if none exists, without setting _isStarted. Because IsConnected is
        /// set true just before, the background body returns at once unless another thread clears
        /// the flag first.
        /// </summary>
        public static async System.Threading.Tasks.Task CheckConnectionTask()
        {
            if (_timer == null)
            {
                _timer = new Timer(1000);
                _timer.AutoReset = true;
                _timer.Elapsed += CheckConnection;
                _timer.Enabled = true;
            }

            IsConnected = true;
            // Seeding the last type as Wifi means a start on mobile data raises
            // OnConnectionEstablished on the first tick.
            _lasConnectionType = ConnectionType.Wifi;
            await System.Threading.Tasks.Task.Run(() =>
            {
                if (!IsConnected)
                {
                    while (true)
                    {
                        if (IsConnected)
                        {
                            if (!_isStarted)
                            {
                                _timer.Enabled = false;
                                _timer = null;
                            }

                            break;
                        }
                    }
                }
            });
        }

        public static void StartChecking()
        {
            DebugHelper.Log("Net: ConnectionChecker has started");
            
            if (_timer != null)
            {
                StopChecking();
            }

            _isStarted = true;

            _timer = new Timer(1000);
            _timer.AutoReset = true;
            _lasConnectionType = ConnectionType.Wifi;
            _timer.Elapsed += CheckConnection;
            // The first check runs on the main thread and the timer is enabled only after it.
            // Starting offline raises OnConnectionLost at once, since the seeded Wifi would
            // otherwise show that only after the first tick.
            U3D.Threading.Tasks.Task.RunInMainThread(() =>
            {
                if (GetConnectionType() == ConnectionType.NotReacheable)
                {
                    IsConnected = false;
                    OnConnectionLost?.Invoke();
                }

                _timer.Enabled = true;
            });
        }

        public static void StopChecking()
        {
            _isStarted = false;
            
            if (_timer != null)
            {
                DebugHelper.Log("Net: ConnectionChecker stop");

                _timer.Enabled = false;
                _timer = null;
            }
        }

        /// <summary>
        /// Maps reachability: local area network becomes Wifi, carrier data becomes Mobilenet,
        /// anything else becomes NotReacheable.
        /// </summary>
        public static ConnectionType GetConnectionType()
        {
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                return ConnectionType.Wifi;
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                return ConnectionType.Mobilenet;
            }
            else
            {
                return ConnectionType.NotReacheable;
            }
        }

        /// <summary>
        /// Elapsed fires on a pool thread, so reachability is read and events are raised on the
        /// main thread. Example: last Wifi, now Mobilenet sets IsConnected true and raises
        /// OnConnectionEstablished, though no loss came first.
        /// </summary>
        private static void CheckConnection(System.Object source, ElapsedEventArgs e)
        {
            U3D.Threading.Tasks.Task.RunInMainThread(() =>
            {
                _currentConnectionType = GetConnectionType();
                if (_lasConnectionType != _currentConnectionType)
                {
                    _lasConnectionType = _currentConnectionType;

                    if(_lasConnectionType == ConnectionType.NotReacheable)
                    {
                        IsConnected = false;
                        OnConnectionLost?.Invoke();
                    }
                    else
                    {
                        IsConnected = true;
                        OnConnectionEstablished?.Invoke();
                    }
                }
            });
        }
    }
}
