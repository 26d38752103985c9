// Stand-in for Vectrosity's VectorLine, a line renderer: inert. It keeps its points, colour, width and
// the GameObject that would carry the mesh, and draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine
	{
		private static Camera renderTextureCamera;

		public string name;
		public Vector2[] points2;
		public Color color;
		public float lineWidth;
		public int depth;
		public GameObject vectorObject;

		public VectorLine(string name, Vector2[] points, Color color, Object lineMaterial, float width)
		{
			this.name = name;
			this.points2 = points;
			this.color = color;
			this.lineWidth = width;
			this.vectorObject = new GameObject("Vector " + name);
		}

		public int layer
		{
			get { return vectorObject.layer; }
			set { vectorObject.layer = value; }
		}

		public void Resize(Vector2[] points)
		{
			points2 = points;
		}

		// Places the points evenly on a circle of the given radius around origin, closing the loop.
		public void MakeCircle(Vector2 origin, float radius)
		{
			int segments = points2.Length - 1;
			for (int i = 0; i < points2.Length; i++)
			{
				float angle = 2f * Mathf.PI * i / segments;
				points2[i] = new Vector2(origin.x + Mathf.Cos(angle) * radius, origin.y + Mathf.Sin(angle) * radius);
			}
		}

		public void Draw()
		{
		}

		// Makes the camera that vector lines render with draw into the texture.
		public static Camera SetCameraRenderTexture(RenderTexture texture, Color background, bool clear)
		{
			if (renderTextureCamera == null)
			{
				renderTextureCamera = new GameObject("VectorCam").AddComponent<Camera>();
			}
			renderTextureCamera.targetTexture = texture;
			renderTextureCamera.backgroundColor = background;
			return renderTextureCamera;
		}

		// A null texture ends drawing into a texture.
		public static void SetCameraRenderTexture(RenderTexture texture)
		{
			if (renderTextureCamera != null)
			{
				renderTextureCamera.targetTexture = texture;
			}
		}

		public static void Destroy(ref VectorLine line)
		{
			if (line != null)
			{
				Object.Destroy(line.vectorObject);
				line = null;
			}
		}

		public static void Destroy(List<VectorLine> lines)
		{
			foreach (VectorLine line in lines)
			{
				if (line != null)
				{
					Object.Destroy(line.vectorObject);
				}
			}
		}
	}
}
