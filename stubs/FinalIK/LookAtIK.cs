// Stand-in for Final IK's LookAtIK (RootMotion.FinalIK): the look-at solver component; the stand-in keeps the
// solver's weight (no skeleton is posed).
namespace RootMotion.FinalIK
{
    public class LookAtIK : UnityEngine.MonoBehaviour
    {
        public IKSolverLookAt solver = new IKSolverLookAt();
    }

    [System.Serializable]
    public class IKSolverLookAt
    {
        public float IKPositionWeight = 1f;
    }
}
