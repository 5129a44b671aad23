// The host's part: the loader adds the plugin to its GameObject, then the engine runs the frames.
using CloverPitPolishMod;
using UnityEngine;

GameObject loader = new GameObject("BepInEx_Manager");
loader.AddComponent<PolishPlugin>();
// About ten seconds of game time at 60 frames a second.
for (int frame = 0; frame <= 600; frame++)
{
    Time.unscaledTime = frame / 60f;
    loader.SendMessage("Update");
}
