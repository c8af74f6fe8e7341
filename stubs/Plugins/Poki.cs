// Stand-in for the Poki ad service: no ad is ever shown; each request is only counted.
public class Poki
{
	public static readonly Poki s = new Poki();
	public bool finishedRound, hasShownLogginAd;
	public int adsRequested;

	public void RequestAd()
	{
		adsRequested++;
		UnityEngine.Debug.Log("Poki: ad requested (stand-in, none shown)");
	}
}
