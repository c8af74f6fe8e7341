/*
 * Turns this transform about axis each frame by a looped curve sample, with phase driven by root
 * movement; disabling restores the Start rotation.
 */
using UnityEngine;

public class BoneAnim : MonoBehaviour
{
  public Vector3 axis = Vector3.up;
  public AnimationCurve animCurve = AnimationCurve.EaseInOut( 0,0, 1,1 );  
  public float magnitude = 1;  
  public float freq = 1;  
  
  Quaternion origRot;
  Transform tf;
  float t = 0;
  Vector3 prevRootPos;

  void Start() 
  {
  	tf = transform;
  	origRot = tf.rotation;
  }

  void OnEnable()
  {
  	t = 0;
  }

  void OnDisable()
  {
  	tf.rotation = origRot;
  }

  void LateUpdate()
  {
  	float speed = (tf.root.position - prevRootPos).magnitude * Time.deltaTime;
  	t += ( freq * speed );
  	// Phase wraps at the last key time; each turn adds to the current rotation.
  	tf.Rotate( axis * animCurve.Evaluate( t % animCurve.keys[ animCurve.keys.Length-1 ].time ) * magnitude );
  	prevRootPos = tf.root.position;
  }
}
