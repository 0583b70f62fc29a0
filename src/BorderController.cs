/*
 * Runs the arena border, a shrinking boundary whose behaviour cycles between bouncing, freezing
 * and burning. Init hides the border until OnMatchStart, which adds the BorderLine collision
 * handler and a kinematic Rigidbody2D. On the master client it then changes the mode at once and
 * every 10 seconds. Each change goes to all clients as an RPC, which sets the shared borderMode
 * that BorderLine reads on every hit and swaps the line colour and wall effects.
 */
using System.Collections;
using System.Collections.Generic;
using Thor;
using DarkTonic.MasterAudio;
using UnityEngine;

public class BorderController : MonoSingleton<BorderController>
{
    public Color bounceColor;
    public Color freezeColor;
    public Color burnColor;
    public Color lineColor;
    public enum BorderMode
    {
        None,
        Bounce,
        Freeze,
        Burn
    }
    public GameObject borderGameObject;
    public float lineWidth = 20;

    private Vector2[] polyPoints = null;
    public Transform[] borderPoints;
    public PhysicsMaterial2D linePhysicMaterial;
    public BorderLine borderLine;

    public GameObject fireWall;
    public GameObject iceWall;

    public BorderMode borderMode;
    bool isInitialized = false;
    public float bounceForce = 500;

    public float scaleSpeed = .01f;

    public PolygonCollider2D insidePoly;

    public override void Init()
    {
        base.Init();

        // Sized from borderPoints here; once initialized, Update replaces it each frame with the
        // collider's own points.
        polyPoints = new Vector2[borderPoints.Length];

        borderGameObject.SetActive(false);

    }

    IEnumerator InitCR()
    {
        borderGameObject.SetActive(true);
        
        borderLine = borderGameObject.AddComponent<BorderLine>();
        // The force is copied once, so later changes to bounceForce on this controller don't reach
        // the line.
        borderLine.bounceForce = bounceForce;

        Rigidbody2D lineRb = borderGameObject.AddComponent<Rigidbody2D>();
        // Kinematic so ships can't push the border; continuous detection so fast ships don't pass
        // through between physics steps.
        lineRb.isKinematic = true;
        lineRb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;

        isInitialized = true;
        yield break;
    }

    internal void SetScale(float timer)
    {
        Vector3 scale = Vector3.one;

        if(MonoSingleton<GameController>.instance.currentMatchState == MatchState.InProgress)
        {
            // With scaleSpeed 0.01, a timer of 30 gives scale 0.7, while 60 would give 0.4 and is
            // clamped to 0.5. Outside InProgress the scale resets to 1.
            float timerScaled = 1 - (timer * scaleSpeed);

            if(timerScaled <= .5f)
            {
                timerScaled = .5f;
            }

            scale = Vector3.one * timerScaled;


        }

        transform.localScale = scale;

    }

    void Update()
    {

        if (!isInitialized)
        {
            return;
        }

        polyPoints = insidePoly.points;

    }


    public void OnMatchStart()
    {


        StartCoroutine(InitCR());
        if (PhotonNetwork.player.isMasterClient)
        {
            // The first call happens immediately and repeats every 10 seconds, on the master only.
            InvokeRepeating("ChangeBorderState", 0, 10);
        }
    }
    void ChangeBorderState()
    {
        // Both bounds are included, so the pick is Bounce, Freeze or Burn and never None. A pick
        // equal to the current mode recurses, so every call changes the mode.
        int randNum = NGUITools.RandomRange(1, 3);

        BorderMode rand = (BorderMode)randNum;
        if(borderMode == rand)
        {
            ChangeBorderState();
            return;
        }
        PhotonView.Get(this).RPC("ChangeBorderStateRPC", PhotonTargets.All, randNum);
    }

    [PunRPC]
    void ChangeBorderStateRPC(int randNum)
    {

        borderMode = (BorderMode)randNum;
        switch (borderMode)
        {
            case BorderMode.Bounce:
                lineColor = bounceColor;

                iceWall.SetActive(false);
                fireWall.SetActive(false);

                break;
            case BorderMode.Freeze:
                lineColor = freezeColor;

                iceWall.SetActive(true);
                fireWall.SetActive(false);
                break;
            case BorderMode.Burn:
                lineColor = burnColor;

                iceWall.SetActive(false);
                fireWall.SetActive(true);
                break;
            default:
                break;
        }

        // The border sprite takes the mode's colour on every client.
        borderGameObject.GetComponent<SpriteRenderer>().color = lineColor;
    }


    public bool ContainsPoint(Vector2 p)
    {
        // Tests against the collider's axis-aligned bounding box, so points in the box's corners
        // outside the polygon still count as inside.
        return insidePoly.bounds.Contains(p);
    }


}
