/*
 * Moves a paddle up and down from the named input axis, with speed and travel band scaled by
 * visible world height over 10.
 */
using UnityEngine;

public class Controllable : MonoBehaviour
{
    public string Input;
    public Rigidbody2D body;

    private float Speed = 20;
    private float height = 7.6f;

    // Start is called before the first frame update
    void Start()
    {
        body = GetComponent<Rigidbody2D>();
        // Scale speed and height
        Camera mCam = Camera.main;
        Speed *= (mCam.ViewportToWorldPoint(Vector2.one).y*2/10);
        height *= (mCam.ViewportToWorldPoint(Vector2.one).y*2/10);
    }

    // Update is called once per frame
    void Update()
    {
        body.velocity = Vector2.up*UnityEngine.Input.GetAxis(Input)*Speed;
        // At a band edge only outward motion is stopped and the paddle is snapped to the edge, so
        // the player can still move back in.
        if(body.position.y>=height/2&&body.velocity.y>0)
        {
            body.velocity = Vector2.zero;
            body.position = new Vector2(body.position.x,height/2);
        }
        if(body.position.y<=-height/2&&body.velocity.y<0)
        {
            body.velocity = Vector2.zero;
            body.position = new Vector2(body.position.x,-height/2);
        }
    }
}
