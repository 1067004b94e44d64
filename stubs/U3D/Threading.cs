// Stand-in for U3D Threading (U3D.Threading, U3D.Threading.Tasks): the dispatcher onto Unity's main thread, here the
// engine stand-in's main thread (EngineHost.Post runs the action inside the next frame).
using System;
using UnityEngine;

namespace U3D.Threading
{
    public static class Dispatcher
    {
        public static void Initialize() { }
    }
}

namespace U3D.Threading.Tasks
{
    public class Task
    {
        public static void RunInMainThread(Action action) => EngineHost.Post(action);
    }
}
