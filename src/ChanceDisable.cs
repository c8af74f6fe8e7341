/*
 * Hides the object on Awake if set; each enable re-hides it with probability disableChance,
 * otherwise plays the AudioSource clip once after a random delay.
 */
using UnityEngine;

public class ChanceDisable : MonoBehaviour 
{
	public bool disabledOnAwake = true;
	public float disableChance = 0.75f;
	public float delaySecsRange = 3.0f;

	AudioSource asrc;

	void Awake()
	{
		asrc = GetComponent<AudioSource>();
		if( disabledOnAwake ) gameObject.SetActive( false );
	}

    void OnEnable() 
    {
    	if( Random.value < disableChance ) gameObject.SetActive( false );
    	else Invoke( "doEnable", Random.Range(0.0f, delaySecsRange) );
    }   

    void doEnable()
    {
    	gameObject.SetActive( true );
    	asrc.PlayOneShot( asrc.clip );
    }

}
