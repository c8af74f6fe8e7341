using UnityEngine;

namespace Zalritor {
	/// <summary>A team's flag in capture the flag.</summary>
	public class Flag : MonoBehaviour {
	}//Flag
}//Zalritor
