/*
 * When export is ticked, in the editor or at runtime, Update writes each child mesh's vertex count
 * to Resources/UVOutput.txt. It also writes each vertex position with its second UV, then clears
 * the flag so the export runs once.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class LightmapUVs : MonoBehaviour {

	public bool export;
	
	// Update is called once per frame
	void Update () {
		if( export == true )
		{
			var childMeshes = base.GetComponentsInChildren<MeshFilter>();
			var t = "";
			
			for( int i=0; i<childMeshes.Length;++i )
			{
				var mesh = childMeshes[i].sharedMesh;
				t+="Count:\t"+mesh.vertexCount+"\n";
				// Vertices are listed up to the uv2 length, so a mesh without a second UV set
				// writes only its count.
				for(int j=0;j < mesh.uv2.Length;++j )
				{
					t+="\tVert\tindex:\t"+j;
					t+="\tP\tx:\t"+mesh.vertices[j].x+"\t y:\t"+mesh.vertices[j].y+"\t z:\t"+mesh.vertices[j].z+"\n";
					t+="\tUV\tx:\t"+mesh.uv2[j].x+"\t y:\t"+mesh.uv2[j].y+"\n";
				}
			}
			
			var path = Application.dataPath+"/Resources/UVOutput.txt";

            var sw = new System.IO.StreamWriter(path);
            sw.Write(t);
            sw.Flush();
            sw.Close();
			export = false;
		}
	}
}
