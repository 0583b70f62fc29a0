using UnityEngine;

/// <summary>
/// Fades a random group of stars in and out with ping-pong alpha tweens, and fades the others out.
/// </summary>
public class BackgroundStarsEffect : MonoBehaviour
{
    public TweenAlpha[] stars;

    /// <summary>
    /// Ten slots mark which star indices are shown; -1 means empty and never matches a real index.
    /// </summary>
    private int[] rands = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };

    private float timer = 0;
    public float changeInterval = 10;
    // Use this for initialization
    void Start()
    {

        ShowStars();
    }

    void Update()
    {
        timer += Time.deltaTime;

        if (timer >= changeInterval)
        {
            timer = 0;
        }
    }

    public void ShowStars()
    {
        for (int i = 0; i < rands.Length && i < stars.Length; i++)
        {
            // Each pick avoids indices already in the array, so the shown stars (ten, or all of
            // them when there are fewer) are distinct; GetRandomStar recurses until it finds a free index.
            rands[i] = GetRandomStar();
        }

        for (int i = 0; i < stars.Length; i++)
        {
            TweenAlpha t = stars[i];

            if (ShowStar(i))
            {
                t.from = 0;
                t.to = .7f;
                t.delay = Random.Range(0f, 15f);
                t.duration = Random.Range(6f, 20f);
                t.style = UITweener.Style.PingPong;
            }
            else
            {

                // Hidden stars fade once from their current alpha to 0 instead of jumping off.
                t.SetStartToCurrentValue();
                t.delay = 0;
                t.to = 0;
                t.style = UITweener.Style.Once;
            }


            t.PlayForward();
        }
    }

    bool ShowStar(int index)
    {

        foreach (int k in rands)
        {
            if (k == index)
            {
                return true;
            }
        }

        return false;
    }
    int GetRandomStar()
    {
        // Unity's integer Random.Range leaves out the max, so any star up to the last can be picked.
        int rand = Random.Range(0, stars.Length);

        for (int i = 0; i < rands.Length; i++)
        {
            if (rands[i] == rand)
            {
                return GetRandomStar();

            }
        }

        return rand;
    }
}
