/*
 * Component holding a free-form string tag that other code can read.
 */
using UnityEngine;

public class TypeTag : MonoBehaviour {
	public string ttag = string.Empty;
}
