/*
 * Scrolls a texture offset on one of the renderer's materials each frame, moving against
 * uvAnimationRate times speed.
 */
using UnityEngine;

public class AnimatedUVs : MonoBehaviour
{
    public int materialIndex = 0;
    public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
    public string textureName = "_MainTex";
    public float speed = 1;

    public Vector2 uvOffset = new Vector2(1.0f, 0.0f);

    public bool wrap = true;


   void LateUpdate ()
   {
        uvOffset -= (uvAnimationRate * Time.deltaTime * speed);

	    if(wrap)
        {
            // With wrap on, each axis snaps to 1 once below 0: for example, 0.02 minus 0.05 gives
            // -0.03, which becomes 1.
            if (uvOffset.x < 0)
                uvOffset.x = 1;

            if (uvOffset.y < 0)
                uvOffset.y = 1;
        }


        if (renderer.enabled)
        {
            renderer.materials[materialIndex].SetTextureOffset(textureName, uvOffset);
        }   
   }
}
