/*
 * Returns any entering object that carries an NPCBehaviour to NPCMgr's pool; other colliders are
 * ignored.
 */
using UnityEngine;

public class NPCInactivator : MonoBehaviour {

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<NPCBehaviour>() != null)
        {
            NPCMgr.Instance.ReturnNPCToPool(other.gameObject);
        }
    }
}
