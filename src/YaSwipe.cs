/*
 * Drives a horizontally paged carousel. Dragging records the pointer's horizontal speed, and
 * ending the drag chooses the previous, current or next page from the content's position and that
 * speed. Each move tweens content to x = -lastIndex * 1242 over 0.3 s with iTween and shows panel
 * during the move. About 0.35 s later FinishMove hides panel, and when lastIndex has reached an
 * end page it jumps content without animation to the matching page at the other end.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class YaSwipe : MonoBehaviour,IDragHandler,IEndDragHandler
{
    public RectTransform content;
    int sigleWidth;
    int lastIndex = 2;
    int musicIndex;
    float speed;
    public float swipSpeed = 400f;
    public GameObject panel;
    void Start()
    {
        panel.SetActive(false);
        musicIndex = 0;
        sigleWidth = ((int)GetComponent<RectTransform>().sizeDelta.x);
    }


    public void OnDrag(PointerEventData eventData)
    {
        StopAllCoroutines();
        // Pixels per second of the latest drag event; for example, 10 px in a 0.016 s frame gives
        // 625, which is above the default swipSpeed of 400.
        speed = eventData.delta.x / Time.deltaTime;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Integer division truncates toward zero: with sigleWidth 1242 and x = -2500, (-2500 -
        // 621) / 1242 gives -2, so index is 2.
        int index = Mathf.Abs(((int)content.localPosition.x - sigleWidth / 2) / sigleWidth);


        if (index == lastIndex)
        {
            if (Mathf.Abs(speed) < swipSpeed)
            {
                MoveCur();

            }
            else
            {
                if (speed > 0)
                {
                    MovePrev();
                }
                else
                {
                    MoveNext();
                }
            }

        }
        else if (index > lastIndex)
        {
            MoveNext();
        }
        else if (index < lastIndex)
        {
            MovePrev();
        }
    }

    void FinishMove()
    {
        panel.SetActive(false);
        // Wraps the strip. With 7 children, landing on page 1 jumps to page 4, and landing on page
        // 5 jumps to page 2.
        if (lastIndex <= 1)
        {
            print("left? lastIndex:" + lastIndex);
            iTween.Stop(content.gameObject);
            lastIndex = content.childCount - 3;
            Vector3 pos = content.localPosition;
            pos.x = -lastIndex * 1242;
            content.localPosition = pos;
            return;
        }
        else if (lastIndex >= content.childCount - 2)
        {
            print("right? lastIndex:" + lastIndex);
            iTween.Stop(content.gameObject);
            lastIndex = 2;
            Vector3 pos = content.localPosition;
            pos.x = -lastIndex * 1242;
            content.localPosition = pos;
            return;
        }

        }
    public void MoveNext()
    {
        lastIndex++;
        musicIndex++;
        MoveCur();
    }

    public void MovePrev()
    {
        lastIndex--;
        musicIndex--;
        MoveCur();
    }
    public void MoveCur()
    {
        Vector3 pos = content.localPosition;
        pos.x = -lastIndex * 1242;
        panel.SetActive(true);
        iTween.MoveTo(content.gameObject, iTween.Hash("islocal", true, "position", pos, "time", 0.3f, "easeType", iTween.EaseType.easeOutQuint));
        // Invoke looks FinishMove up by name, so renaming that method stops the hide-and-wrap step
        // without a compile error.
        Invoke("FinishMove",0.35f);
    }
}
