using UnityEngine;

public class testfracture : MonoBehaviour {

    public bool runtest;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        // runtest is never cleared, so Explode is called every frame while it stays set.
        if(runtest)
        {
            Exploder.ExploderObject eo = GetComponent<Exploder.ExploderObject>();
            eo.Explode();
        }
	}
}
