/*
 * Finds its own SpriteRenderer at start and logs the current sprite every frame while that
 * renderer exists.
 */
using UnityEngine;

public class GetEndTime : MonoBehaviour
{
    public SpriteRenderer sprender;
    public HomePreview homePreview;
    private Material changeMat;

    void Start()
    {
        sprender = transform.GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (sprender != null)
        {
            Debug.Log(sprender.sprite);
        }
    }
}
