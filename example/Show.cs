/*
 * Builds a text report of a GameObject: its active state, transform and parent, then one line per
 * component listing whichever of a fixed set of public members that component has, then its
 * children's names. Describe finds each member by reflection and passes its value to Format.
 */
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Example
{
    /// <summary>The `show` command: an object's state, its components' visible values and its children.</summary>
    public static class Show
    {
        private static readonly string[] VALUES =
        {
            "enabled", "text", "isOn", "texture", "sprite", "color", "sharedMesh", "mesh", "sharedMaterial", "url",
            "isPlaying", "volume", "clip", "targetTexture", "sizeDelta", "anchoredPosition",
        };

        public static string Describe(GameObject go)
        {
            var sb = new StringBuilder();
            Transform t = go.transform;
            sb.AppendLine(go.name + ": active " + go.activeSelf + (go.activeInHierarchy ? "" : " (inactive in hierarchy)")
                + ", position " + t.position + ", local " + t.localPosition + ", euler " + t.eulerAngles + ", scale " + t.localScale
                + (t.parent != null ? ", parent " + t.parent.name : ""));
            // The plain Transform is skipped because the first line already reports it, but a
            // RectTransform is kept so its sizeDelta and anchoredPosition appear.
            foreach (Component c in go.GetComponents<Component>().Where(c => !(c is Transform) || c is RectTransform))
            {
                sb.Append("  " + c.GetType().Name);
                foreach (string name in VALUES)
                {
                    // Only the first public instance member with that name is read, inherited ones
                    // included.
                    MemberInfo m = c.GetType().GetMember(name, BindingFlags.Public | BindingFlags.Instance).FirstOrDefault();
                    object v = m is PropertyInfo p ? p.GetValue(c) : m is FieldInfo f ? f.GetValue(c) : null;
                    // enabled prints only when not true, so only disabled components show it;
                    // other members print whenever present, even as null.
                    if (m != null && !(name == "enabled" && true.Equals(v))) sb.Append(" " + name + "=" + Format(v));
                }
                sb.AppendLine();
            }
            if (t.childCount > 0)
                sb.AppendLine("  children: " + string.Join(", ", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name)));
            return sb.ToString();
        }

        private static string Format(object v)
        {
            // The bool test treats a destroyed texture as absent, so it falls through and prints
            // "none".
            if (v is Texture tex && tex) return "'" + tex.name + "' " + tex.width + "x" + tex.height;
            // A texture slot is listed only when the material has a texture in it.
            if (v is Material mat && mat)
                return "'" + mat.name + "' color " + mat.color + string.Concat(new[] { "_MainTex", "_EyeMakeup" }
                    .Where(n => mat.GetTexture(n) != null).Select(n => " " + n + " '" + mat.GetTexture(n).name + "'"));
            if (v is Object o) return o ? "'" + o.name + "'" : "none";
            return v == null ? "null" : "'" + v + "'";
        }
    }
}
