/*
 * Caches the SpriteRenderer in Start, so Start must run first; each OnMouseEventFromFungus call
 * then sets a random hue with saturation and value drawn from 0.7 to 0.9.
 */
using UnityEngine;

namespace Fungus.Examples
{
    public class SpriteColorChangeFromFungusMouseEvent : MonoBehaviour
    {
        SpriteRenderer rend;

        void Start()
        {
            rend = GetComponent<SpriteRenderer>();
        }

        void OnMouseEventFromFungus()
        {
            rend.color = Color.HSVToRGB(
                Random.value, 
                Random.Range(0.7f, 0.9f), 
                Random.Range(0.7f, 0.9f));
        }
    }
}
