/*
 * When runtest is ticked, adds one red -30 entry to HUDText and clears runtest.
 */
using UnityEngine;

public class testhudtext : MonoBehaviour
{
    public bool runtest;

    void Update()
    {
        if(runtest)
        {
            runtest = false;
            HUDText hudtext = GetComponent<HUDText>();
            hudtext.Add(-30, Color.red, 0.5f);

        }
    }
}
