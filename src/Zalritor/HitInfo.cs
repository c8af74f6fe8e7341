/*
 * Pairs a relative position with a velocity, both set by the constructor.
 */
using UnityEngine;

namespace Zalritor
{
	public class HitInfo
	{
		public Vector3 relativePos;
		public Vector3 velocity;
		
		public HitInfo(Vector3 _relativePos, Vector3 _velocity)
		{
			relativePos = _relativePos; 
			velocity = _velocity;
		}
	}
}
