/*
 * Two xUnit tests drive LayoutAddon and StagingToolbarPin through the stub's frame step and check
 * widget centres after each step. The first docks both widgets and then undoes the docking for an
 * open map, a hidden bar and a destroyed pin. The second covers a launcher that appears late, the
 * 30% limit and settings read from a file.
 */
using System.IO;
using KSP.UI.Screens;
using KSP.UI.Screens.Flight;
using UnityEngine;
using Xunit;
using ZThemeKSP2Layout;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PinTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the map and screen are reset before each test,
    /// but Cfg is not reset.
    /// </summary>
    public PinTests() { MapView.MapIsEnabled = false; Screen.width = 1920; Screen.height = 1080; }

    static RectTransform Widget(float x, float y)
    {
        var rt = (RectTransform)new GameObject("widget", typeof(RectTransform)).transform;
        rt.position = new Vector3(x, y, 0);
        rt.sizeDelta = new Vector2(200, 40);
        return rt;
    }

    /// <summary>
    /// Compares both coordinates as one tuple with exact float equality.
    /// </summary>
    static void At(RectTransform rt, float x, float y) => Assert.Equal((x, y), (rt.position.x, rt.position.y));

    [Fact]
    public void Start_DocksBothWidgets_WhichGoBackWhileMapOpen_BarHidden_OrPinDestroyed()
    {
        Cfg.pinStagingLeft = true;   // the shipped settings file turns it off
        ApplicationLauncher.Instance = new ApplicationLauncher { launcherSpace = Widget(1500, 20) };
        var comms = Widget(960, 540);
        TelemetryUpdate.Instance = comms.gameObject.AddComponent<TelemetryUpdate>();
        var stack = Widget(1000, 300);
        StageManager.Instance = stack.gameObject.AddComponent<StageManager>();
        new GameObject("LayoutAddon").AddComponent<LayoutAddon>();
        GameObject.Step(0.1f);
        At(comms, 300 + 8 + 100, 1080 - 14);   // 8 px right of the bar, on its middle
        // The launcher at 1500 with width 200 has its left edge at 1400, so the centre is 1400 − 6
        // − 100 = 1294.
        At(stack, 1400 - 6 - 100, 300);        // right edge 6 px left of the launcher
        MapView.MapIsEnabled = true;
        GameObject.Step(0.1f);
        // With the map open, both widgets are back at the positions they were built with.
        At(comms, 960, 540);
        At(stack, 1000, 300);
        MapView.MapIsEnabled = false;
        BreadcrumbBar.Bar.gameObject.SetActive(false);
        GameObject.Step(0.1f);
        At(comms, 960, 540);
        BreadcrumbBar.Bar.gameObject.SetActive(true);
        GameObject.Step(0.1f);
        GameObject.Destroy(comms.gameObject);
        // After the pin is destroyed, the widget stays at its own position.
        At(comms, 960, 540);
    }

    [Fact]
    public void StagingToolbarPin_FindsLateLauncherOncePerSecond_NeverLeftOf30Percent_OrAtGapFromSettingsFile()
    {
        ApplicationLauncher.Instance = null;
        var stack = Widget(1000, 300);
        stack.gameObject.AddComponent<StagingToolbarPin>();
        // No launcher exists during the first half second.
        GameObject.Step(0.5f);
        ApplicationLauncher.Instance = new ApplicationLauncher { launcherSpace = Widget(200, 20) };
        GameObject.Step(0.5f);
        // The launcher has existed for only half a second, so the stack has not moved yet.
        At(stack, 1000, 300);
        GameObject.Step(0.6f);
        // The launcher's left edge at 100 would push the stack off-screen, so its right edge is
        // held at 576 and its centre at 476.
        At(stack, 576 - 100, 300);   // 30% of 1920
        var path = Path.GetTempFileName();
        // The file has two lines that don't parse and one unknown key.
        File.WriteAllText(path, "pinStagingLeft = true\nstagingLeftGap = wide\nstagingLeftGap = 1 = 2\nnoSuchSetting = 3\n");
        Cfg.Load(path + ".missing");
        Cfg.Load(path);
        GameObject.Step(0.1f);
        // Pinned left at the 6 px gap, the centre is 6 + 100 = 106.
        At(stack, 6 + 100, 300);   // the gap that didn't parse keeps its value
    }
}
