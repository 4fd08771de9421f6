// Stand-in for the outside LookAtIK component, written from its caller: it holds the solver's
// weight and target. IK solving is not rebuilt, as the game keeps the weight at 0.
using UnityEngine;

namespace RootMotion.FinalIK
{
	public class LookAtIK : MonoBehaviour
	{
		public LookAtSolver solver = new LookAtSolver();
	}

	public class LookAtSolver
	{
		public float IKPositionWeight;
		public Transform target;
	}
}
