/*
 * Draws a moving line of arrow clones from this object toward its parent. It keeps about one arrow
 * per arrowSpacing of distance, never fewer than two, and slides them along the line in a loop.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrowPointer : MonoBehaviour {
	public GameObject arrowPrefab;
	List<GameObject> arrows = new List<GameObject>();
	public float travelTime = 2f;
	public float arrowSpacing = 0.5f;
	
	void resize(int n){
		while(arrows.Count > n){
			Destroy(arrows[arrows.Count-1]);
			arrows.RemoveAt(arrows.Count-1);
		}
		while(arrows.Count < n){
			GameObject o = Instantiate(arrowPrefab);
			o.transform.parent  = transform;
			arrows.Add(o);
		}
	}
	
	
	// Update is called once per frame
	void Update () {		
		Vector3 pos = transform.position;
		Vector3 wpos = transform.parent.position;
		// Example: a distance of 3 with a spacing of 0.5 gives 6 arrows.
		int arrowCount = (int)Mathf.Round(Vector3.Distance(pos,wpos) / arrowSpacing);
			resize(Mathf.Max(2,arrowCount));
		Quaternion rot = Quaternion.LookRotation(wpos-pos);
		for (int i=0;i< arrows.Count;++i){
			// Each arrow sits at fraction i/n plus an offset that cycles from 0 up to 1/n. With 4
			// arrows and a travelTime of 2, the offset wraps every 0.5 s, just as each arrow
			// reaches its neighbour's slot, so the row appears to flow continuously.
			float t = ((float)i /(float)arrows.Count) + Mathf.Repeat(Time.time/travelTime,1f/arrows.Count);
			arrows[i].transform.position = Vector3.Lerp(pos,wpos,t);
			arrows[i].transform.rotation = rot;
		}
	}
}
