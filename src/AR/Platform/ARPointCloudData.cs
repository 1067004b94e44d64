/*
 * Gives point cloud positions their own type, adding nothing to Array<Vector3>.
 */
using ValroBex.Core;
using UnityEngine;

namespace ValroBex.AR.Platform
{
    public class ARPointCloudData : Array<Vector3>
    {
        
    }
}
