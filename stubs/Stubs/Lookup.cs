// Compile placeholder (being written).
namespace Stubs { public static class Lookup { public const int DefaultPort = 44381; public static void Start(int port) { } } }
