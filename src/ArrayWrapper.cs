/*
 * Wraps a string array in a class instance, built through Create.
 */
using UnityEngine;

public class ArrayWrapper  {
	public string[] array;

	public ArrayWrapper (){}
	public static ArrayWrapper Create (string[] array ) {
		ArrayWrapper x = new ArrayWrapper();
		x.array = array;
		return x;
	}
}
