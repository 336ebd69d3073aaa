/*
 * Grows a UI element while a collider named "Highlighter" overlaps its 2D trigger and shrinks it
 * after it leaves, using per-frame coroutines. On exit, an element named "The End-Title" does not
 * shrink but starts the parent CreditsScreen's EndScroll coroutine.
 */
using UnityEngine;
using System.Collections;

public class ScaleCoroutine: MonoBehaviour {

	private float m_maxScale = 1.5f;
	private float m_minScale = 1.0f;

	public Color DefaultColor = new Color(75,75,75,155);
	public Color HighlightColor = new Color(255,155,155,255);

	void OnTriggerEnter2D(Collider2D other) {
		// Only the collider named exactly "Highlighter" starts scaling; all other trigger contacts
		// are ignored.
		if (other.name != "Highlighter")
			return;
		StartCoroutine(ScaleUp (gameObject));
	}

	void OnTriggerExit2D(Collider2D other) {
		if (other.name != "Highlighter")
			return;
        
        if (this.gameObject.name == "The End-Title")
        {
            StartCoroutine (GetComponentInParent<CreditsScreen> ().EndScroll ());
        } 
        else
        {
            StartCoroutine (ScaleDown (gameObject));   
        }
    }

	IEnumerator ScaleUp(GameObject obj) {
		
		float scale = 1.0f;

		// Scale rises by the frame time each frame, so 1.0 to 1.5 takes about half a second, and
		// the last step can overshoot, e.g. 1.49 plus 0.02 gives 1.51.
		while(scale < m_maxScale) {
			scale += Time.deltaTime;
			obj.transform.localScale = new Vector3(scale,scale,scale);
			yield return null;
		}			
	}

	IEnumerator ScaleDown(GameObject obj) {
		
		// Shrinking always starts from 1.5 whatever the current scale is.
		float scale = 1.5f;

		while(scale > m_minScale) {
			scale -= Time.deltaTime;
			obj.transform.localScale = new Vector3(scale,scale,scale);
			yield return null;
		}			
	}
}
