using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Any object using this removes itself five seconds after Start; the Animator is optional.
/// </summary>
public class EnemyEndController : MonoBehaviour {

	// Use this for initialization
	void Start () {

        // Randomly alter animation, to give effect of multiple rabbit deaths
        //   Not special, happens 75% of the time!
        if (GetComponent<Animator>() && Random.Range(0f, 1f) > 0.25f) {
            GetComponent<Animator>().SetTrigger("alt");
        }

        // Set lifespan after 5 seconds
        StartCoroutine(DeathHandler());

    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// The five-second lifetime does not depend on which animation plays.
    /// </summary>
    private IEnumerator DeathHandler() {

        yield return new WaitForSeconds(5f);
        Destroy(gameObject);

    }
}
