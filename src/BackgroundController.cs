/*
 * On Awake, shows one randomly chosen background object and hides the rest.
 */
using UnityEngine;

public class BackgroundController : MonoBehaviour
{
    public GameObject[] backgrounds;
    // Use this for initialization
    void Awake()
    {
        SetRandom();
    }
    public void SetRandom()
    {
        // NGUITools.RandomRange includes both bounds, so every background can be picked.
        SetBackground(NGUITools.RandomRange(0, backgrounds.Length - 1));
    }
    public void SetBackground(int index)
    {

        for (int i = 0; i < backgrounds.Length; i++)
        {
            backgrounds[i].SetActive(i == index);
        }
    }
}
