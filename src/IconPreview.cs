/*
 * On wake, adds one child UI Image per sprite in icons beneath this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconPreview : MonoBehaviour
{
    public Sprite[] icons;
    private GameObject icon;

    private void Awake()
    {
        for (var i = 0; i < icons.Length; i++)
        {
            // Overwritten each pass; afterwards icon holds only the last child created.
            icon = new GameObject("icon" + i);
            icon.transform.SetParent(gameObject.transform);
            icon.AddComponent<RectTransform>();
            icon.AddComponent<Image>();
            icon.GetComponent<Image>().sprite = icons[i];
        }
    }

    private void Update()
    {
    }
}
