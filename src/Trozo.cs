/*
 * Destroys itself five seconds after start and, half the time, enables all its particle objects.
 */
using UnityEngine;

public class Trozo : MonoBehaviour {
    public GameObject[] particles;

	void Start () {
        Destroy(gameObject, 5f);
        if(Random.value < 0.5f)
            foreach (GameObject particle in particles)
                particle.SetActive(true);
	}
}
