/*
 * On Awake, spawns the prefab as a child of this object with zeroed local position and rotation
 * and unit scale.
 */
using UnityEngine;

public class InstaFab : MonoBehaviour 
{
	public GameObject _prefab;

    void Awake()
    {
        GameObject newGO = GameObject.Instantiate( _prefab );
        newGO.transform.parent = transform;
        newGO.transform.localPosition = Vector3.zero;
        newGO.transform.localRotation = Quaternion.identity;
        newGO.transform.localScale = new Vector3( 1, 1, 1 );
    }
}
