/*
 * Plays a crate-opening presentation and then steps through the cards the crate holds. Init runs
 * first: it picks the crate sprites, sets the remaining-cards badge and shows card 0. OnOpenCrate
 * then starts the StartingEffect coroutine. That coroutine swaps the closed crate for the open
 * one, grows and widens the light particles, draws the lines, flickers the card in, retracts the
 * lines and sets state to Open. OnClick uses state, visableCardIndex and amountOfCardsInCrate,
 * which both paths share, to show each following card. On the click after the last card, it
 * refreshes user data and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class OpenEffect : MonoBehaviour {
    public enum State {
        Opening,
        Open,
        LastCardInStack,
        LastCardInCrate
    }
    public float bigLightsGoUpSpeed = 6f;
    public float bigLightsExpandSpeed = 9f;
    public ParticleSystem[] flashes;
    public ParticleSystem bigLights;
    public ParticleSystem holyRings;
    public GameObject particlesParent;
    public GameObject raysParent;
    public GameObject openAnim1_1;
    public GameObject openAnim1_2;
    public GameObject openAnim2_1;
    public GameObject openAnim2_2;
    public GameObject crate;
    public CrateData crateData;
    public UIWidget cardWidget;
    public Card card;
    public UI2DSprite line1left;
    public UI2DSprite line1right;
    public UI2DSprite line2left;
    public UI2DSprite line2right;
    public UILabel amountOfSameCardsLabel;
    public int amountOfCardsInCrate;
    /// <summary>
    /// Index of the next card to show, not the one on screen: Init shows card 0 and leaves this at
    /// 1.
    /// </summary>
    private int visableCardIndex = 0;
    public GameObject[] amountOfCardsInCrates;
    public UI2DSprite crateOpen;
    public UI2DSprite crateClosed;
    public Animation linesAnimation;
    public AudioClip[] openSounds;
    public State state = State.Opening;
    public CardInCrate[] cardsInCrate;
	
	private void Awake()
	{	

	}
    /// <summary>
    /// Needs a non-empty crateCards, since element 0 is read, and at least four openSounds, since
    /// index 3 is played. Types 10 to 19 match neither branch and keep whatever sprites the prefab
    /// already has.
    /// </summary>
    public void Init(int crate_type, CardInCrate[] crateCards)
    {
        amountOfCardsInCrate = crateCards.Length;
        cardsInCrate = crateCards;
        // Sprite arrays are indexed from 1 here, so crate type 3 uses element 2; a type of 0 or
        // below would index out of range.
        if (crate_type < 10)
        {
            crateOpen.sprite2D = MonoSingleton<GameShopController>.instance.crateSpritesOpen[crate_type - 1];
            crateOpen.MakePixelPerfect();
            crateClosed.sprite2D = MonoSingleton<GameShopController>.instance.crateSpritesClosed[crate_type - 1];
            crateClosed.MakePixelPerfect();
        }
        // Types 20 and up are found by sprite name instead of index, so type 21 needs sprites
        // named "closed21" and "open21". If several match, the last one wins. If none match, the
        // sprite stays as it was.
        if (crate_type >= 20)
        {
            foreach (var s in MonoSingleton<GameShopController>.instance.crateSpritesClosed)
            {
                if (s.name == "closed" + crate_type)
                {
                    crateClosed.sprite2D = s;
                }
            }
            crateClosed.MakePixelPerfect();
            foreach (var s in MonoSingleton<GameShopController>.instance.crateSpritesOpen)
            {
                if (s.name == "open" + crate_type)
                {
                    crateOpen.sprite2D = s;
                }
            }
            crateOpen.MakePixelPerfect();
        }

        amountOfCardsInCrate = cardsInCrate.Length;
        amountOfSameCardsLabel.text = "x" + cardsInCrate[visableCardIndex].amount_given;

        // At five or more cards, the last badge object is switched on and its label shows the
        // count. Below five, exactly one badge is active, the one at index count minus one, so 3
        // cards activates element 2. A count of 0 switches them all off.
        if (amountOfCardsInCrate >= 5)
        {
            GameObject go = amountOfCardsInCrates[amountOfCardsInCrates.Length - 1];
            go.SetActive(true);
            UILabel l = go.GetComponentInChildren<UILabel>();
            if (l)
            {
                l.text = amountOfCardsInCrate.ToString();
            }
        }
        else
        {
            for (int i = 0; i < amountOfCardsInCrates.Length; i++)
            {
                amountOfCardsInCrates[i].SetActive(i == amountOfCardsInCrate - 1);
            }
        }

        int cardID = crateCards[visableCardIndex].card_id;

        // The post-increment shows the current card and advances the index in one step.
        card.InitAsCrateCard(cardsInCrate[visableCardIndex++]);
        NGUITools.PlaySound(openSounds[3], 0.7f);
    }
	/// <summary>
	/// Traced with 3 cards: Init shows card 0 and sets count 3 and index 1. The first click in Open
	/// shows card 1 and leaves count 2. The next shows card 2 and leaves count 1, which moves state
	/// to LastCardInCrate. The click after that starts the teardown. A click while still Opening
	/// only forces the card fully visible and sets Open.
	/// </summary>
	public void OnClick()
    {
        NGUITools.PlaySound(openSounds[2], DarkTonic.MasterAudio.PersistentAudioSettings.MixerVolume.Value);
        switch (state)
        {
            case State.Opening:
                cardWidget.alpha = 1f;
                NGUITools.PlaySound(openSounds[0], DarkTonic.MasterAudio.PersistentAudioSettings.MixerVolume.Value);
                crateOpen.transform.localScale = Vector3.one;
                iTween.PunchScale(crateOpen.gameObject, Vector3.one * 0.2f, 0.66f);
				holyRings.Play();
				state = State.Open;
                break;
            case State.Open:
                amountOfCardsInCrate--;
                // With one card, the index is already 1 past the end here, so it is pulled back to
                // 0. Card 0 is shown again and count drops to 0.
                if (visableCardIndex >= cardsInCrate.Length)
                {
                    visableCardIndex = cardsInCrate.Length - 1;
                }

                amountOfSameCardsLabel.text = "x"+cardsInCrate[visableCardIndex].amount_given;
                crateOpen.transform.localScale = Vector3.one;
                iTween.PunchScale(crateOpen.gameObject, Vector3.one * 0.2f, 0.66f);
                holyRings.Play();
                if (amountOfCardsInCrate >= 5)
                {
                    GameObject go = amountOfCardsInCrates[amountOfCardsInCrates.Length - 1];
                    go.SetActive(true);
                    UILabel l = go.GetComponentInChildren<UILabel>();
                    if (l)
                    {
                        l.text = amountOfCardsInCrate.ToString();
                    }
                }
                else
                {
                    for (int i = 0; i < amountOfCardsInCrates.Length; i++)
                    {
                        amountOfCardsInCrates[i].SetActive( i == amountOfCardsInCrate - 1);
                    }
                }
                NGUITools.PlaySound(openSounds[0], DarkTonic.MasterAudio.PersistentAudioSettings.MixerVolume.Value);
                card.InitAsCrateCard(cardsInCrate[visableCardIndex++]);
                state = State.Open;

                // Count is floored at 1 so the single-card case from above also lands in
                // LastCardInCrate.
                if (amountOfCardsInCrate < 1)
                {
                    amountOfCardsInCrate = 1;
                }
                
                if (amountOfCardsInCrate == 1)
                {
                    state = State.LastCardInCrate;
                }
                break;
            case State.LastCardInCrate:
                StartCoroutine(DestroyMeCR());
                break;
        }
	}
    /// <summary>
    /// The object is destroyed only after the server user-data refresh has finished, because the
    /// coroutine waits on it.
    /// </summary>
    private IEnumerator DestroyMeCR()
    {
        yield return StartCoroutine(MonoSingleton<ServerController>.instance.GetUserDataCR(true));
        Destroy(gameObject);
    }

	/// <summary>
	/// Each phase is a loop paced by fixed-update waits, so its speed follows Time.fixedDeltaTime,
	/// not the frame rate.
	/// </summary>
	private IEnumerator StartingEffect()
    {
        yield return new WaitForSeconds(0.2f);
        crateOpen.gameObject.SetActive(true);
        crateClosed.gameObject.SetActive(false);
        particlesParent.SetActive(true);
        NGUITools.PlaySound(openSounds[0], DarkTonic.MasterAudio.PersistentAudioSettings.MixerVolume.Value);
        NGUITools.PlaySound(openSounds[1], DarkTonic.MasterAudio.PersistentAudioSettings.MixerVolume.Value);
        openAnim1_1.SetActive(true);
        openAnim1_2.SetActive(true);
        while (true)
        {
            // Each second of fixed steps adds bigLightsGoUpSpeed (6) to the start size. The loop
            // ends once it reaches 0.8.
            bigLights.startSize += Time.fixedDeltaTime * bigLightsGoUpSpeed;
            if (bigLights.startSize >= 0.8f)
                break;
            yield return new WaitForFixedUpdate();
        }
        raysParent.SetActive(true);
        float max = bigLights.velocityOverLifetime.x.constantMax;
        float min = bigLights.velocityOverLifetime.x.constantMin;
        // ParticleSystem modules are structs that forward writes to the system, so assigning vel.x
        // and vel.y below changes the live particles.
        var vel = bigLights.velocityOverLifetime;
        var yRate = new ParticleSystem.MinMaxCurve();
        yRate.mode = ParticleSystemCurveMode.TwoConstants;
        yRate.constantMax = 2f;
        yRate.constantMin = -1f;
        openAnim2_1.SetActive(true);
        openAnim2_2.SetActive(true);
        while (true)
        {
            yield return new WaitForFixedUpdate();
            var xRate = new ParticleSystem.MinMaxCurve();
            xRate.mode = ParticleSystemCurveMode.TwoConstants;
            // Each second widens both sides of the x velocity range by bigLightsExpandSpeed (9).
            // The step that pushes max to 3 or more breaks before it is applied, so max stays just
            // under 3.
            max += Time.fixedDeltaTime * bigLightsExpandSpeed;
            min -= Time.fixedDeltaTime * bigLightsExpandSpeed;
            if (max >= 3f)
                break;
            xRate.constantMax = max;
            xRate.constantMin = min;
            vel.x = xRate;
            vel.y = yRate;
        }
        yield return new WaitForSeconds(0.5f);
        // At 3.5 per second, the line fill reaches its 0.5001 cap after about 0.14 seconds of
        // fixed steps.
        float fillAmount = 0f;
        while (true)
        {
            yield return new WaitForFixedUpdate();
            fillAmount += (Time.fixedDeltaTime * 3.5f);
            if (fillAmount > 0.5001f)
                fillAmount = 0.5001f;
            line1left.fillAmount = fillAmount;
            line1right.fillAmount = fillAmount;
            line2left.fillAmount = fillAmount;
            line2right.fillAmount = fillAmount;
            if (fillAmount >= 0.5001f)
            {
                break;
            }
        }
        NGUITools.PlaySound(openSounds[0], DarkTonic.MasterAudio.PersistentAudioSettings.MixerVolume.Value);
        while (true)
        {
            yield return new WaitForFixedUpdate();
            cardWidget.alpha += (Time.fixedDeltaTime * 3f);
            if (cardWidget.alpha >= 0.3f)
            {
                break;
            }
        }
        // The card flickers in: it rises to 0.3, drops to 0, returns at 0.3 and rises to 0.6,
        // drops again, then rises from 0.6 to fully visible.
        cardWidget.alpha = 0f;
        yield return new WaitForSeconds(0.2f);
        linesAnimation.Play();
        cardWidget.alpha = 0.3f;
        while (true)
        {
            yield return new WaitForFixedUpdate();
            cardWidget.alpha += (Time.fixedDeltaTime * 3f);
            if (cardWidget.alpha >= 0.6f)
            {
                break;
            }
        }
        cardWidget.alpha = 0f;
        yield return new WaitForSeconds(0.2f);
        cardWidget.alpha = 0.6f;
        while (true)
        {
            yield return new WaitForFixedUpdate();
            cardWidget.alpha += (Time.fixedDeltaTime * 3f);
            if (cardWidget.alpha >= 1f)
            {
                break;
            }
        }
        // The card stays on screen with the lines drawn for 2.4 seconds before the lines retract
        // at the same 3.5 per second rate.
        yield return new WaitForSeconds(2.4f);
        while (true)
        {
            yield return new WaitForFixedUpdate();
            fillAmount -= (Time.fixedDeltaTime * 3.5f);
            if (fillAmount < 0f)
                fillAmount = 0f;
            line1left.fillAmount = fillAmount;
            line1right.fillAmount = fillAmount;
            line2left.fillAmount = fillAmount;
            line2right.fillAmount = fillAmount;
            if (fillAmount <= 0f)
            {
                break;
            }
        }
        // Only here, or through a click during Opening, can OnClick begin stepping through the
        // cards.
        state = State.Open;
    }
    /// <summary>
    /// Multiplies size, speed, rotation and transform scale by one factor, so a scale of 2 doubles
    /// each value.
    /// </summary>
    public static void ScaleParticle(ParticleSystem particle, float scale)
    {
        particle.startSize *= scale;
        particle.startSpeed *= scale;
        particle.startRotation *= scale;
        particle.transform.localScale *= scale;
    }
    public void OnOpenCrate()
    {
        StartCoroutine(StartingEffect());
    }
}
