using UnityEngine;

namespace RaldeRa.ArmelloUnity
{
public class LightFlicker : MonoBehaviour {

	// Use this for initialization
	void    Start() 
   {
	}
	
	// Update is called once per frame
	void    Update() 
   {
		// Random.value lies in [0,1], so the light toggles on about 10% of frames. The flicker
		// rate therefore follows the frame rate.
		if (Random.value > 0.9) 
      {
			if (GetComponent<Light>().enabled)
         {
				GetComponent<Light>().enabled = false;
			} 
         else 
         {
				GetComponent<Light>().enabled = true;
			}
		}
	}
}
}
