/*
 * Limits how often speech bubbles can be shown over a target. The timer counts seconds since the
 * last bubble, and IsReady needs it to pass cooldown. Each bubble adds one second of cooldown,
 * which decays at half speed back to 3 seconds. The bubble follows the target's transform through
 * the UI camera and is destroyed after 5.8 seconds.
 */
using UnityEngine;

public class PlayerEmoteController : MonoSingleton<PlayerEmoteController> {

    /// <summary>
    /// Starts equal to cooldown, and the check is a strict greater-than, so the first bubble needs
    /// at least one frame of time first.
    /// </summary>
    private float timer = 3f;
    private float minCooldown = 3f;
    public float cooldown = 3f;
    private void Update()
    {
        timer += Time.deltaTime;
        if (cooldown > minCooldown)
        {
            cooldown -= Time.deltaTime * 0.5f;
            if (cooldown < minCooldown)
            {
                cooldown = minCooldown;
            }
        }
    }
    public void ShowText(Transform target, string text)
    {
        if (!IsReady())
        {
            return;
        }
        timer = 0f;
        // After one bubble, cooldown is 4. It decays by 0.5 each second and is back at 3 after 2
        // seconds, so the next bubble is possible just after 3 seconds.
        cooldown += 1;
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("COMPUTER_Beep_Small_Delay_mono");
        
        GameObject bubble = NGUITools.AddChild(gameObject, Resources.Load("PlayerEmote") as GameObject);
        bubble.GetComponentInChildren<UILabel>().text = text;
        UIFollowTarget follow = bubble.GetComponent<UIFollowTarget>();
        follow.target = target;
        follow.uiCamera = MonoSingleton<GUIController>.instance.uiCamera;
        follow.gameCamera = MonoSingleton<GUIController>.instance.gameCamera;
        Destroy(bubble, 5.8f);
    }
    public bool IsReady()
    {
        return timer > cooldown;
        
    }
}
