/*
 * Manages the materials on the Zhuan object: at Awake each material's shader is looked up again by
 * its own name. SetTexture then fills the materials using "Unlit/Texture", and SetZhuanfengcolor
 * tints those using "Unlit/Color" unless NoZhuanFeng is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConventionMode : MonoBehaviour {

    public float WidthScale;//模特显示的宽高比
    public float HeightScale;
    public GameObject  Zhuan;//转圈 
    public bool NoZhuanFeng = false;

    void Awake()
    {
        for (int i = 0; i < Zhuan.GetComponent<MeshRenderer>().materials.Length; i++)
        {
            Zhuan.GetComponent<MeshRenderer>().materials[i].shader = Shader.Find(Zhuan.GetComponent<MeshRenderer>().materials[i].shader.name);
        }
    }


    public  void SetTexture(Texture Tex)
    {
        for (int i = 0; i < Zhuan.GetComponent<MeshRenderer>().materials.Length; i++)
        {
            // Only materials with exactly this shader name change; all others keep their texture.
            if (Zhuan.GetComponent<MeshRenderer>().materials[i].shader.name == "Unlit/Texture")
            {
                Zhuan.GetComponent<MeshRenderer>().materials[i].mainTexture = Tex;
            }
        }
    }

    public  void SetZhuanfengcolor(Color clr)
    {
        if (!NoZhuanFeng)
        {
            for (int i = 0; i < Zhuan.GetComponent<MeshRenderer>().materials.Length; i++)
            {
                if (Zhuan.GetComponent<MeshRenderer>().materials[i].shader.name == "Unlit/Color")
                {
                    Zhuan.GetComponent<MeshRenderer>().materials[i].color = clr;
                }
            }
        }
    }
}
