/*
 * Drives the ball: Start fits speeds and confetti to the camera view and starts Begin, which
 * counts down through HUD messages, launches the ball from the origin and switches to InGame. In
 * InGame, Update reports a goal to the HUD when the ball passes a side edge and runs End, which
 * goes back to Transition and restarts Begin after 0.2 s. Update also keeps the ball's speed and
 * angle within limits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallBehavior : MonoBehaviour
{
    public GameObject HUD;
    public Rigidbody2D body;
    public ParticleSystem confettis;
    public TrailRenderer trail;

    private BallState state;
    private float width;
    private float timeBegin;

    private float speed0 = 3.5f;
    private float maxSpeed0 = 5.0f;
    private float minSpeed0 = 2.5f;
    private float speedFactor = 1.6f;
    /// <summary>
    /// Grows by speedFactor every 30 s since launch: at 60 s it is maxSpeed0*1.6*1.6, about 2.56
    /// times the base.
    /// </summary>
    private float maxSpeed
    {
        get
        {
            return maxSpeed0*Mathf.Pow(speedFactor,(Time.time-timeBegin)/30);
        }
    }

    private float minSpeed
    {
        get
        {
            return minSpeed0*Mathf.Pow(speedFactor,(Time.time-timeBegin)/30);
        }
    }
    private float speed
    {
        get
        {
            return Mathf.Sqrt(body.velocity.x*body.velocity.x+body.velocity.y*body.velocity.y);
        }
    }


    // Start is called before the first frame update
    void Start()
    {
        state = BallState.Transition;

        Camera cam = Camera.main;
        // Twice the world x of the view's top-right corner, used as the field width; goals are
        // checked at plus or minus half of it.
        width = cam.ViewportToWorldPoint(Vector2.one).x*2;
        // Base speeds are tuned for a width of 10: with width 20, speed0 becomes 7.0, maxSpeed0 10
        // and minSpeed0 5.
        float scaleWidth = width/10;
        speed0 *= scaleWidth;
        maxSpeed0 *= scaleWidth;
        minSpeed0 *= scaleWidth;
        confettis = GetComponent<ParticleSystem>();
        body = GetComponent<Rigidbody2D>();
        trail = GetComponent<TrailRenderer>();
        var mPS = confettis.main;
        // Confetti size and speed are scaled by visible height over 10.
        mPS.startSize = new ParticleSystem.MinMaxCurve(
            mPS.startSize.constantMin*cam.ViewportToWorldPoint(Vector2.one).y*2/10,
            mPS.startSize.constantMax*cam.ViewportToWorldPoint(Vector2.one).y*2/10
            );
        mPS.startSpeed = new ParticleSystem.MinMaxCurve(
            mPS.startSpeed.constantMin*cam.ViewportToWorldPoint(Vector2.one).y*2/10,
            mPS.startSpeed.constantMax*cam.ViewportToWorldPoint(Vector2.one).y*2/10
            );
        StartCoroutine(Begin());
    }

    IEnumerator Begin()
    {
        HUD.SendMessage("Count",3);
        yield return new WaitForSeconds(1);
        HUD.SendMessage("Count",2);
        yield return new WaitForSeconds(1);
        HUD.SendMessage("Count",1);
        yield return new WaitForSeconds(1);
        HUD.SendMessage("Count",4);
        timeBegin = Time.time;
        transform.position = Vector2.zero;
        // Launch stays within about 45 degrees of horizontal; side is 0 or 1 because the int
        // overload of Random.Range excludes its upper bound, so 1-2*side picks right or left.
        float angle = Random.Range(-0.79f,0.79f);
        float side = Random.Range(0,2);
        body.velocity = new Vector2((1-2*side)*Mathf.Cos(angle),Mathf.Sin(angle))*speed0;
        state = BallState.InGame;
        // Cleared after the jump to the origin so the trail draws no streak across the field.
        trail.Clear();
        confettis.Play();
        yield return null;
    }

    IEnumerator End()
    {
        // Setting Transition first makes Update return early, so a ball still past the edge does
        // not score again on later frames.
        state = BallState.Transition;
        confettis.Play();
        yield return new WaitForSeconds(0.2f);
        StartCoroutine(Begin());
    }

    // Update is called once per frame
    void Update()
    {
        if(state == BallState.Transition)
        {
            return;
        }
        if(body.position.x>=width/2)
        {
            HUD.SendMessage("LeftScore");
            StartCoroutine(End());
        }
        if(body.position.x<=-width/2)
        {
            HUD.SendMessage("RightScore");
            StartCoroutine(End());
        }
        
        // Rescaling keeps the direction and sets the magnitude to the current limit.
        if(speed>maxSpeed)
        {
            body.velocity = body.velocity*maxSpeed/speed;
        }
        if(speed<minSpeed)
        {
            body.velocity = body.velocity*minSpeed/speed;
        }


        float mSignX;
        // A zero component gets a random sign so the angle corrections below still have one.
        if(body.velocity.x==0)
        {
            mSignX = 1-2*Random.Range(0,2);
        }
        else
        {
            mSignX = Mathf.Abs(body.velocity.x)/body.velocity.x;
        }
        float mSignY;
        if(body.velocity.y==0)
        {
            mSignY = 1-2*Random.Range(0,2);
        }
        else
        {
            mSignY = Mathf.Abs(body.velocity.y)/body.velocity.y;
        }
        // Steeper than a slope of 5 is reset to 1.37 rad (slope about 4.9), keeping signs and
        // speed, so the ball does not travel almost vertically; a zero x makes the ratio infinite
        // and lands here too.
        if(Mathf.Abs(body.velocity.y/body.velocity.x)>5)
        {
            body.velocity = new Vector2(
                Mathf.Cos(1.37f)*mSignX,
                Mathf.Sin(1.37f)*mSignY)*speed;
        }
        // Flatter than 1 in 10 is reset to 0.1 rad (ratio about 9.97), just inside the limit.
        if(Mathf.Abs(body.velocity.x/body.velocity.y)>10)
        {
            body.velocity = new Vector2(
                Mathf.Cos(0.1f)*mSignX,
                Mathf.Sin(0.1f)*mSignY)*speed;
        }
    }
}

public enum BallState 
{
    InGame,
    Transition
}
