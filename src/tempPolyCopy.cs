/*
 * In edit mode, ticking doit replaces this object's PolygonCollider2D with a new one that takes
 * the points of a child's collider, then removes that child's collider.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tempPolyCopy : MonoBehaviour {

    public bool doit;

	void Update () 
	{
	    if(doit)
	    {
            doit = !doit;
            PolygonCollider2D pol = GetComponent<PolygonCollider2D>();
            if(pol)
            {
                DestroyImmediate(pol);
            }
            // This runs after this object's own collider is destroyed, because
            // GetComponentInChildren also searches this object.
            PolygonCollider2D POL = GetComponentInChildren<PolygonCollider2D>();
            pol = gameObject.AddComponent<PolygonCollider2D>();
            pol.points = POL.points;

            DestroyImmediate(POL);
	    }
	}
}
