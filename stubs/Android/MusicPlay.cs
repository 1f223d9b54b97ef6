// Stand-in for the native Android audio player (com.minonia.superpowered.MusicPlay) that
// SuperpoweredSDK reaches through AndroidJavaClass. Nothing is heard: it reads the mp3's length with
// NLayer, and keeps the play position in game time times the speed. Load results: -1 loading,
// 0 ready, 1 failed, 2 finished at the end.
using System;
using System.IO;
using UnityEngine;

namespace com.minonia.superpowered
{
    public static class MusicPlay
    {
        static int result = -1;
        static float lengthMs, positionMs, speed = 1, startedAt, volume = 1;
        static bool playing, resumeOnForeground;
        static string loadedPath;
        static WWW download;

        public static string SetContext(object activity) => "";

        public static string onSuperpoweredLoadMusic(string path, bool playAfterLoad, bool loop)
        {
            Console.WriteLine("player: load " + Path.GetFileName(path));
            playing = false;
            positionMs = 0;
            loadedPath = path;
            download = null;
            if (path.StartsWith("http") || path.StartsWith("file://")) { result = -1; download = new WWW(path); }
            else Open(File.Exists(path) ? File.ReadAllBytes(path) : null);
            if (playAfterLoad && result == 0) onSuperpoweredPlay();
            return "";
        }

        static void Open(byte[] bytes)
        {
            try
            {
                using var mpeg = new NLayer.MpegFile(new MemoryStream(bytes));
                lengthMs = (float)mpeg.Duration.TotalMilliseconds;
                result = lengthMs > 0 ? 0 : 1;
            }
            catch (Exception) { result = 1; lengthMs = 0; }
        }

        static void Refresh()
        {
            if (download != null && download.isDone)
            {
                Open(download.error == null ? download.bytes : null);
                download = null;
            }
            if (playing && Now() >= lengthMs)
            {
                positionMs = lengthMs;
                playing = false;
                result = 2;
            }
        }

        static float Now() => playing ? Math.Min(lengthMs, positionMs + (Time.time - startedAt) * 1000f * speed) : positionMs;

        static void Rebase() { positionMs = Now(); startedAt = Time.time; }

        public static int onSuperpoweredLoadMusicResult() { Refresh(); return result; }
        public static int onSuperpoweredGetLength(string path) => path == loadedPath ? (int)lengthMs : 0;
        public static int onSuperpoweredGetCurrentLength() { Refresh(); return (int)lengthMs; }
        public static float onSuperpoweredGetPosition() { Refresh(); return Now(); }
        public static bool onSuperpoweredIsPlaying() { Refresh(); return playing; }

        public static string onSuperpoweredPlay()
        {
            Refresh();
            if (result != 0 && result != 2) return "";
            if (positionMs >= lengthMs) return "";
            Rebase();
            playing = true;
            result = 0;
            Console.WriteLine("player: play " + Path.GetFileName(loadedPath) + " at " + (positionMs / 1000f).ToString("0.00") + " s");
            return "";
        }

        public static string onSuperpoweredPause()
        {
            Refresh();
            resumeOnForeground = playing;
            if (playing) Console.WriteLine("player: pause at " + (Now() / 1000f).ToString("0.00") + " s");
            Rebase();
            playing = false;
            return "";
        }

        public static string onSuperpoweredSetPosition(float ms, bool andStop, bool synchronised)
        {
            Refresh();
            positionMs = Math.Max(0, Math.Min(ms, lengthMs));
            startedAt = Time.time;
            if (andStop) playing = false;
            if (result == 2 && positionMs < lengthMs) result = 0;
            return "";
        }

        public static string onSuperpoweredSetSpeed(float value) { Rebase(); speed = value; return ""; }
        public static string onSuperpoweredSetVolume(float value) { volume = value; return ""; }
        public static string onSuperpoweredPlayPause() { if (resumeOnForeground) onSuperpoweredPlay(); return ""; }
        public static string onSuperpoweredBackground() => "";
        public static string onSuperpoweredForeground() => "";
        public static string onSuperpoweredDestroy() { playing = false; return ""; }
    }
}
