/*
 * Shows one of the grils objects at a time and plays its animation. Each SetMan call cancels any
 * pending switch and schedules a switch to the third object a second later, so it keeps replaying
 * that one every second.
 */
using UnityEngine;

public class Gril : MonoBehaviour {
    public GameObject[] grils;

	void SetMan2()
    {
        SetMan(3);
    }

    public void SetMan(int index)
    {
        CancelInvoke();
        Invoke("SetMan2", 1);
        for (int i = 0; i < grils.Length; i++)
        {
            grils[i].SetActive(false);
            // index is 1-based: SetMan(1) shows grils[0].
            if (i == index-1)
            {
                grils[i].SetActive(true);
                grils[i].GetComponent<Animator>().Play(0);
            }
        }
    }
}
