/*
 * Moves a pointer object through timed iTween steps to show a tap, a repeated drag or a
 * back-and-forth path. A delayed second ShowHand call hides it again afterwards.
 */
using UnityEngine;

public class Hand : MonoBehaviour {
    bool isDown = false;
    float jgTime = 0.25f;
    bool isClick = true;

	// Use this for initialization
	void Start () {
        ShowHand();
	}
	
	// Update is called once per frame
	void Update () {
        if (isDown)
        {
            return;
        }
        if (isClick)
        {
            jgTime -= Time.deltaTime;
            if (jgTime <= 0)
            {
            }
        }
	}

    public void HandClickMove(Vector3 vec1,Vector3 vec2, float delay = 0)
    {
        ShowHand();
        // Zero-duration moves jump to a point at the given delay, and the 1-second moves play the
        // slide. The drag from vec1 to vec2 therefore runs twice before the hand hides.
        iTween.moveTo(this.gameObject, 0f, delay, vec1);
        isDown = true;
        iTween.moveTo(this.gameObject, 1f, 0 + delay, vec2);
        iTween.moveTo(this.gameObject, 0f, 1 + delay, vec1);
        iTween.moveTo(this.gameObject, 1f, 1 + delay, vec2);
        Invoke("ShowHand", 2f + delay);
    }

    public void HandMove(Vector3 vec1, Vector3 vec2, float delay = 0)
    {
        ShowHand();
        isDown = true;
        // Every step has zero duration, so the hand jumps between the two points once per second,
        // four times.
        iTween.moveTo(this.gameObject, 0f, delay, vec1);
        iTween.moveTo(this.gameObject, 0f, 1 + delay, vec2);
        iTween.moveTo(this.gameObject, 0f, 2 + delay, vec1);
        iTween.moveTo(this.gameObject, 0f, 3 + delay, vec2);
        // Invoke uses the method name as a string, so renaming ShowHand silently stops these
        // timers.
        Invoke("ShowHand", 4f + delay);
    }

    public void HandClick(Vector3 vec1)
    {
        ShowHand();
        iTween.moveTo(this.gameObject, 0f, 0, vec1);
        isDown = true;
        Invoke("ShowHand", 2f);
    }

    void ShowHand()
    {
        // Inverts the object's active state, so the first call shows the hand and the delayed call
        // hides it.
        this.gameObject.SetActive(!isActiveAndEnabled);
    }

    void SetIsDown()
    {
        isDown = !isDown;
    }

    void SetIsClick()
    {
        isClick = !isClick;
    }
}
