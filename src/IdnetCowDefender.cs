/*
 * Declares a MonoBehaviour holding one inspector-assigned panelCover GameObject reference.
 */
using UnityEngine;

public class IdnetCowDefender : MonoBehaviour {
    public GameObject panelCover;
}
