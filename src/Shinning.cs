/*
 * Pulses the alpha of this object's CanvasGroup while the treasure panel is active. The alpha
 * rises to 1, falls below 0.25 at flashSpeed per second, then reverses.
 */
using UnityEngine;
using UnityEngine.UI;

public class Shinning : MonoBehaviour {
    private CanvasGroup moonCanvasGroup;
    public float flashSpeed = 0.5f;
    private bool isOn = true;
    private float maxAlpha = 1f;
    private float minAlpha = 0.25f;
    // Use this for initialization
    void Start()
    {
        moonCanvasGroup = GetComponent<CanvasGroup>();
    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.Instance.PanelTreasure.activeInHierarchy)
        {
            // isOn sets the direction. At 0.5 per second, each swing between 0.25 and 1 takes
            // about 1.5 seconds.
            if (moonCanvasGroup.alpha < maxAlpha && isOn)
            {
                moonCanvasGroup.alpha += flashSpeed * Time.deltaTime;
            }
            else
            {
                isOn = false;
                moonCanvasGroup.alpha -= flashSpeed * Time.deltaTime;
                
                if (moonCanvasGroup.alpha < minAlpha)
                {
                    isOn = true;
                }
            }
        }        
    }
}
