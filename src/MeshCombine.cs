/*
 * Merges the meshes of this object and all its children into one new mesh on this object's filter,
 * hides the child objects and adds a collider.
 */
using UnityEngine;

[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
[ExecuteInEditMode]

public class MeshCombine : MonoBehaviour {
	// Use this for initialization
	void Start () {
    MeshFilter[] meshfilter = GetComponentsInChildren<MeshFilter> ();
     CombineInstance[] combine = new CombineInstance[meshfilter.Length];
     for(int i =0; i<meshfilter.Length;i++){
     combine[i].mesh = meshfilter[i].sharedMesh;
     combine[i].transform = meshfilter[i].transform.localToWorldMatrix;
     meshfilter[i].gameObject.active = false;
     
     }
     transform.GetComponent<MeshFilter>().mesh = new Mesh();
     transform.GetComponent<MeshFilter>().mesh.CombineMeshes (combine);
     // The loop also hid this object, since its own filter is among those found; this shows it
     // again.
     transform.gameObject.active = true;
     gameObject.AddComponent<MeshCollider>();
 }
	
	
	// Update is called once per frame
	void Update () {
	
	}
    public void OnInspectorGUI(){
    } 
}
