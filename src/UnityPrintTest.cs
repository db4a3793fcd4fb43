/*
 * Sends a numbered test line to the scroll log on each Space press, starting at 0.
 */
using UnityEngine;

public class UnityPrintTest : MonoBehaviour
{
    private int count;

    private void Start ()
    {
        
    }

	private void Update ()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            YaSingleMono<StayBackground>.Instance.UnityPrintScroll("~~~~~~~~~~~~~~" + count++);
        }
    }
}
