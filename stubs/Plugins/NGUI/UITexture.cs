// Stand-in for NGUI's UITexture: holds the texture it shows and the shader it is drawn with;
// drawing is inert.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Shader shader;
}
