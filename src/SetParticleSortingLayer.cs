/*
 * Defines a behaviour whose Start and Update run but do nothing.
 */
using UnityEngine;

public class SetParticleSortingLayer : MonoBehaviour 
{

	void Start () 
    {
        
	}
    void Update()
    {
         
    }
}
