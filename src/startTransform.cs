/*
 * Adapts an object's position and scale at startup from a reference view of OriginWidth by
 * OriginHeight to the actual view, whose size is twice the world coordinates of its top-right
 * corner. ScalePosition and ScaleScale each choose how the two axis ratios combine, and z is left
 * unchanged.
 */
using UnityEngine;

public class startTransform : MonoBehaviour
{
    public float OriginWidth;
    public float OriginHeight;
    public ScaleType ScalePosition;
    public ScaleType ScaleScale;
    void Start()
    {
        Camera cam = Camera.main;
        float width = cam.ViewportToWorldPoint(Vector2.one).x*2;
        float height = cam.ViewportToWorldPoint(Vector2.one).y*2;

        Vector2 positionScale;
        // With a 20 by 10 view and a 10 by 10 reference, the ratios are 2 and 1: Width and Max
        // give (2,2), Height and Min give (1,1), and Independant, which falls to the default
        // branch, gives (2,1).
        switch(ScalePosition)
        {
            case ScaleType.Max:
            positionScale = Vector2.one*Mathf.Max(width/OriginWidth,height/OriginHeight);
            break;
            case ScaleType.Min:
            positionScale = Vector2.one*Mathf.Min(width/OriginWidth,height/OriginHeight);
            break;
            case ScaleType.Width:
            positionScale = Vector2.one*width/OriginWidth;
            break;
            case ScaleType.Height:
            positionScale = Vector2.one*height/OriginHeight;
            break;
            default:
            positionScale = new Vector2(width/OriginWidth,height/OriginHeight);
            break;
        }
        Vector2 scaleScale;
        switch(ScaleScale)
        {
            case ScaleType.Max:
            scaleScale = Vector2.one*Mathf.Max(width/OriginWidth,height/OriginHeight);
            break;
            case ScaleType.Min:
            scaleScale = Vector2.one*Mathf.Min(width/OriginWidth,height/OriginHeight);
            break;
            case ScaleType.Width:
            scaleScale = Vector2.one*width/OriginWidth;
            break;
            case ScaleType.Height:
            scaleScale = Vector2.one*height/OriginHeight;
            break;
            default:
            scaleScale = new Vector2(width/OriginWidth,height/OriginHeight);
            break;
        }
        // Position is multiplied rather than set, so the placed value is read as a point in the
        // reference view.
        transform.position = new Vector3(transform.position.x*positionScale.x,transform.position.y*positionScale.y,transform.position.z);
        transform.localScale = new Vector3(transform.localScale.x*scaleScale.x,transform.localScale.y*scaleScale.y,transform.localScale.z);
    }
}

public enum ScaleType
{
    Width,
    Height,
    Max,
    Min,
    Independant

}
