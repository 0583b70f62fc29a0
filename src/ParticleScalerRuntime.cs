using UnityEngine;

/// <summary>
/// Runs in edit mode as well as in play mode.
/// </summary>
[ExecuteInEditMode]
public class ParticleScalerRuntime : MonoBehaviour {
	
	//We also need to store a reference to the ParticleScaler behind this script.
	private ParticleScaler _scaler;

	// Update is called once per frame
	void Update () {

	}
}
