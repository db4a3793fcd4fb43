using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The device's touch screen: `touch x y` or `touch tap x y` (one finger down, then up), `touch drag x1 y1
    /// x2 y2 [frames]`, `touch pinch cx cy d1 d2 [frames]` (two fingers apart from d1 to d2 pixels), `touch
    /// twist cx cy radius degrees [frames]` (two fingers turning). Each step runs one frame.
    /// </summary>
    public static class Touches
    {
        public static void Run(string[] w)
        {
            string kind = char.IsLetter(w[0][0]) ? w[0] : "tap";
            float[] n = w.Skip(kind == w[0] ? 1 : 0).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            int frames = 5;
            switch (kind)
            {
                case "tap":
                    Play(1, 1, (f, t) => new Vector2(n[0], n[1]));
                    break;
                case "drag":
                    if (n.Length > 4) frames = (int)n[4];
                    Play(1, frames, (f, t) => new Vector2(n[0] + (n[2] - n[0]) * t, n[1] + (n[3] - n[1]) * t));
                    break;
                case "pinch":
                    if (n.Length > 4) frames = (int)n[4];
                    Play(2, frames, (f, t) => new Vector2(n[0] + (f == 0 ? -0.5f : 0.5f) * (n[2] + (n[3] - n[2]) * t), n[1]));
                    break;
                case "twist":
                    if (n.Length > 4) frames = (int)n[4];
                    Play(2, frames, (f, t) =>
                    {
                        float a = (n[3] * t + (f == 0 ? 0 : 180)) * Mathf.Deg2Rad;
                        return new Vector2(n[0] + n[2] * Mathf.Cos(a), n[1] + n[2] * Mathf.Sin(a));
                    });
                    break;
                default:
                    throw new ArgumentException("touch tap|drag|pinch|twist");
            }
        }

        /// <summary>Fingers go down at t = 0, move over the frames to t = 1, then lift.</summary>
        private static void Play(int fingers, int frames, Func<int, float, Vector2> at)
        {
            Vector2[] last = new Vector2[fingers];
            for (int step = 0; step <= frames + 1; step++)
            {
                float t = Math.Min(step, frames) / (float)frames;
                Touch[] touches = new Touch[fingers];
                for (int f = 0; f < fingers; f++)
                {
                    Vector2 p = at(f, t);
                    touches[f] = new Touch
                    {
                        fingerId = f,
                        position = p,
                        deltaPosition = step == 0 ? Vector2.zero : p - last[f],
                        phase = step == 0 ? TouchPhase.Began : step > frames ? TouchPhase.Ended : TouchPhase.Moved,
                    };
                    last[f] = p;
                }
                Input.SetTouches(touches);
                Input.mousePosition = touches[0].position;
                Host.RunFrame();
            }
            Input.SetTouches();
            Host.RunFrame();
        }
    }
}
