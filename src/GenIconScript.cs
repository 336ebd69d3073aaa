/*
 * Renders a fixed series of number icons to PNG files. Start points the main camera at an
 * antialiased render texture and launches TakeAllShots. That coroutine shows one child template at
 * a time, rewrites its text, and waits for TakeShot to save each frame. The output covers mana 1
 * to 9, combat -1 to -9 and sanity +1 to +9. For the draw template it covers draw, discard and
 * every draw/discard pair from 1 to 4. Each file name is the shot name inside the directory held
 * in mBaseDir.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using TMPro;

public class GenIconScript : MonoBehaviour {
    public GameObject mana;
    public GameObject combat;
    public GameObject sanity;
    public GameObject draw;
    public RenderTexture render;

    public int mWidth = 512;
    public int mHeight = 512;

    string mBaseDir = "/Users/jalderia/Downloads";
    
	// Use this for initialization
	void Start () {
		render  = new RenderTexture(mWidth, mHeight, 24, RenderTextureFormat.ARGB32);
        render.antiAliasing = 8;
        render.Create();
        Camera.main.targetTexture = render;
        StartCoroutine(TakeAllShots());
	}

    private void SetText(GameObject go, string txt) {
        // Only the first TextMeshProUGUI under the template is updated, so the number label must
        // come first in its hierarchy.
        TMPro.TextMeshProUGUI p = go.GetComponentsInChildren<TextMeshProUGUI>()[0];
        p.text = txt;
    }

    private void Show(GameObject show) {
        // Every child is hidden, not only the four templates, so the one activated next is the
        // only child in the shot.
        for (int i=0;i< transform.childCount;++i) {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        show.SetActive(true);
    }
	
    private IEnumerator TakeAllShots() {
        Show(mana);
        for (int i=1;i<=9;++i) {
            SetText(mana, i.ToString());
            yield return StartCoroutine(TakeShot("mana_" + i));
        }
        Show(combat);
        for (int i=1;i<=9;++i) {
            SetText(combat, "-" + i.ToString());
            yield return StartCoroutine(TakeShot("combat_" + i));
        }
        Show(sanity);
        for (int i=1;i<=9;++i) {
            SetText(sanity, "+" + i.ToString());
            yield return StartCoroutine(TakeShot("sanity_" + i));
        }
        Show(draw); {
            for (int i=1;i<=4;++i) {
                SetText(draw, "+" + i.ToString());
                yield return StartCoroutine(TakeShot("draw_" + i));
                SetText(draw, string.Format("<color=red>-{0}</color>", i));
                yield return StartCoroutine(TakeShot("discard_" + i));
                // For i=2 this writes "+2/-1" through "+2/-4" as drawdiscard_2_1 to
                // drawdiscard_2_4, giving 16 combined files alongside 4 draw and 4 discard files.
                for (int j=1;j<=4;++j) {
                    SetText(draw, string.Format("+{0}/<color=red>-{1}</color>", i, j));
                    yield return StartCoroutine(TakeShot("drawdiscard_" + i + "_" + j));
                }
            }
        }
    }

    IEnumerator TakeShot(string file) {
        // Waiting one frame lets the new text and active state apply before the manual render.
        yield return null;
        Camera.main.Render();
        // ReadPixels copies from the active render texture, so that texture must be set first; the
        // RGB24 format drops alpha from the saved PNG.
        RenderTexture.active = render;
        Texture2D tex = new Texture2D(mWidth, mHeight, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0,0,mWidth,mHeight), 0, 0);
        File.WriteAllBytes(mBaseDir + "/" + file + ".png", tex.EncodeToPNG());
        Destroy(tex);
        yield return null;
    }
}
