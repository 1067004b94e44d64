// Stand-in for ootii's NavMeshInputSource (com.ootii.Input): the input source that steers an actor toward a target
// on the nav mesh; here it holds the target and stop distance (no nav mesh in the player stand-in).
using UnityEngine;

namespace com.ootii.Input
{
    public class NavMeshInputSource : MonoBehaviour
    {
        public Transform Target;
        public float StopDistance = 0.5f;
    }
}
