namespace Common
{
    /// <summary>
    /// The game's own short-hand logger; it writes to the Unity console.
    /// </summary>
    public static class DDebug
    {
        public static void Log(string message)
        {
            UnityEngine.Debug.Log(message);
        }
    }
}
