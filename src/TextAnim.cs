/*
 * While active, shows child 1's text with a cycling row of dots and advances child 2's slider by
 * elapsed seconds. When the slider reaches its maximum, the object deactivates itself and clears
 * its cached state so the next activation starts over.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextAnim : MonoBehaviour
{
    public float speed;

    private float elapsed;
    private int dotcount;
    private string text = string.Empty;
    private string dots = "·";

    private void Update()
    {
        if (gameObject.activeInHierarchy)
        {
            // The base text is cached once so dots are never appended to already dotted text.
            if (text == string.Empty) text = transform.GetChild(1).GetComponent<Text>().text;
            transform.GetChild(1).GetComponent<Text>().text = text + dots;
            elapsed += Time.deltaTime;
            if (elapsed > speed)
            {
                // dots starts at one dot and grows by one per tick; once dotcount reaches 5 it
                // restarts at a single dot.
                if (dotcount >= 5)
                {
                    dots = string.Empty;
                    dotcount = 0;
                }

                dots += "·";
                dotcount++;
                elapsed = 0;
            }

            if (transform.GetChild(2).GetComponent<Slider>().value < transform.GetChild(2).GetComponent<Slider>().maxValue)
                transform.GetChild(2).GetComponent<Slider>().value += Time.deltaTime;
            if (transform.GetChild(2).GetComponent<Slider>().value >= transform.GetChild(2).GetComponent<Slider>().maxValue)
            {
                gameObject.SetActive(false);
                elapsed = 0;
                dotcount = 0;
                text = string.Empty;
                dots = "·";
            }
        }
    }
}
