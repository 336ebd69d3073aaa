/*
 * Projects screen points onto a world plane. The plane is built once in Awake from the first three
 * vertices of the object's mesh, so later moves of the transform are not reflected.
 */
using UnityEngine;

public class InfinitePlane : MonoBehaviour
{
    public Plane plane;
    
    private void Awake() {
        var m = GetComponent<MeshFilter>().mesh;            
        var verts = m.vertices;
        var t = transform;            
        plane = new Plane(t.TransformPoint(verts[0]), t.TransformPoint(verts[1]), t.TransformPoint(verts[2]));
    }

    public bool Raycast(Vector2 pos, out Vector3 hit)
    {
	    return Raycast(pos, out hit, Camera.main);
    }

    public bool Raycast(Vector2 pos, out Vector3 hit, Camera cam)
    {
	    var ray = cam.ScreenPointToRay(pos);
        
	    // There is no hit when the ray runs parallel to the plane or the plane lies behind it; hit
	    // is then zero.
	    if (!plane.Raycast(ray, out var distance))
	    {
		    hit = Vector3.zero;
		    return false;
	    }

	    hit = ray.origin + distance * ray.direction;
	    return true;
    }
}
