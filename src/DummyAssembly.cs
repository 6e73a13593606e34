using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace ZThemeKSP2Layout
{
    // ---- follow-bar pins ----------------------------------------------------
    // These pin components keep a foreign UI element pushed to a fixed spot
    // every frame, regardless of who else is moving it. Both run in LateUpdate
    // and restore the element's first-seen position while the map is open.

    // Keeps the element just to the right of the BreadcrumbBar panel (8 px gap), vertically
    // centred on it. Falls back to its first-seen position while the map is open or the panel
    // is hidden.
    public class CommsPin : MonoBehaviour
    {
        /// <summary>
        /// Shared across all instances to avoid allocating per frame; fine because LateUpdate runs
        /// on the main thread and the arrays are refilled before each use.
        /// </summary>
        static readonly Vector3[] bc = new Vector3[4], sc = new Vector3[4];
        Vector3 baseline; bool have;

        /// <summary>
        /// Restores the first-seen spot when the pin is removed, so the element isn't left at the
        /// last computed position.
        /// </summary>
        void OnDestroy() { try { if (have) transform.position = baseline; } catch { } }

        void LateUpdate()
        {
            try
            {
                if (!have) { baseline = transform.position; have = true; }   // first frame: remember the startup spot as a fallback
                var panel = BreadcrumbBar.Bar;
                var self  = transform as RectTransform;
                if (panel == null || self == null) return;
                if (MapView.MapIsEnabled || !panel.gameObject.activeInHierarchy) { transform.position = baseline; return; }   // map open / panel hidden: stay put

                panel.GetWorldCorners(bc);
                self .GetWorldCorners(sc);
                Vector3 selfCtr = (sc[0] + sc[2]) * 0.5f;
                float   selfW   = sc[2].x - sc[0].x;
                float   panelMid= (bc[1].y + bc[3].y) * 0.5f;
                Vector3 target  = new Vector3(bc[2].x + 8f + selfW * 0.5f, panelMid, selfCtr.z);   // panel's right edge + gap + half own width, vertically centred on the panel
                // Adds an offset instead of setting the position, so the pivot's location within
                // the rect doesn't matter.
                transform.position += target - selfCtr;   // shift it so its centre sits at the target on both axes
            }
            catch { }
        }
    }

    // Keeps the element at a horizontal spot on the screen. With Cfg.pinStagingLeft its left edge
    // sits Cfg.stagingLeftGap from the screen's left edge; otherwise its right edge sits 6 px left
    // of KSP.UI.Screens.ApplicationLauncher.Instance.launcherSpace, but never left of 30% of the
    // screen width. Falls back to its first-seen position while the map is open.
    public class StagingToolbarPin : MonoBehaviour
    {
        static readonly Vector3[] tc = new Vector3[4], sc = new Vector3[4];
        Vector3 baseline; bool have;
        float findNext;
        RectTransform toolbar;   // KSP.UI.Screens.ApplicationLauncher.Instance.launcherSpace

        void OnDestroy() { try { if (have) transform.position = baseline; } catch { } }

        void LateUpdate()
        {
            try
            {
                if (!have) { baseline = transform.position; have = true; }
                if (MapView.MapIsEnabled) { transform.position = baseline; return; }   // map open: park the staging pin at its baseline
                var self = transform as RectTransform;

                if (Cfg.pinStagingLeft)   // fixed gap from the screen's left edge
                {
                    if (self == null) return;
                    self.GetWorldCorners(sc);
                    Vector3 selfCtr = (sc[0] + sc[2]) * 0.5f;
                    float selfW = sc[2].x - sc[0].x;
                    // Treats the gap as a world x coordinate, which matches screen pixels only in
                    // a screen-space overlay canvas.
                    float stagingTargetX = Cfg.stagingLeftGap + selfW * 0.5f;
                    transform.position += new Vector3(stagingTargetX - selfCtr.x, 0f, 0f);   // nudge it so its left edge sits at the configured gap
                    return;
                }

                if (toolbar == null)   // resolve lazily; the ApplicationLauncher isn't up at scene-load
                {
                    if (Time.unscaledTime < findNext) return;
                    // Retries the lookup at most once per real-time second, and keeps retrying
                    // while paused because unscaled time still advances.
                    findNext = Time.unscaledTime + 1f;
                    if (KSP.UI.Screens.ApplicationLauncher.Instance != null) toolbar = KSP.UI.Screens.ApplicationLauncher.Instance.launcherSpace;
                    if (toolbar == null) return;
                }

                if (self == null) return;
                toolbar.GetWorldCorners(tc);
                self.GetWorldCorners(sc);
                Vector3 selfCtr2 = (sc[0] + sc[2]) * 0.5f;
                float selfW2 = sc[2].x - sc[0].x;
                float target = tc[0].x - 6f;
                float minTarget = Screen.width * 0.3f;
                // Floor at 30% of screen width: on a 1920-wide screen the right edge never goes
                // left of x=576, even if the launcher sits further left.
                if (target < minTarget) target = minTarget;
                // Moves only on x, so the right edge lands at target. Example: launcher left edge
                // at x=1400 gives target 1394; a 200-wide element centred at 1000 shifts by
                // 1394-100-1000 = +294.
                transform.position += new Vector3(target - selfW2 * 0.5f - selfCtr2.x, 0f, 0f);

            }
            catch { }
        }
    }

    // ---- bar, settings and start --------------------------------------------

    // The breadcrumb bar panel that CommsPin docks beside.
    public static class BreadcrumbBar { public static RectTransform Bar; }

    public static class Cfg
    {
        public static bool pinStagingLeft;
        public static float stagingLeftGap = 6f;

        // Each "name = value" line sets that field; a missing file, bad line or bad value changes nothing.
        public static void Load(string path)
        {
            try
            {
                foreach (var kv in File.ReadAllLines(path).Select(l => l.Split('=')))
                    try
                    {
                        var f = typeof(Cfg).GetField(kv[0].Trim());
                        if (kv.Length == 2) f.SetValue(null, Convert.ChangeType(kv[1].Trim(), f.FieldType, CultureInfo.InvariantCulture));
                    }
                    catch { }
            }
            catch { }
        }
    }

    // The start, made by KSP in each flight scene.
    [KSPAddon(KSPAddon.Startup.Flight, false)]
    public class LayoutAddon : MonoBehaviour
    {
        void Start()
        {
            Cfg.Load(Path.Combine(Path.GetDirectoryName(typeof(Cfg).Assembly.Location), "ZThemeKSP2Layout.cfg"));
            var comms = KSP.UI.Screens.Flight.TelemetryUpdate.Instance;
            if (comms != null)
            {
                var bar = (RectTransform)new GameObject("BreadcrumbBar", typeof(RectTransform)).transform;
                bar.SetParent(comms.transform.parent, false);   // on the CommNet widget's canvas
                bar.sizeDelta = new Vector2(300f, 28f);
                bar.position = new Vector3(150f, Screen.height - 14f, 0f);   // flush in the top-left corner
                BreadcrumbBar.Bar = bar;
                comms.gameObject.AddComponent<CommsPin>();
            }
            var staging = KSP.UI.Screens.StageManager.Instance;
            if (staging != null) staging.gameObject.AddComponent<StagingToolbarPin>();
        }
    }
}
