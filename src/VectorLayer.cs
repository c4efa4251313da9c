/*
 * Queues line and rectangle drawings and renders them with GL in OnPostRender, which Unity calls
 * on components attached to a camera. Line and Rectangle add offset to every point when they queue
 * a job. By default a job lasts one frame and is cleared after drawing, while permanent jobs are
 * drawn every frame and nothing here removes them.
 */
using UnityEngine;
using System.Collections.Generic;

public class VectorLayer : MonoBehaviour
{
	private GameObject obj;
	private MeshRenderer render;
	private Material mat;

	[HideInInspector]
	public Vector3 offset = new Vector3(0,0,0);

	List<VectorDrawing> jobs;
	List<VectorDrawing> permanentJobs;

	public bool disabled = false;

	void Awake()
	{
		
		jobs = new List<VectorDrawing>();
		permanentJobs = new List<VectorDrawing>();
		obj = new GameObject("Debug");
		obj.transform.position = new Vector3(0, 0, -9);
		render = obj.AddComponent<MeshRenderer> ();
		mat = new Material(Shader.Find("Sprites/Default"));
		render.material = mat;
	}

	void Update()
	{
	}
	
	void OnPostRender()
	{	
		if(disabled){
			return;
		}

		GL.PushMatrix ();
		// Pass 0 of the Sprites/Default material made in Awake is used for every job, and the
		// projection is taken from Camera.main.
		mat.SetPass (0);
		GL.LoadProjectionMatrix (Camera.main.projectionMatrix);		

		foreach (VectorDrawing job in jobs) {			
			job.Draw();
		}

		foreach (VectorDrawing job in permanentJobs) {			
			job.Draw();
		}

		jobs.Clear ();
		GL.PopMatrix ();
	}


	public void Line(Vector3 a, Vector3 b, Color c, int width=1, bool permanent=false)
	{
		VectorDrawing line = new VectorLine(c, new Vector3[]{a + offset,b + offset}, width);

		if(!permanent){
			jobs.Add(line);
		}else{
			permanentJobs.Add(line);
		}
	}

	public void Rectangle(Rect rect, Color c, int width=1, bool permanent=false)
	{
		// Five points, the last repeating the first, so the outline closes in four segments.
		VectorDrawing rectangle = new VectorLine(c, new Vector3[]{new Vector3(rect.x, rect.y) + offset, 
		                                                         new Vector3(rect.x + rect.width, rect.y) + offset,
		                                                         new Vector3(rect.x + rect.width, rect.y + rect.height) + offset,
		                                                         new Vector3(rect.x , rect.y + rect.height) + offset,
		                                                         new Vector3(rect.x, rect.y) + offset}, width);

		if(!permanent){
			jobs.Add(rectangle);
		}else{
			permanentJobs.Add(rectangle);
		}
	}
}


public class VectorDrawing
{
	public Color c;

	public VectorDrawing()
	{
	}

	public virtual void Draw() {		
	}
}


public class VectorLine:VectorDrawing{
	public int width=1;
	public Vector3[] p;

	public VectorLine(Color c, Vector3[] p, int width){
		this.c = c;
		this.p = p;
		this.width = width;
	}

	public override void Draw()
	{
		GL.Color (c);	

		int amount = p.Length - 1;

		// Width 1 draws hairline GL lines with one vertex pair per segment; any other width draws
		// one quad per segment.
		if (width ==1) {					
			GL.Begin (GL.LINES);			
			for(int i = 0; i < amount; i++){
				GL.Vertex(p[i]);
				GL.Vertex(p[i+1]);
			}
		} else {
			GL.Begin(GL.QUADS);
			
			for(int i = 0; i < amount; i++) {
				// right is the segment direction turned a quarter turn and scaled to width, so
				// each quad is 2*width thick. Example: a (0,0), b (10,0), width 2 gives right
				// (0,-2) and corners (0,2), (0,-2), (10,-2), (10,2).
				var right = (new Vector3(p[i+1].y, p[i].x, p[i].z) - new Vector3(p[i].y, p[i+1].x, p[i].z)).normalized * width;
				var a = p[i];
				var b = p[i+1];
				
				GL.Vertex(a - right);
				GL.Vertex(a + right);
				GL.Vertex(b + right);
				GL.Vertex(b - right);
			}
		}
			GL.End();
	}
}
