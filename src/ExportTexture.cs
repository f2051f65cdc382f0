/*
 * Saves each listed object as a PNG. A coroutine waits a tenth of a second per object, then copies
 * the camera's render texture into a readable texture, writes it under the object's name, and
 * hides that object before the next capture.
 */
using System;
using System.IO;
using System.Collections;

using UnityEngine;

public class ExportTexture : MonoBehaviour
{
	public Camera renderCamera;
	public Transform[] objects;

	private void Start()
	{
        StartCoroutine(Export());
    }

    private IEnumerator Export()
    {
        var cnt = 0;
        foreach (Transform tr in objects)
        {
            yield return new WaitForSeconds(0.1f);
            cnt++;
            Debug.Log("deal export with " + cnt + ":" + tr.name);
            // The file name is relative, so it resolves against the process working directory.
            // renderCamera must have a target texture set.
            DumpRenderTexture(renderCamera.targetTexture, tr.name + ".png");
            tr.gameObject.SetActive(false);
        }

        Debug.Log("finished export");

    }

    public void DumpRenderTexture(RenderTexture rt, string pngOutPath)
    {
        var oldRT = RenderTexture.active;
        var tex = new Texture2D(rt.width, rt.height);
        RenderTexture.active = rt;
        tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        tex.Apply();

        var bytes = tex.EncodeToPNG();
        File.WriteAllBytes(pngOutPath, bytes);

        RenderTexture.active = oldRT;

        rt.Release();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
