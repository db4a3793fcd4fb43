/*
 * Removes every child of LastTransform at once, doing nothing when it is unset.
 */
using UnityEngine;

public class ClearItem : MonoBehaviour {

    public Transform LastTransform;

	void Start () {

    }
	

	void Update () {
	
	}

    public void DeletItemIcon()
    {
        if (LastTransform == null)
        {
            return;
        }

        Debug.Log("特征图标count=="+LastTransform.childCount);

        // Iterates from the end so that removals do not shift the indices still to visit.
        for (int i = LastTransform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(LastTransform.GetChild(i).gameObject);

            Debug.Log("删除特征图标=="+i);
        }
    }
}
