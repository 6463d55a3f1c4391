/*
 * Carries the player along a list of waypoints once the player touches this trigger. The player's
 * parent object is moved onto the platform and its controller locked, then Update steps the
 * platform from point to point. At the last point the player is released and the platform jumps
 * back to the first point, ready for another ride.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovingPlatform : MonoBehaviour {

    /// <summary>
    /// Distance in world units at which the platform counts as having reached a point.
    /// </summary>
    private const float _UMBRAL = 0.1f;

    [SerializeField]
    private Transform _platform;

    [SerializeField]
    private float _platformSpeed;

    [SerializeField]
    private List<Transform> _tourPoints = new List<Transform>();

    private int _currentTourPoint;
    private bool _allWayUp;

    /// <summary>
    /// Parent the player object had before boarding, restored when the ride ends.
    /// </summary>
    private Transform _father;
    private GameObject _player;

	void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // The object tagged Player is looked up again rather than taken from the collider, and
            // its parent is what gets moved, so the whole player hierarchy rides along.
            _player = GameObject.FindGameObjectWithTag("Player").transform.parent.gameObject;
            _father = _player.transform.parent;
            _player.transform.parent = _platform.transform;
            _player.GetComponentInChildren<PlayerController>().Lock(true);
            // Disabling the trigger keeps the player from re-entering and restarting the ride
            // mid-tour.
            collider.enabled = false;
            // Starts at index 1, so point 0 is treated as the starting position and is not
            // targeted during the ride.
            _currentTourPoint = 1;
            _allWayUp = true;
        }
    }

    void Update()
    {
        if (_allWayUp)
        {
            // MoveTowards caps each step at speed times deltaTime and never overshoots the point.
            _platform.position = Vector3.MoveTowards(_platform.position, _tourPoints[_currentTourPoint].position, _platformSpeed * Time.deltaTime);
            if (Vector3.Distance(_platform.position, _tourPoints[_currentTourPoint].position) <= _UMBRAL)
            {
                _currentTourPoint++;
                // Past the last point: restore the parent, unlock, snap to point 0 and rearm the
                // trigger; clearing _allWayUp stops further movement.
                if (_currentTourPoint >= _tourPoints.Count)
                {
                    _player.transform.parent = _father;
                    _player.GetComponentInChildren<PlayerController>().Lock(false);
                    _platform.position = _tourPoints[0].position;
                    collider.enabled = true;
                    _allWayUp = false;
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        foreach (Transform tourPoint in _tourPoints)
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawWireCube(tourPoint.position, _platform.localScale);
        }
    }
}
