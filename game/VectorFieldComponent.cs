/*
 * Defines a radial field around the object, using only x/y distance. Inside MinRadius the field is
 * zero. Between MinRadius and Radius it is the unit direction away from the center, scaled per
 * axis by VelocityMult and by Sign. Beyond Radius it returns null, so callers can tell "outside"
 * from "zero".
 */
using UnityEngine;

public class VectorFieldComponent : MonoBehaviour
{
    public float Sign = 1;

    public Vector2 VelocityMult = Vector2.one;
	public float Radius = 10;
    public float MinRadius = 0.1f;

    public void SetSign(float sign)
    {
        this.Sign = sign;
    }

    public Vector3? GetVector(Vector3 Pos)
    {
        Vector3 diff = Pos - transform.position;
        var sqr = Mathf.Pow(diff.x, 2) + Mathf.Pow(diff.y, 2);
        if (sqr < this.MinRadius* this.MinRadius)
        {
            return Vector3.zero;
        }
        else if (sqr < this.Radius * this.Radius)
        {
            // Example: diff (3, 4, 0), VelocityMult (2, 1) and Sign -1 give (0.6, 0.8, 0) scaled
            // to (1.2, 0.8, 0), then (-1.2, -0.8, 0). The normalization includes z, unlike the
            // distance test.
            return Vector3.Scale(diff.normalized, this.VelocityMult) * Sign;
        }

        return null;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Draws the outer Radius only; MinRadius has no gizmo.
        Gizmos.DrawWireSphere(transform.position, Radius);
    }

    void OnDrawGizmosSelected()
    {
    }
    

    public void CreateField(int m, int n)
    {
    }

 
}
