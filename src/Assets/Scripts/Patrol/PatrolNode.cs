/*
 * Node in a linked patrol path, with its transform and neighbours.
 */
using UnityEngine;

public class PatrolNode : MonoBehaviour
{
	public Transform node;
	public PatrolNode prev;
	public PatrolNode next;
}
