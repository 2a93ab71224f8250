/*
 * A Unity component that exposes a static move method with an empty body.
 */
using UnityEngine;

public class A : MonoBehaviour {
	public static void move()
	{
	}
}
