// Stand-in for the ad network's SDK (IronSource). It shows nothing: a video "plays" for a second of
// game time, then closes. A rewarded video is watched to its end unless a test sets watchToEnd false.
using System;
using UnityEngine;

public static class IronSource
{
    public static bool watchToEnd = true;
    const float videoLength = 1f;

    public static void ShowRewardedVideo(string placement, Action opened, Action<bool> closed)
    {
        Console.WriteLine("ads: rewarded video " + placement);
        bool watched = watchToEnd;
        Play(opened, () =>
        {
            Console.WriteLine("ads: rewarded video " + (watched ? "watched" : "skipped"));
            closed(watched);
        });
    }

    public static void ShowInterstitial(string placement, Action opened, Action closed)
    {
        Console.WriteLine("ads: interstitial " + placement);
        Play(opened, closed);
    }

    static void Play(Action opened, Action closed)
    {
        float t = 0;
        Engine.AddTween(() =>
        {
            if (t == 0) opened();
            t += Time.deltaTime;
            if (t >= videoLength) closed();
            return t >= videoLength;
        });
    }
}
