// Stand-in for the Unity engine: time, input, screen and application, as a phone build without a
// renderer has them. The engine side (Engine) sets what a device would.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        // Game time: the sum of the frames' deltaTime, which WaitForSeconds and invokes count in.
        internal static double time;
    }

    public enum KeyCode
    {
        Mouse0 = 323
    }

    /// <summary>
    /// The pointer as a mouse, in pixels of the game screen from its bottom left; no touches.
    /// </summary>
    public static class Input
    {
        private static bool Pressed;
        private static bool WasPressed;

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount => 0;

        public static bool GetKey(KeyCode key) => key == KeyCode.Mouse0 && Pressed;

        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Mouse0 && Pressed && !WasPressed;

        public static bool GetKeyUp(KeyCode key) => key == KeyCode.Mouse0 && !Pressed && WasPressed;

        internal static void Next(bool pressed, Vector2 position)
        {
            WasPressed = Pressed;
            Pressed = pressed;
            mousePosition = position;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        /// <summary>
        /// The phone's display.
        /// </summary>
        public static Resolution currentResolution { get; internal set; }

        /// <summary>
        /// The game screen in pixels.
        /// </summary>
        public static int width { get; private set; }

        public static int height { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        public static bool isEditor => false;

        public static bool isMobilePlatform => false;

        /// <summary>
        /// The start's data folder.
        /// </summary>
        public static string dataPath { get; internal set; }

        public static string persistentDataPath => dataPath;

        public static void OpenURL(string url)
        {
            Console.WriteLine("open url: " + url);
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    /// <summary>
    /// Named by Match.cs's using line only.
    /// </summary>
    public static class Debug
    {
    }
}
