// Stand-in for the iTween plug-in: MoveTo as a tween component on the moving object, driven by its Update.
using System.Collections;
using UnityEngine;

/// <summary>Tweens; one iTween component per moving object runs its current MoveTo.</summary>
public class iTween : MonoBehaviour
{
    public enum EaseType { easeOutQuint }

    bool mIsLocal;
    Vector3 mFrom, mTo;
    float mTime, mElapsed;

    /// <summary>Arguments as name/value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Moves the object to "position" (local when "islocal") over "time" seconds, eased by easeOutQuint
    /// (the one "easeType" there is).</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = target.GetComponent<iTween>();
        if (tween == null)
            tween = target.AddComponent<iTween>();
        tween.mIsLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
        tween.mFrom = tween.mIsLocal ? target.transform.localPosition : target.transform.position;
        tween.mTo = (Vector3)args["position"];
        tween.mTime = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
        tween.mElapsed = 0f;
        tween.enabled = true;
    }

    /// <summary>Ends the object's tween where it is.</summary>
    public static void Stop(GameObject target)
    {
        iTween tween = target.GetComponent<iTween>();
        if (tween != null)
            tween.enabled = false;
    }

    void Update()
    {
        mElapsed += Time.deltaTime;
        float t = mTime > 0f ? Mathf.Clamp01(mElapsed / mTime) : 1f;
        Vector3 position = Vector3.Lerp(mFrom, mTo, 1f - Mathf.Pow(1f - t, 5f));
        if (mIsLocal)
            transform.localPosition = position;
        else
            transform.position = position;
        if (t >= 1f)
            enabled = false;
    }
}
