/*
 * Every method puts "[Gears] " in front of the message and hands it to the game's Log at the
 * matching level. Each tagged overload first wraps its tag in brackets and then calls the untagged
 * one. For example, Warning("Ui", "x") writes the warning "[Gears] [Ui] x".
 */
namespace Gears
{
    /// <summary>
    /// The mod's log lines, written through the game's Log with a "[Gears]" prefix and, where
    /// given, the caller's tag.
    /// </summary>
    public static class Logging
    {
        private const string Prefix = "[Gears] ";

        public static void Out(string message)
        {
            Log.Out(Prefix + message);
        }

        public static void Out(string tag, string message)
        {
            Out($"[{tag}] {message}");
        }

        /// <summary>
        /// Inform writes through Log.Out exactly as Out does, so the two give the same line.
        /// </summary>
        public static void Inform(string message)
        {
            Log.Out(Prefix + message);
        }

        public static void Inform(string tag, string message)
        {
            Inform($"[{tag}] {message}");
        }

        public static void Warning(string message)
        {
            Log.Warning(Prefix + message);
        }

        public static void Warning(string tag, string message)
        {
            Warning($"[{tag}] {message}");
        }

        public static void Error(string message)
        {
            Log.Error(Prefix + message);
        }

        public static void Error(string tag, string message)
        {
            Error($"[{tag}] {message}");
        }
    }
}
