using UnityEngine;

/// <summary>
/// Runs in the editor too; start and end must be assigned, and the line needs at least two
/// positions.
/// </summary>
[ExecuteInEditMode]
public class VectorLineDrawer : MonoBehaviour {

    public Transform start;
    public Transform end;
    public LineRenderer lineRenderer;
	// Use this for initialization
	void Awake () {
        lineRenderer = GetComponent<LineRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
        lineRenderer.SetPosition(0, start.position);
        lineRenderer.SetPosition(1, end.position);
	}
}
