/*
 * A lazily created shared instance checks a text file on the network for the name of a replacement
 * font. When one is named, it loads that font through AssetBundleLoader. The load callback sets
 * replaceFont and bNeedLoadFont. SetFont should run only after both the coroutine and that
 * callback have finished. Otherwise SetFont sees bNeedLoadFont as false and points every font at
 * the bundled default.
 */
using UnityEngine;
using System.Collections;

public class FontLoadHolder {
    static FontLoadHolder _inst;

    static readonly string FONT_PATH = "Font/";
    static readonly string FONT_FILE_NAME = "FONT.html";

    public static FontLoadHolder Inst {
        get {
            if (_inst == null) 
                _inst = new FontLoadHolder();
            return _inst;
        }
    }

    public bool bNeedLoadFont = false;
    public UIFont replaceFont =  null;

    public IEnumerator CheckLoadFont() {
        WWW signalWWW = new WWW(AssetConst.NET_FILE_PATH + FONT_PATH + FONT_FILE_NAME + AssetConst.GetRandowParams());
        // Yields one frame at a time until the request completes or reports an error.
        while (!signalWWW.isDone && string.IsNullOrEmpty(signalWWW.error)) {
            yield return null;
        }
        // An error, or a file that is empty after trimming, means no replacement font is used.
        if (!string.IsNullOrEmpty(signalWWW.error) || string.IsNullOrEmpty(signalWWW.text.Trim())) {
            bNeedLoadFont = false;
        }
        else {
            AssetBundleLoader assetLoader = Singlton.getInstance("AssetBundleLoader") as AssetBundleLoader;
            // bNeedLoadFont stays false until OnFontLoadEnd succeeds.
            assetLoader.LoadSingleAsset(FONT_PATH + signalWWW.text.Trim(), OnFontLoadEnd,null);
        }
    }

    void OnFontLoadEnd(object loadObj, AssetLoadHandle args, bool isError) {
        if(!isError){
            GameObject fontObj = loadObj as GameObject;
            // A loaded object without a UIFont component leaves bNeedLoadFont false.
            if((replaceFont = fontObj.GetComponent<UIFont>()) != null){
                // Re-resolves the shader by name so the material uses the shader available in the
                // running build.
                replaceFont.material.shader = Shader.Find(replaceFont.material.shader.name);
                bNeedLoadFont = true;
            }
        }
    }

    public void SetFont() {
        // FindObjectsOfTypeAll also returns loaded font assets that no scene uses.
        Object[] theFonts = Resources.FindObjectsOfTypeAll(typeof(UIFont));
        if (!bNeedLoadFont) {
            UIFont theDefaultFont = GetDefaultFont();
            for (int i = 0; i < theFonts.Length; ++i)
            {
                UIFont aFont = theFonts[i] as UIFont;
                // Skips the default font so it never becomes its own replacement.
                if (aFont != theDefaultFont) {
                    aFont.replacement = theDefaultFont;
                }
            }
        }
        else {
            for (int i = 0; i < theFonts.Length; ++i)
            {
                UIFont aFont = theFonts[i] as UIFont;
                // Fonts that already have a replacement keep it.
                if (aFont.replacement == null) {
                    aFont.replacement = replaceFont;
                }
            }
        }
    }

    UIFont GetDefaultFont() {
        UIFont result = null;
        GameObject srcFontObj = Resources.Load("UI Prefabs/Font/HeiTi24", typeof(GameObject)) as GameObject;
        result = srcFontObj.GetComponent<UIFont>();
        return result;
    }
}
