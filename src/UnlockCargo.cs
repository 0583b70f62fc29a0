/*
 * Fills in and animates a cargo-crate detail popup from a CrateSlot. Init copies the slot's crate
 * data, shows the reward ranges of the crate's shop entry, sets the cost, picture and button
 * state, and plays the open tween. Update then refreshes the countdown, the OPEN/UNLOCK caption,
 * the status and the button state every frame from crateData. The button either spawns a ready
 * crate or unlocks one early, then Close plays the tween in reverse and deactivates the object
 * once it ends. Type 10 crates follow separate button rules from types below 10.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class UnlockCargo : MonoBehaviour
{
    public CrateData crateData;
    public UI2DSprite crateImage;
    public UI2DSprite buttonImage;

    public UILabel crystalsAmountLabel;
    public UILabel creditsAmountLabel;
    public UILabel upgradesAmountLabel;

    public UILabel descriptionLabel;
    public UILabel timerLabel;
    public UILabel openOrUnlockLabel;
    public UILabel costLabel;
    public UILabel statusLabel;
    public UILabel cargoNameLabel;

    public TweenPosition tween;

    public void Init(CrateSlot crateSlot)
    {
        crateData = crateSlot.crateData;
        MasterAudio.PlaySoundAndForget("UI_Animate_Hi-Tech_Appear_stereo", 1, 0.7f, 0.1f, null);
        ShopCrateData shopCrateData = null;
            
            // Types below 10 map to shop entries by crate_type - 1: type 1 reads shopCrates[0].
            if (crateData.crate_type < 10)
            {
                shopCrateData = MonoSingleton<GameShopController>.instance.shopCrates[crateData.crate_type - 1];
                crateImage.sprite2D = crateSlot.crateImage.sprite2D;
                crateImage.MakePixelPerfect();
            }        
        // For type 10 and above, shopCrateData stays null, so the cost reads "0".
        costLabel.text = shopCrateData == null ? "0" : crateSlot.crateData.currentCostToUnlock.ToString();

        ShopCrateData cargoShopData = MonoSingleton<GameShopController>.instance.shopCrates[crateData.crate_type-1];
        cargoNameLabel.text = cargoShopData.name;
        crystalsAmountLabel.text = cargoShopData.crystals_given_min + "-" + cargoShopData.crystals_given_max;
        creditsAmountLabel.text = cargoShopData.credits_given_min + "-" + cargoShopData.credits_given_max;
        upgradesAmountLabel.text = cargoShopData.cards_given_min + "-" + cargoShopData.cards_given_max;
        
        if (crateData.crate_type < 10)
        {
            // Shop crates the player cannot afford get a grey button with its collider off; the
            // others get a white button with its collider on.
            if (MonoSingleton<GamePlayerController>.instance.playerData.crystals < crateSlot.crateData.currentCostToUnlock)
            {
                buttonImage.color = Color.grey;
                buttonImage.GetComponent<BoxCollider>().enabled = false;
            }
            else
            {
                buttonImage.color = Color.white;
                buttonImage.GetComponent<BoxCollider>().enabled = true;
            }
        }

        tween.PlayForward();
    }

    public void OnClickButton()
    {
        // An eta of 0 or below means the crate is ready and gets spawned; otherwise it is unlocked
        // early, except for type 10.
        if (crateData.eta <= 0)
        {
            MonoSingleton<MainMenuController>.instance.SpawnCrate(crateData);
        }
        else
        {
            if(crateData.crate_type != 10)
                MonoSingleton<MainMenuController>.instance.UnlockCrate(crateData);
        }
        Close();
    }

    public void Close()
    {
        tween.PlayReverse();
        // Deactivation is delayed by the tween's duration, so the reverse animation plays out
        // first.
        Invoke("DeactivateGO", tween.duration);
    }

    void DeactivateGO()
    {
        gameObject.SetActive(false);
    }

    public void Update()
    {
        // crateData is null until Init runs, so nothing refreshes before then.
        if (crateData == null)
            return;

        // eta is in seconds: 3725 becomes 1 hour, 2 minutes and 5 seconds, shown as 01:02:05.
        System.TimeSpan t = System.TimeSpan.FromSeconds(crateData.eta);


        if(timerLabel)
            timerLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);

        if (openOrUnlockLabel)
        {
            openOrUnlockLabel.text = crateData.eta > 0 ? "UNLOCK NOW" : "OPEN NOW";

            // A type 10 button is white and clickable only once eta reaches 0; before that it
            // stays grey and disabled.
            if (crateData.crate_type == 10)
            {
                if (buttonImage)
                {
                    buttonImage.color = crateData.eta <= 0 ? Color.white : Color.grey;
                    buttonImage.GetComponent<BoxCollider>().enabled = crateData.eta <= 0;
                }
            }
            else
            {
                // For other types, the button follows eta only while the player holds fewer than
                // 10 crystals; otherwise the state set in Init is kept.
                if (MonoSingleton<GamePlayerController>.instance.playerData.crystals < 10)
                {
                    buttonImage.color = crateData.eta <= 0 ? Color.white : Color.grey;
                    buttonImage.GetComponent<BoxCollider>().enabled = crateData.eta <= 0;
                }
            }
        }
        if (statusLabel)
        {
            statusLabel.text = crateData.status.ToString();
        }
    }
}
