/*
 * Draws a five-axis radar chart of growth values into a 512x512 temporary RenderTexture and shows
 * it on a raw image. InitValue finds the child camera and swaps out any texture from an earlier
 * call. It then scales each input to sqrt(v)*50, clamped to 1..100, and points the camera at the
 * texture. drawRadar then rebuilds five triangle meshes on the children named "0" to "4", each
 * spanning from the origin to two neighbouring axis tips. OnDestroy gives the texture back to
 * Unity's temporary pool.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class RadarMap : MonoBehaviour
{
    //坐标点系数
    readonly float m_PI = 3.1415925f;
    public float m_CommanderValueGrowUp;//指挥
    public float m_ForceGrowUp;//武力
    public float m_PoliticalGrowUp;//政治
    public float m_CharmGrowUp;//魅力

    // Use this for initialization
    void Start()
    {

    }

    public float m_IntelligenceGrowUp;  //智力
    public GameObject[] ga;
    RenderTexture m_RenderTexture = null;
    Camera m_RenderCamera;

    readonly float MaxValue = 4f; //平方开根号 最大数字

    public void InitValue(
        float commanderValueGrowUp,
        float forceGrowUp,
        float politicalGrowUp,
        float charmGrowUp,
        float intelligenceGrowUp,
        AorRawImage image
    )
    {

        // The camera is looked up once and then cached across later InitValue calls.
        if (null == m_RenderCamera)
        {
            m_RenderCamera = transform.GetComponentInChildren<Camera>();
        }
        // The earlier texture is released before a new one is taken, so repeated InitValue calls
        // hold only one temporary texture.
        if (null != m_RenderTexture)
        {
            RenderTexture.ReleaseTemporary(m_RenderTexture);
            m_RenderTexture = null;
        }
        if (null == m_RenderTexture)
        {
            m_RenderTexture = RenderTexture.GetTemporary(512, 512, 24, RenderTextureFormat.ARGB32);
            m_RenderTexture.hideFlags = HideFlags.HideAndDontSave;
            m_RenderTexture.anisoLevel = 1;
            m_RenderTexture.wrapMode = TextureWrapMode.Repeat;
            m_RenderTexture.filterMode = FilterMode.Point;
            m_RenderTexture.antiAliasing = 1;
        }

        //按比例转化数值
        m_CommanderValueGrowUp = (Mathf.Sqrt(commanderValueGrowUp) * 0.5f) * 100f;
        // Each line maps v to sqrt(v)*0.5*100. Example: 4 gives 2*50=100, 1 gives 50, 0.25 gives
        // 25, and 0 gives 0, which the clamp below raises to 1.
        m_ForceGrowUp = (Mathf.Sqrt(forceGrowUp) * 0.5f) * 100f;
        m_PoliticalGrowUp = (Mathf.Sqrt(politicalGrowUp) * 0.5f) * 100f;
        m_CharmGrowUp = (Mathf.Sqrt(charmGrowUp) * 0.5f) * 100f;
        m_IntelligenceGrowUp = (Mathf.Sqrt(intelligenceGrowUp) * 0.5f) * 100f;

        //进行值的限定，防止溢出
        m_CommanderValueGrowUp = Mathf.Clamp(m_CommanderValueGrowUp, 1, 100);
        // Inputs above 4 would pass 100 and are capped, so 100 stands for any input of 4 or more.
        // The floor of 1 keeps every axis tip off the origin.
        m_ForceGrowUp = Mathf.Clamp(m_ForceGrowUp, 1, 100);
        m_PoliticalGrowUp = Mathf.Clamp(m_PoliticalGrowUp, 1, 100);
        m_CharmGrowUp = Mathf.Clamp(m_CharmGrowUp, 1, 100);
        m_IntelligenceGrowUp = Mathf.Clamp(m_IntelligenceGrowUp, 1, 100);

        // The camera renders into the texture, and the image shows it with an opaque white tint.
        m_RenderCamera.targetTexture = m_RenderTexture;
        if (null != image)
        {
            image.texture = m_RenderTexture;
            image.color = new Color(1, 1, 1, 1);
        }

        drawRadar();
    }

    void drawRadar()
    {
        // The array is rebuilt on every draw from children named "0".."4"; a missing child throws
        // here.
        ga = new GameObject[5];
        for (int i = 0; i < ga.Length; i++)
        {
            ga[i] = transform.Find(i + "").gameObject;
        }

        // Triangle between the Commander tip (straight up, 0,value) and the Charm tip (-cos18°,
        // sin18°). The following calls walk clockwise through Political, Intelligence and Force.
        InitMeshFilter(ga[4].GetComponent<MeshFilter>(), Vector3.zero, new Vector3(0, m_CommanderValueGrowUp, 0), new Vector3(-float.Parse(Math.Cos(m_PI / 10).ToString()) * m_CharmGrowUp, float.Parse(Math.Sin(m_PI / 10).ToString()) * m_CharmGrowUp, 0));
        InitMeshFilter(ga[3].GetComponent<MeshFilter>(), Vector3.zero, new Vector3(-float.Parse(Math.Cos(m_PI / 10).ToString()) * m_CharmGrowUp, float.Parse(Math.Sin(m_PI / 10).ToString()) * m_CharmGrowUp, 0), new Vector3(-float.Parse(Math.Cos(3 * m_PI / 10).ToString()) * m_PoliticalGrowUp, -float.Parse(Math.Sin(3 * m_PI / 10).ToString()) * m_PoliticalGrowUp, 0));
        InitMeshFilter(ga[2].GetComponent<MeshFilter>(), Vector3.zero, new Vector3(-float.Parse(Math.Cos(3 * m_PI / 10).ToString()) * m_PoliticalGrowUp, -float.Parse(Math.Sin(3 * m_PI / 10).ToString()) * m_PoliticalGrowUp, 0), new Vector3(float.Parse(Math.Cos(3 * m_PI / 10).ToString()) * m_IntelligenceGrowUp, -float.Parse(Math.Sin(3 * m_PI / 10).ToString()) * m_IntelligenceGrowUp, 0));
        InitMeshFilter(ga[1].GetComponent<MeshFilter>(), Vector3.zero, new Vector3(float.Parse(Math.Cos(3 * m_PI / 10).ToString()) * m_IntelligenceGrowUp, -float.Parse(Math.Sin(3 * m_PI / 10).ToString()) * m_IntelligenceGrowUp, 0), new Vector3(float.Parse(Math.Cos(m_PI / 10).ToString()) * m_ForceGrowUp, float.Parse(Math.Sin(m_PI / 10).ToString()) * m_ForceGrowUp, 0));
        // Joins Force back to Commander, closing the pentagon.
        InitMeshFilter(ga[0].GetComponent<MeshFilter>(), Vector3.zero, new Vector3(float.Parse(Math.Cos(m_PI / 10).ToString()) * m_ForceGrowUp, float.Parse(Math.Sin(m_PI / 10).ToString()) * m_ForceGrowUp, 0), new Vector3(0, m_CommanderValueGrowUp, 0));
    }

    void InitMeshFilter(MeshFilter meshFilter, Vector3 vec0, Vector3 vec1, Vector3 vec2)
    {
        // meshFilter.mesh gives each filter its own mesh instance, so the shared asset is not
        // edited. Each call overwrites it with exactly three vertices and one triangle.
        Mesh mesh = meshFilter.mesh;
        mesh.vertices = new Vector3[] { vec0, vec1, vec2 };
        mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1) };
        mesh.RecalculateNormals();
        mesh.triangles = new int[] { 2, 1, 0 };
    }

    void OnDestroy()
    {
        // Matches the GetTemporary in InitValue; the field is cleared so no released texture stays
        // referenced.
        RenderTexture.ReleaseTemporary(m_RenderTexture);
        m_RenderTexture = null;
    }
}
