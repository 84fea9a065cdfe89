/*
 * Indents a Splat debug message by two spaces per nesting level, so level 3 adds six.
 */
using Splat;

namespace Evvazo.Serial.Portable.BinaryParser
{
    internal static class LoggerExtensions
    {
        public static void Debug(this IFullLogger logger, int level, string message)
        {
            logger.Debug(new string(' ', level * 2) + message);
        }
    }
}
