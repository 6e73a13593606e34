/*
 * Builds a 1920 by 1080 screen with a CommNet widget at top centre, a staging stack near the right
 * and a launcher strip at the right edge, and registers each as KSP's instance. It then adds
 * LayoutAddon and steps four frames of a sixtieth of a second, printing both widget centres each
 * frame.
 */
#:project ../src/ZThemeKSP2Layout.csproj
// Plays KSP's part for one flight scene, on the stand-in in stubs/, and prints where the widgets are.
using KSP.UI.Screens;
using KSP.UI.Screens.Flight;
using UnityEngine;
using ZThemeKSP2Layout;

Screen.width = 1920; Screen.height = 1080;
RectTransform Widget(float x, float y, float w, float h)
{
    var rt = (RectTransform)new GameObject("widget", typeof(RectTransform)).transform;
    rt.position = new Vector3(x, y, 0);
    rt.sizeDelta = new Vector2(w, h);
    return rt;
}
var comms = Widget(960, 1040, 120, 40);
TelemetryUpdate.Instance = comms.gameObject.AddComponent<TelemetryUpdate>();
var stack = Widget(1800, 400, 160, 300);
StageManager.Instance = stack.gameObject.AddComponent<StageManager>();
ApplicationLauncher.Instance = new ApplicationLauncher { launcherSpace = Widget(1880, 540, 80, 600) };
new GameObject("LayoutAddon").AddComponent<LayoutAddon>();
for (int frame = 1; frame <= 4; frame++)
{
    // The map is open only on frame 3, which in the tests is where docked widgets return to their
    // own positions.
    MapView.MapIsEnabled = frame == 3;
    GameObject.Step(1f / 60);
    Console.WriteLine($"frame {frame}{(MapView.MapIsEnabled ? ", map open" : "")}: CommNet {comms.position}, staging {stack.position}");
}
