using UnityEngine;

public class WeatherController : MonoBehaviour
{
    public ParticleSystem snow;

    // Use this for initialization
    void Start()
    {
        // Integer Random.Range excludes its max, so emission is 0 to 499 and drift is -3 to 2.
        snow.emissionRate = Random.Range(0, 500);
        var vel = snow.velocityOverLifetime;
        vel.xMultiplier = Random.Range(-3, 3);
    }
	
    // Update is called once per frame
    void Update()
    {
		
    }
}
