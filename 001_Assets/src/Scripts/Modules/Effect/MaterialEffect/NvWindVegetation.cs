/*
 * Feeds wind and blend values to global shader properties, set once in Start and refreshed every
 * frame in Update.
 */
using UnityEngine;
/// <summary>
/// 控制shader变量
/// </summary>
public class NvWindVegetation : MonoBehaviour
{

	private Color mVertexLitTranslucencyColor = new Color(0.73f, 0.85f, 0.4f, 1.0f);   
    public Vector4 mWind = new Vector4(0.85f, 0.075f, 0.4f, 0.5f);          /// < 风的参数
    public float mGrassWindFrequency = 1.5f;                          /// < 风吹草地的频率
    public Vector4 mBlendRatio = new Vector4(2.0f, 1.0f, 1.0f, 10.0f);      /// < 融合比例

    void Start()
    {

        //初始化时把shader参数设置位当前参数值
        Shader.SetGlobalColor("_GrassWind", mWind);
        Shader.SetGlobalColor("_GrassBlend", mBlendRatio);
    }

    // Update is called once per frame
    void Update()
    {
        //每帧更新shader中风的强度
        Color a;
        a=new Color();
        // The sine swings all four components between +mWind and -mWind; a frequency of 1.5 gives
        // one cycle about every 4.2 seconds.
        a = mWind * Mathf.Sin(Time.realtimeSinceStartup * mGrassWindFrequency);
        // Keeps the fourth value at mWind.w, unscaled by the sine.
        a.a = mWind.w;
        Shader.SetGlobalColor("_GrassWind", a);
        Shader.SetGlobalColor("_GrassBlend", mBlendRatio);
    }
}
