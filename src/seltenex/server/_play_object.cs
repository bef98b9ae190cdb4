/*
 * Plays the named clip on an object's legacy Animation component and starts its AudioSource,
 * whichever of the two it has.
 */
using UnityEngine;

namespace seltenex.server
{
	class _play_object : MonoBehaviour 
	{
		public void play(GameObject asset,string Animation= "")
		{
                if (asset.GetComponent<UnityEngine.Animation>() != null)
                {
                    asset.GetComponent<UnityEngine.Animation>().Play(Animation);
                }
                if (asset.GetComponent<AudioSource>() != null)
                {
                    asset.GetComponent<AudioSource>().Play();
                }
		}
	}
}
