using UnityEngine;

public class PlayerController : MonoBehaviour {

    // Components
    public Animator animationController;

    void Awake () {
        // Get components
        animationController = GetComponent<Animator>();
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Only triggers the animation; no damage is applied here.
    /// </summary>
    public void Attack() {

        animationController.SetTrigger("attack");

    }

    /// <summary>
    /// The hit lands whenever this is called, not when Attack is.
    /// </summary>
    public void DoAttack() {

        GameController.instance.DoDamageHandler();

    }
}
