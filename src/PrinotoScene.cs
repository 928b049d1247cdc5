/*
 * An empty MonoBehaviour with no members of its own.
 */
using UnityEngine;
using FenbeNia;

public class PrinotoScene : MonoBehaviour {
	
}
