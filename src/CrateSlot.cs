/*
 * Shows one crate slot in the menu and keeps its countdown and unlock price current.
 * UpdateCrateSlot assigns or clears the CrateData. Update counts its eta down each frame,
 * FixedUpdate recomputes the price to unlock now, and LateUpdate turns eta into the timer text,
 * the button label and the ready glow. Clicking a ready crate opens it through MainMenuController;
 * a locked crate below type 10 opens the unlock window instead.
 */
using UnityEngine;
using System;

public class CrateSlot : MonoBehaviour
{
	public Crate crate;
	public CrateData crateData;
	public UI2DSprite crateImage;
	public UI2DSprite buttonImage;
	public UI2DSprite parentImage;
	public UILabel timerLabel;
	public UILabel crateTypeLabel;
	public GameObject botStuff;
	public GameObject uiGlow;
	public UILabel unlockOrOpenLabel;
	public UILabel priceLabel;
	public ParticleSystem glowParticles;
	public Animation appearAnimation;
	public ParticleSystem appearParticles;
	
	
	void Awake()
	{
		UpdateCrateSlot(null);
	}
	
	
	void Update()
	{
		if(crateData == null)
		{
			return;
		}
		
		// eta stops being lowered once it reaches zero or slightly below.
		if(crateData.eta > 0)
		{
			crateData.eta -= Time.deltaTime;
		}
	}
	
	public virtual void LateUpdate()
	{
		if(crateData == null)
		{
			if(uiGlow && uiGlow.activeSelf)
			{
				uiGlow.SetActive(false);
			}
			if(glowParticles && glowParticles.isPlaying)
			{
				glowParticles.gameObject.SetActive(false);
				glowParticles.Stop();
			}
			return;
		}
		
		
		// Example: an eta of 3725 s shows "01:02:05".
		TimeSpan ts = TimeSpan.FromSeconds(crateData.eta);
		if(timerLabel)
		{
			string output = String.Format("{0:D2}:{1:D2}:{2:D2}",ts.Hours, ts.Minutes, ts.Seconds);
			timerLabel.text = output;
		}
		
		if(unlockOrOpenLabel)
		{
			unlockOrOpenLabel.text = (crateData.eta > 0) ? "UNLOCK" : "OPEN";
		}


		// Crate types 10 and above show their extra objects only once ready, get no unlock window
		// and have no computed price.
		if(crateData.crate_type >= 10)
		{
			botStuff.SetActive(crateData.eta <= 0);
		}
		
		// The glow needs a nonzero crate id and a finished countdown.
		bool showOpenGlow = (crateData.id != 0 && crateData.eta <= 0);
		if(uiGlow)
		{
			uiGlow.SetActive(showOpenGlow);
		}
		if(glowParticles != null)
		{
			if(showOpenGlow && !glowParticles.isPlaying)
			{
				if(crateData.crate_type == (int)CrateType.common) // common box particles are a lot bigger
				{
					glowParticles.transform.localScale = Vector3.one *0.33f;
				}
				else
				{
					glowParticles.transform.localScale = Vector3.one;
				}
				glowParticles.gameObject.SetActive(true);
				glowParticles.Play();
			}
			if(!showOpenGlow && glowParticles.isPlaying)
			{
				glowParticles.Stop();
				glowParticles.gameObject.SetActive(false);
			}
		}
	}
	
	
	void FixedUpdate()
	{
		if(crateData == null) 
		{
			return;
		}
		
		UpdateCost();
		if(priceLabel)
		{
			priceLabel.text = crateData.currentCostToUnlock.ToString();
		}
	}
	
	
	void OnClick()
	{
		if(crateData == null)
		{
			return;
		}
		
		if(crateData.eta <= 0)
		{
			MainMenuController.instance.SpawnCrate(crateData);
		}
		else 
		{	
			if(crateData.crate_type < 10)
			{	
				MainMenuController.instance.OpenUnlockCargoWindow(this);
			}
		}
	}
	
	
	public void UpdateCrateSlot(CrateData crateData)
	{
		this.crateData = crateData;
		bool nullCrateData = (crateData == null);
		
		
		uiGlow.SetActive(false);
		
		BoxCollider bC = GetComponent<BoxCollider>(); // this shouldn't be here but if nothing, its is for win crate slot, hmm. it didnt effect rank crate slot so left it.
		if(bC)
		{
			bC.enabled = !nullCrateData;
		}

		if(botStuff)
		{
			botStuff.SetActive(!nullCrateData);
		}
		
		if(timerLabel)
		{
			timerLabel.enabled = !nullCrateData;
		}
		
		if(crateImage)
		{
			// The wins slot keeps its sprite and only dims it to half alpha and grey when empty.
			// Other slots use crate_type - 1 as the sprite index, so type 1 uses entry 0.
			if(GetType().Equals(typeof(CrateSlotWins)))
			{
				crateImage.alpha = (nullCrateData) ? 0.5f : 1;				
				crateImage.color = (nullCrateData) ? Color.grey: Color.white;
			}
			else
			{
				crateImage.sprite2D = (nullCrateData) ? null : GameShopController.instance.crateSpritesClosed[crateData.crate_type-1];
			}
			
			crateImage.MakePixelPerfect();
			
			// The native sprite size is halved, so 200x160 becomes 100x80.
			crateImage.height = Mathf.FloorToInt(crateImage.height * 0.5f);
			crateImage.width = Mathf.FloorToInt(crateImage.width * 0.5f);
			
			crateImage.enabled = !nullCrateData;
		}
		
		if(crateData != null)
		{
			UpdateCost();
		}
		
		if(priceLabel)
		{
			priceLabel.text = (nullCrateData) ? string.Empty : crateData.currentCostToUnlock.ToString();
		}
		
		if(crateTypeLabel)
		{
			crateTypeLabel.text =(nullCrateData) ? string.Empty : GameShopController.instance.shopCrates[crateData.crate_type-1].name;
		}
		
		
		if(parentImage)
		{
			parentImage.alpha = (nullCrateData) ? 0.5f : 1;
		}
	}
	
	
	/// <summary>
	/// The price is the hours left until open_time in UTC times the hourly rate, rounded up: 100
	/// minutes at 10 per hour gives 16.67, charged as 17. A finished countdown costs 0.
	/// </summary>
	void UpdateCost() // cost gotten on start of app from server, then deducted along with eta (every update when eta > 0 and again on fixed update)
	{
		GameShopController shopController = GameShopController.instance;
		
		// Without shop data, or for types 10 and above, the price is left unchanged.
		if(shopController.shopCrates.Length == 0 || crateData.crate_type >= 10)
		{
			return;
		}
		
		if(crateData.eta <= 0)
		{
			crateData.currentCostToUnlock = 0;
			return;
		}
		
		int costPerHour = shopController.shopCrates[crateData.crate_type - 1].cost_unlock_per_hour;
		
		DateTime myTime = crateData.open_time;
		TimeSpan tSpan = myTime - DateTime.UtcNow;
		double totalSeconds = tSpan.TotalSeconds;
		double totalHours = totalSeconds / 3600.0;
		
		crateData.currentCostToUnlock = (int)Math.Ceiling((float)totalHours * costPerHour);
	}
	
	
	public void ShowAppearEffect()
	{
		if(appearAnimation)
		{
			appearAnimation.Play();
		}
		if(appearParticles)
		{
			appearParticles.Play(true);
		}
	}
}
