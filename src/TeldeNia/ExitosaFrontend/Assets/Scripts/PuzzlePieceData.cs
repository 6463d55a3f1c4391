/*
 * Plain data holder for a puzzle piece's starting 2D position, 3D rotation and integer id, all
 * still settable after construction.
 */
using UnityEngine;

public class PuzzlePieceData  {
	private Vector2 _initialPosition;
	private Vector3 _initialRotation;
	private int _instanceID;
	
	
	public PuzzlePieceData (Vector2 position, Vector3 rotation, int id){
		_initialPosition = position;
		_initialRotation = rotation;
		_instanceID = id;
	}
	public Vector2 InitialPosition
	{
		get{return _initialPosition;}
		set{_initialPosition = value;}
	}
	public Vector3 InitialRotation
	{
		get{return _initialRotation;}
		set{_initialRotation = value;}
	}
	public int PieceID
	{
		get{return _instanceID;}
		set{_instanceID = value;}
	}
	

}
