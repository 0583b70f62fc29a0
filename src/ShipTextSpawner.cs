using UnityEngine;

public class ShipTextSpawner : MonoSingleton<ShipTextSpawner>
{
    const float stayDuration = 1f;

    public void SpawnText(Transform anchor, string text, Color color)
    {
        HUDText hudText = anchor.GetComponent<HUDText>();
        if (!hudText)
        {
            return;
        }
        // A number is shown as HUDText shows numbers: rounded, with its sign.
        float number;
        if (float.TryParse(text, out number))
        {
            hudText.Add(number, color, stayDuration);
        }
        else
        {
            hudText.Add(text, color, stayDuration);
        }
    }
}
