/*
 * Caches its Animator and FoodBase and exposes the animator's HeadDuck value.
 */
using UnityEngine;

namespace Cynevik
{
	[RequireComponent(typeof (Animator))]
	[RequireComponent(typeof (FoodBase))]
	public class EatIceCream : MonoBehaviour
	{
		Animator animator;
		FoodBase foodBase;
		Transform tf;

    public float headDuck => animator.GetFloat(Animations.IceCream.Param_HeadDuck);

    void Awake ()
    {
        animator = GetComponent<Animator>();
        foodBase = GetComponent<FoodBase>();
        tf = transform;
    }

		void Start ()
		{
		}
	}
}
