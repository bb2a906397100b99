/*
 * Asset with three arrays: footstep clips, materials and textures.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Footstep SO", menuName = "Footstep Texture Group", order = 1)]
public class FootstepTextures : ScriptableObject
{
    public AudioClip[] footsteps;
    public Material[] materials;
    public Texture2D[] textures;
}
