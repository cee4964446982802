/*
 * Sets its RectTransform width to the child count times Delta, the x distance from the first child
 * to the second, and leaves the height unchanged. OnEnable runs this after two end-of-frame waits.
 */
using UnityEngine;
using System.Collections;

public class CalculateScrollWidth : MonoBehaviour {
    [ReadOnly]
    public float Delta;

    private void Reset()
    {
        int childCount = transform.childCount;
        // Spacing needs two children; with fewer the previous Delta is kept.
        if (childCount >= 2)
        {
            float firstPosition = transform.GetChild(0).GetComponent<RectTransform>().localPosition.x;
            float secondPosition = transform.GetChild(1).GetComponent<RectTransform>().localPosition.x;
            // Children at x 0 and 150 give Delta 150; with four children the width becomes 600.
            Delta = secondPosition - firstPosition;
        }
        GetComponent<RectTransform>().sizeDelta = new Vector2(Delta * childCount, GetComponent<RectTransform>().sizeDelta.y);
    }

    private void OnEnable()
    {
        StartCoroutine(ExecuteNextFrame());
    }

    IEnumerator ExecuteNextFrame(){
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Reset();
    }
}
