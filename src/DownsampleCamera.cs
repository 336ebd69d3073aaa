/*
 * Renders a camera into a half-resolution render texture and shows it on a quad scaled to that
 * texture's aspect ratio. The destination object is active only while this component is enabled.
 */
using UnityEngine;

public class DownsampleCamera : MonoBehaviour {
	public Camera cam;
	public RenderTexture texture;
	public GameObject destObject;
	public GameObject quad;
	public int antiAlias=1;
	void OnEnable () {
		texture = new RenderTexture(cam.pixelWidth/2,cam.pixelHeight/2,24);
		texture.isPowerOfTwo = false;
		
		texture.antiAliasing = antiAlias;
		cam.targetTexture = texture;
		destObject.SetActive(true);
		
		// Example: a 1920x1080 camera gives a 960x540 texture, so the quad's x scale becomes about
		// 1.78.
		quad.transform.transform.localScale =  new Vector3((float)texture.width/(float)texture.height,1,1);
		quad.GetComponent<Renderer>().material.mainTexture = texture;
	}
	void OnDisable () {
		Destroy(texture);
		texture = null;
		cam.targetTexture = null;
		destObject.SetActive(false);
	}
	void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		Graphics.Blit(src, dest);   
	}

}
