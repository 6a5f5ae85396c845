// Stand-in for NGUI's UITexture, the textured widget: its texture alone.
using UnityEngine;

public class UITexture : MonoBehaviour
{
    public Texture mainTexture;
}
