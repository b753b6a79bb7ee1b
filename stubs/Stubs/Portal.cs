// Compile placeholder (being written).
namespace Stubs { public static class Portal { public const int DefaultPort = 44380; public static void Start(int port) { } } }
