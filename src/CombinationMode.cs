/*
 * Re-finds, by its own name, the shader of each material on this object's MeshRenderer at Awake,
 * and holds 800 by 800 size fields.
 */
using UnityEngine;

public class CombinationMode : MonoBehaviour {


    public int Width = 800;
	public int Height=800;

    void Awake()
    {
        for(int i =0; i< transform.GetComponent<MeshRenderer>().materials.Length;i++)
        {
            transform.GetComponent<MeshRenderer>().materials[i].shader = Shader.Find(transform.GetComponent<MeshRenderer>().materials[i].shader.name);    
        }
    }

    
}
