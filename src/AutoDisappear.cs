using UnityEngine;

/// <summary>
/// Hides this object after lasttime seconds. It can be shown again later and will reuse the same
/// timer.
/// </summary>
public class AutoDisappear : MonoBehaviour {
    float times;
    public float lasttime;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (this.gameObject.activeInHierarchy)
        {
            times += Time.deltaTime;
            if (times > lasttime)
            {
                // The timer is reset before hiding, so the next time the object is shown it gets a
                // full lasttime again.
                times = 0;
                this.gameObject.SetActive(false);
            }
        }
	}
}
