using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Destroys this pop-up after a lifetime that depends on how long the text in its first child is.
/// </summary>
public class AutoDestory : MonoBehaviour {
    float times;
    float lasttime;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Only the first child is read, and it must have a Text component or GetComponent returns
        // null and this throws.
        if (this.transform.childCount > 0)
        {
            // Text shorter than 5 characters lasts 0.6 s, 5 to 9 characters 0.75 s, longer 0.95 s.
            if (this.transform.GetChild(0).gameObject.GetComponent<Text>().text.Length < 5)
            {
                lasttime = 0.6f;
            }
            else if (this.transform.GetChild(0).gameObject.GetComponent<Text>().text.Length >= 5
                && this.transform.GetChild(0).gameObject.GetComponent<Text>().text.Length < 10)
            {
                lasttime = 0.75f;
            }
            else
            {
                lasttime = 0.95f;
            }
        }
        else
        {
            // With no children the pop-up lasts 0.5 s.
            lasttime = 0.5f;
        }

        if (this.gameObject.activeInHierarchy)
        {
            // The timer is never reset, because the object is destroyed once it runs out.
            times += Time.deltaTime;
            if (times > lasttime)
            {
                Destroy(this.gameObject);
            }
        }
	}
}
